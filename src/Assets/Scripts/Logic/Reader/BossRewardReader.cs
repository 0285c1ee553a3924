/*
 * Loads two boss reward tables, the damage rewards from Data/BossHurt and the times rewards from
 * Data/BossTimes, into one map keyed first by BOSSREWARD_TYPE and then by layer number. Load
 * parses both text assets with the same row format. It must run before GetTargetRewardData, which
 * otherwise finds no table and returns null. Calling Load again clears and rebuilds both tables.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

using BaseDef;

namespace CalriVex
{
    // BOSS悬赏奖励
    public class BossRewardReader : Singleton<BossRewardReader>
    {
        /// <summary>
        /// The outer key is BR_HURT or BR_TIMES. The inner key is the layer from token 1 of a row,
        /// mapped to that row's reward list.
        /// </summary>
        private Dictionary<BOSSREWARD_TYPE, Dictionary<uint, List<RewardData>>> dicBossReward;        

        public BossRewardReader()
        {
            dicBossReward = new Dictionary<BOSSREWARD_TYPE, Dictionary<uint, List<RewardData>>>();
        }

        public void Load()
        {
            // Clearing first lets Load run again; without it the Add calls for the two type keys
            // would throw because the keys are already present.
            if (dicBossReward.Count > 0)
            {
                dicBossReward.Clear();
            }

            BOSSREWARD_TYPE bossType = BOSSREWARD_TYPE.BR_NONE;

            // 加载伤害奖励数据
            TextAsset hText = ResourcesManager.GetInstance().Load("Data/BossHurt") as TextAsset;
            string[] hLine = hText.text.Split('\n');

            bossType = BOSSREWARD_TYPE.BR_HURT;
            Dictionary<uint, List<RewardData>> dicHurtReward = new Dictionary<uint, List<RewardData>>();

            for (int i = 0; i < hLine.Length; i++)
            {
                hLine[i] = hLine[i].Trim();

                if (string.IsNullOrEmpty(hLine[i]))
                {
                    continue;
                }

                // Only lines that begin with "#" are data rows; any other non-empty line is
                // skipped.
                if (hLine[i].StartsWith("#") == false)
                {
                    continue;
                }

                // Row layout is marker, layer, reward count, then that many goods ID and amount
                // pairs. For "# 5 2 1001 3 1002 1" the layer is 5 and the rewards are 1001 x3 and
                // 1002 x1, read from tokens 3,4 and then 5,6 by the 2*j+3 and 2*j+4 indexes.
                string[] tempLine = Regex.Split(hLine[i], @"\s+");

                List<RewardData> listReward = new List<RewardData>();

                uint dwLayer = uint.Parse(tempLine[1]);

                int count = int.Parse(tempLine[2]);
                for (int j = 0; j < count; j++)
                {
                    RewardData data = new RewardData();
                    data.goodsID = uint.Parse(tempLine[2 * j + 3]);
                    data.count = uint.Parse(tempLine[2 * j + 4]);

                    listReward.Add(data);
                }

                // A layer repeated within one file makes Add throw ArgumentException.
                dicHurtReward.Add(dwLayer, listReward);
            }

            dicBossReward.Add(bossType, dicHurtReward);

            // -------------------------------------------------------------
            // 加载讨伐奖励数据
            TextAsset tText = ResourcesManager.GetInstance().Load("Data/BossTimes") as TextAsset;
            string[] tLine = tText.text.Split('\n');

            bossType = BOSSREWARD_TYPE.BR_TIMES;
            Dictionary<uint, List<RewardData>> dicDestoryReward = new Dictionary<uint, List<RewardData>>();

            for (int m = 0; m < tLine.Length; m++)
            {
                tLine[m] = tLine[m].Trim();

                if (string.IsNullOrEmpty(tLine[m]))
                {
                    continue;
                }

                if (tLine[m].StartsWith("#") == false)
                {
                    continue;
                }

                // Same row layout as the damage table: marker, layer, count, then goods ID and
                // amount pairs.
                string[] tempLine = Regex.Split(tLine[m], @"\s+");

                List<RewardData> listReward = new List<RewardData>();

                uint dwLayer = uint.Parse(tempLine[1]);
                int count = int.Parse(tempLine[2]);

                for (int n = 0; n < count; ++n)
                {
                    RewardData data = new RewardData();
                    data.goodsID = uint.Parse(tempLine[2 * n + 3]);
                    data.count = uint.Parse(tempLine[2 * n + 4]);

                    listReward.Add(data);
                }

                dicDestoryReward.Add(dwLayer, listReward);
            }

            dicBossReward.Add(bossType, dicDestoryReward);
        }

        public Dictionary<uint, List<RewardData>> GetTargetRewardData(BOSSREWARD_TYPE type)
        {
            Dictionary<uint, List<RewardData>> dicReward = null;
            // An unknown type leaves dicReward null. A found table is the stored dictionary
            // itself, so any change a caller makes to it shows in later lookups.
            dicBossReward.TryGetValue(type, out dicReward);

            return dicReward;
        }
    }
}
