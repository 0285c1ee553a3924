/*
 * Builds the first-charge reward list from the Data/firstChargeReward text asset. It also defines
 * RewardData, the goods ID and amount pair that the other reward readers fill. Load clears and
 * refills the list, and GetFirstChargeRewardList hands out that same list object.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

namespace CalriVex
{
    // 首充数据
    public class FCReader : Singleton<FCReader>
    {
        private List<RewardData> fcRewardList;

        public FCReader()
        {
            fcRewardList = new List<RewardData>();
        }

        public void Load()
        {
            if(fcRewardList.Count > 0)
            {
                fcRewardList.Clear();
            }


            TextAsset text = ResourcesManager.GetInstance().Load("Data/firstChargeReward") as TextAsset;
            string[] line = text.text.Split('\n');
            for (int i = 0; i < line.Length; i++)
            {
                line[i] = line[i].Trim();

                if (string.IsNullOrEmpty(line[i]))
                {
                    continue;
                }

                if (line[i].StartsWith("#") == false)
                {
                    continue;
                }

                // Row layout is marker, pair count, then goods ID and amount pairs at tokens 2+2j
                // and 3+2j. Rewards from every "#" row are appended to one flat list.
                string[] tempLine = Regex.Split(line[i], @"\s+");

                ushort Count = ushort.Parse(tempLine[1]);
                for (int j = 0; j < Count; j++)
                {
                    RewardData gData = new RewardData();
                    gData.goodsID = uint.Parse(tempLine[2 + 2 * j]);
                    gData.count = uint.Parse(tempLine[3 + 2 * j]);
                    fcRewardList.Add(gData);
                }
            }
        }
        public List<RewardData> GetFirstChargeRewardList()
        {
            return fcRewardList;
        }
    }

    // 物品奖励用类
    public class RewardData
    {
        public uint goodsID;
        public uint count;
    }

}
