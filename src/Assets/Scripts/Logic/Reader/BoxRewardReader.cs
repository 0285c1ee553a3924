/*
 * Maps each treasure box ID to the list of goods IDs it can give. Load parses the Data/BoxReward
 * text asset, clearing any earlier data first. GetTarBoxRewardList returns the stored list, or
 * null for a box not in the table.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

namespace CalriVex
{
    // 宝箱数据
    class BoxRewardReader : Singleton<BoxRewardReader>
    {
        private Dictionary<uint, List<uint>> dicBoxReward;

        public BoxRewardReader()
        {
            dicBoxReward = new Dictionary<uint, List<uint>>();
        }


        public void Load()
        {
            if(dicBoxReward.Count > 0)
            {
                dicBoxReward.Clear();
            }

            TextAsset text = ResourcesManager.GetInstance().Load("Data/BoxReward") as TextAsset;
            string[] splitText = text.text.Split('\n');

            for (int i = 0; i < splitText.Length; ++i)
            {
                splitText[i] = splitText[i].Trim();

                if (string.IsNullOrEmpty(splitText[i]))
                {
                    continue;
                }

                // Here "#" marks a comment line and data rows carry no marker, the reverse of the
                // other reward tables.
                if (splitText[i].StartsWith("#") == true)
                {
                    continue;
                }

                // Row layout is box ID, goods count, then that many goods IDs, so "7 2 300 301"
                // maps box 7 to [300, 301]. A repeated box ID makes Add throw.
                string[] tempLine = Regex.Split(splitText[i], @"\s+");

                uint boxID = uint.Parse(tempLine[0]);
                ushort goodsCount = ushort.Parse(tempLine[1]);
                List<uint> goodList = new List<uint>();

                for (int j = 0; j < goodsCount; ++j)
                {
                    uint goodID = uint.Parse(tempLine[2 + j]);
                    goodList.Add(goodID);
                }

                dicBoxReward.Add(boxID, goodList);
            }
        }

        public List<uint> GetTarBoxRewardList(uint boxID)
        {
            List<uint> goodsList = null;
            dicBoxReward.TryGetValue(boxID, out goodsList);
            
            return goodsList;
        }

    }
}
