/*
 * Loads two cost tables and a reward table from text resources, and keeps ranking data per rank
 * type. Load parses the files once. The cost getters clamp indices past the end to the last entry,
 * and the free-time getters count the leading zero-cost entries. Rank lists are created on first
 * lookup, and a per-type timestamp in m_dicRankFlag, set on creation, on clearing and on a type's
 * first request, throttles CanRequestRank. The player's own rank per type is kept separately and
 * reads back as 0 when unknown.
 */
namespace CalriVex
{
    using System.Text.RegularExpressions;
    using System.Collections.Generic;
    using UnityEngine;
    using System;

    /// <summary>
    /// Reward entry: goods ids mapped to amounts, stored under the reward key.
    /// </summary>
    public class DBARewardData
    {
        public ushort key;
        public Dictionary<uint, ushort> goodsDic;
    }

    public class DBACostReader : Singleton<DBACostReader>
    {
        /// <summary>
        /// Costs in file order: index n holds the nth row tagged 1 for A, or tagged 2 for B.
        /// </summary>
        private List<uint> m_listCost_A;
        private List<uint> m_listCost_B;
        public Dictionary<ushort, DBARewardData> m_DicReward;    // 奖励数据
        public Dictionary<BaseDef.eRankType, Dictionary<ushort, BaseDef.tagRankInfo>> m_dicRank;            // 武将排行
        /// <summary>
        /// Time each rank type was last stamped, compared against per-type minutes in
        /// CanRequestRank.
        /// </summary>
        public Dictionary<BaseDef.eRankType, DateTime> m_dicRankFlag = new Dictionary<BaseDef.eRankType, DateTime>();

        public DBACostReader()
        {
            m_listCost_A = new List<uint>();
            m_listCost_B = new List<uint>();
            m_DicReward = new Dictionary<ushort, DBARewardData>();
            m_dicRank = new Dictionary<BaseDef.eRankType, Dictionary<ushort, BaseDef.tagRankInfo>>();
        }

        public void Load()
        {
            // Parsing is skipped only when all three tables already hold data. Otherwise
            // everything is cleared and reread, so reloading does not duplicate entries.
            if (m_listCost_A.Count > 0 && m_listCost_B.Count > 0 && m_DicReward.Count > 0)
            {
                return;
            }

            m_listCost_A.Clear();
            m_listCost_B.Clear();
            m_DicReward.Clear();

            TextAsset textAsset = ResourcesManager.GetInstance().Load("Data/DBACost_c") as TextAsset;
            string[] strArray = textAsset.text.Split('\n');
            for (int i = 0; i < strArray.Length; i++)
            {
                strArray[i] = strArray[i].Trim();
                if (!string.IsNullOrEmpty(strArray[i]))
                {
                    // Fields are split on runs of whitespace after trimming. Column 0 picks the
                    // table and column 2 is the cost; column 1 is not read, and rows with any
                    // other tag are skipped.
                    string[] StrCost = Regex.Split(strArray[i], "\\s+");
                    if ("1" == StrCost[0])
                    {
                        m_listCost_A.Add(uint.Parse(StrCost[2]));
                    }
                    else if ("2" == StrCost[0])
                    {
                        m_listCost_B.Add(uint.Parse(StrCost[2]));
                    }
                }
            }

            TextAsset Reward = ResourcesManager.GetInstance().Load("Data/DBAReward_c") as TextAsset;
            string[] StrArray = Reward.text.Split('\n');
            for (int i = 0; i < StrArray.Length; i++)
            {
                StrArray[i] = StrArray[i].Trim();
                if (!string.IsNullOrEmpty(StrArray[i]))
                {
                    // Row layout is key, pair count, then that many id/amount pairs; "5 2 100 3
                    // 200 1" gives key 5 with goods {100: 3, 200: 1}. A repeated key or goods id
                    // throws from Dictionary.Add, and a count larger than the pairs present throws
                    // on indexing.
                    string[] StrAward = Regex.Split(StrArray[i], "\\s+");

                    DBARewardData RewardData = new DBARewardData();
                    RewardData.key = ushort.Parse(StrAward[0]);

                    int count = int.Parse(StrAward[1]);
                    RewardData.goodsDic = new Dictionary<uint, ushort>();

                    for (int j = 0; j < count; j++)
                    {
                        RewardData.goodsDic.Add(uint.Parse(StrAward[(j * 2) + 2]), ushort.Parse(StrAward[(j * 2) + 3]));
                    }

                    m_DicReward.Add(RewardData.key, RewardData);
                }
            }
        }

        public uint GetCostAt_A(uint count)
        {
            // A count past the end reuses the last cost, so the price stops rising: with costs
            // [0,10,20], count 5 returns 20. The list must not be empty.
            if (count >= m_listCost_A.Count)
            {
                return m_listCost_A[m_listCost_A.Count - 1];
            }
            return m_listCost_A[(int)count];
        }    

        public uint GetCostAt_B(uint count)
        {
            if (count >= m_listCost_B.Count)
            {
                return m_listCost_B[m_listCost_B.Count - 1];
            }
            return m_listCost_B[(int)count];
        }

        /// <summary>
        /// Sums length consecutive costs starting at index count, clamping each index past the end
        /// to the last cost. With [0,10,20], count 1 and length 4 give 10+20+20+20 = 70; a length
        /// of 0 or less returns 0.
        /// </summary>
        public uint GetCostBegin_A(uint count, int length)
        {
            uint total = 0;
            for (int i = 0; i < length; i++)
            {
                if (i + count >= m_listCost_A.Count)
                {
                    total += m_listCost_A[m_listCost_A.Count - 1];
                }
                else
                {
                    total += m_listCost_A[(int)(i + count)];
                }
            }
            return total;
        }

