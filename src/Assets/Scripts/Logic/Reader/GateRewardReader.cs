/*
 * Holds the gate star reward table, loaded from Data/gateStarreward into a map from star threshold
 * to rewards, and answers whether any reward is still unclaimed. CanGetReward compares the
 * chapter's highest star count from QuestManager with a claimed-bit mask from the GT4 singleton.
 * The class also keeps a list of BorderShopData rows searched by row number. It can refresh the
 * GateShopPage UI when that object exists.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

namespace CalriVex
{
    public class GateRewardReader : Singleton<GateRewardReader>
    {
        /// <summary>
        /// The key is the star count a reward needs.
        /// </summary>
        private Dictionary<ushort, List<RewardData>> dicReward;

        // 关卡商店页数数据
        public bool bQuestGateShop;

        public List<BorderShopData> gateShopList;

        public GateRewardReader()
        {
            dicReward = new Dictionary<ushort, List<RewardData>>();

            gateShopList = new List<BorderShopData>();
        }


        public void Load()
        {
            if(dicReward.Count > 0)
            {
                dicReward.Clear();
            }


            TextAsset text = ResourcesManager.GetInstance().Load("Data/gateStarreward") as TextAsset;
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

                string[] tempLine = Regex.Split(line[i], @"\s+");
                List<RewardData> nList = new List<RewardData>();

                // Row layout is marker, star threshold, reward count, then goods ID and amount
                // pairs starting at token 3. A repeated threshold makes Add throw.
                ushort stardNum = ushort.Parse(tempLine[1]);

                int goodsCount = int.Parse(tempLine[2]);

                for(int j = 0; j < goodsCount; j++)
                {
                    RewardData data = new RewardData();

                    data.goodsID = uint.Parse(tempLine[2 * j + 3]);
                    data.count = uint.Parse(tempLine[2 * j + 4]);

                    nList.Add(data);
                }

                dicReward.Add(stardNum, nList);
            }
        }

        public Dictionary<ushort, List<RewardData>> GetRewardData()
        {
            return dicReward;
        }

        /// <summary>
        /// Bit i of the claimed mask stands for the i-th threshold in dictionary enumeration order.
        /// The method returns true on the first threshold that is reached and whose bit is clear.
        /// </summary>
        public bool CanGetReward()
        {
            List<ushort> starList = new List<ushort>();

            // 当前推图该章最高
            ushort totalStar = Singleton<QuestManager>.GetInstance().stGate.nMaxStar;

            // 当前已拿的关卡数
            ushort got = Singleton<GT4>.GetInstance().wIsGot;

            foreach (KeyValuePair<ushort, List<RewardData>> reward in dicReward)
            {
                starList.Add(reward.Key);
            }

            int i;
            // For example, take thresholds 3, 6 and 9, a highest star count of 7 and a mask of 1.
            // Threshold 3 is met but bit 0 is set; threshold 6 is met and bit 1 is clear, so the
            // method returns true.
            for(i = 0; i < starList.Count; i++)
            {
                // 满足最高星级,并且表中的位置在关卡数中为0 (未领取状态)
                if ((totalStar >= starList[i]) && ((got & (ushort)Mathf.Pow(2, (float)i)) == 0))
                {
                    return true;
                }
            }            

            return false;
        }
        

        // 获取关卡Item项信息类
        public BorderShopData GetTaglineShopItem(ushort rowNum)
        {
            // Returns the first row with a matching rowNum, or null if none matches.
            for(int i = 0, max = gateShopList.Count; i < max; i++)
            {
                if (rowNum == gateShopList[i].rowNum)
                {
                    return gateShopList[i];
                }
            }

            return null;
        }

        // 刷新关卡商店Page页
        private void RefreshGateShopPage()
        {
            GameObject gatePage = CloverUtils.GetUIObjByName("GateShopPage");

            // The page is refreshed only when a UI object with that name is found.
            if (gatePage)
            {
                GateShopPage gsPage = gatePage.GetComponent<GateShopPage>();
                gsPage.Refresh();
            }
        }
    }
}