        /// <summary>
        /// Same summing and clamping as GetCostBegin_A, over the B costs.
        /// </summary>
        public uint GetCostBegin_B(uint count, int length)
        {
            uint total = 0;
            for (int i = 0; i < length; i++)
            {
                if (i + count >= m_listCost_B.Count)
                {
                    total += m_listCost_B[m_listCost_B.Count - 1];
                }
                else
                {
                    total += m_listCost_B[(int)(i + count)];
                }
            }
            return total;
        }

        public Dictionary<ushort, BaseDef.tagRankInfo> FindRankData(BaseDef.eRankType etype)
        {
            // A missing type gets an empty list and a timestamp 30 minutes in the past. Types with
            // an interval of 30 minutes or less can then request at once, while for the
            // 99999-minute types CanRequestRank stays false.
            if (m_dicRank.ContainsKey(etype))
            {
                return m_dicRank[etype];
            }
            Dictionary<ushort, BaseDef.tagRankInfo> dicData = new Dictionary<ushort, BaseDef.tagRankInfo>();
            m_dicRank.Add(etype, dicData);

            DateTime dt = DateTime.Now.AddMinutes(-30);
            UpdateRankFlag(etype, dt);
            return dicData;
        }

        /// <summary>
        /// Stamping the current time makes CanRequestRank refuse this type until its interval has
        /// passed again.
        /// </summary>
        public void ClearRankData(BaseDef.eRankType etype)
        {
            Dictionary<ushort, BaseDef.tagRankInfo> dic = FindRankData(etype);
            dic.Clear();
            UpdateRankFlag(etype, DateTime.Now);
        }

        public void AddRankData(BaseDef.eRankType etype, BaseDef.tagRankInfo st)
        {
            Dictionary<ushort, BaseDef.tagRankInfo> dicData = FindRankData(etype);
            // Entries are keyed by rank, and a rank that is already present throws.
            dicData.Add(st.nRank, st);
        }

        public BaseDef.tagRankInfo GetTagPlayerInfo(ushort rank)
        {
            // Reads from the list of the rank page held in UIFactory.cRankPage, creating it if
            // missing; returns null when the rank is absent.
            Dictionary<ushort, BaseDef.tagRankInfo> dic = FindRankData(UIFactory.cRankPage);
            foreach (KeyValuePair<ushort, BaseDef.tagRankInfo> kv in dic)
            {
                if (kv.Key == rank)
                {
                    return kv.Value;
                }
            }
            return null;
        }

        private void UpdateRankFlag(BaseDef.eRankType etype, DateTime dt)
        {
            if (m_dicRankFlag.ContainsKey(etype))
            {
                m_dicRankFlag[etype] = dt;
            }
            else
            {
                m_dicRankFlag.Add(etype, dt);
            }
        }

        // 是否可以发送请求
        public bool CanRequestRank(BaseDef.eRankType etype)
        {
            if (m_dicRankFlag.ContainsKey(etype))
            {
                // The interval in minutes is 2 for boss, 0.5 for charge, 99999 for level, fight
                // and adjutant, and 30 otherwise. A request 10 minutes after a boss stamp passes;
                // one 10 minutes after a default stamp does not.
                double cfgtime = 30; // 30分钟

                TimeSpan ts = DateTime.Now.Subtract(m_dicRankFlag[etype]);

                if (etype == BaseDef.eRankType.RT_BOSS)
                {
                    cfgtime = 2;
                }
                else if (etype == BaseDef.eRankType.RT_LEVEL || etype == BaseDef.eRankType.RT_FIGHT || etype == BaseDef.eRankType.RT_ADJUTANT)
                {
                    cfgtime = 99999;
                }
                else if (etype == BaseDef.eRankType.RT_CHARGE)
                {
                    cfgtime = 0.5;
                }

                if (ts.TotalMinutes > cfgtime)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A type with no timestamp yet is stamped now and allowed once; the next call has
                // to wait out its interval.
                UpdateRankFlag(etype, System.DateTime.Now);
                return true;
            }
        }

        public ushort GetSelfRank(BaseDef.eRankType etype)
        {
            if (m_dicSelfRank.ContainsKey(etype))
            {
                return m_dicSelfRank[etype];
            }
            // 0 stands for no rank recorded.
            return 0;
        }

        public uint GetFreeTimeA()
        {
            // Counts zero-cost entries from the front and stops at the first paid one, so [0,0,5]
            // gives 2. A list with no paid entry, including an empty list, returns 0, not its
            // length.
            uint count = 0;
            for (int i = 0; i < m_listCost_A.Count; i++)
            {
                if (m_listCost_A[i] == 0)
                {
                    count++;
                }
                else
                {
                    return count;
                }
            }
            return 0;
        }

        public uint GetFreeTimeB()
        {
            uint count = 0;
            for (int i = 0; i < m_listCost_B.Count; i++)
            {
                if (m_listCost_B[i] == 0)
                {
                    count++;
                }
                else
                {
                    return count;
                }
            }
            return 0;
        }       

        public void SetSelfRank(BaseDef.eRankType type, ushort wValue)
        {
            if (m_dicSelfRank.ContainsKey(type))
            {
                m_dicSelfRank[type] = wValue;
            }
            else
            {
                m_dicSelfRank.Add(type, wValue);
            }
        }

        /// <summary>
        /// Player's own rank per type, written by SetSelfRank.
        /// </summary>
        private Dictionary<BaseDef.eRankType, ushort> m_dicSelfRank = new Dictionary<BaseDef.eRankType, ushort>();    // 个人排名
    }
}
