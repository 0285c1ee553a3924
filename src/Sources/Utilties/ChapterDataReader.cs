/*
 * Reads two text tables into lookups: chapter display data keyed by chapter id, and per-chapter
 * star rewards. Load clears and refills both, so it can be rerun. The getters return the stored
 * objects themselves, and UpdateReward and UpdateRewardState set the flag on those shared reward
 * entries in place.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;


namespace CalriVex
{
    public class ChapterData
    {
        public int id;//章节ID
        public string name;//章节名称
        public string desc;//章节描述
        public string icon;//图标资源名称
        public Vector3 rotation;//详细界面GO展示角度
        public byte state;//0：未打到该章节（不显示在章节详细界面）  1：打到改章节（显示在章节详细界面） 2：定格在该章节（正常显示及可以进入关卡地图）
    }

    /// <summary>
    /// One reward tier of a chapter: the star count nStar and the goods it grants; bState starts
    /// false and is set by UpdateReward or UpdateRewardState.
    /// </summary>
    public class ChapterReward
    {
        public bool bState;
        public ushort nStar;
        public BaseDef.tagDropGoods stGoods;
    }

    public class ChapterDataReader : Singleton<ChapterDataReader>
    {
        private Dictionary<int, ChapterData> m_dicChapterData;
        /// <summary>
        /// Number of chapters read by the last Load.
        /// </summary>
        public int chapterCount;

        private Dictionary<int, List<ChapterReward>> m_dicChapterReward;

        public ChapterDataReader()
        {
            m_dicChapterData = new Dictionary<int, ChapterData>();
            m_dicChapterReward = new Dictionary<int, List<ChapterReward>>();
        }

        public void Load()
        {
            m_dicChapterData.Clear();

            TextAsset textAssert1 = (TextAsset)ResourcesManager.GetInstance().Load("Data/ChapterData_c");
            string[] str1 = textAssert1.text.Split('\n');

            for (int i = 0; i < str1.Length; i++)
            {
                str1[i] = str1[i].Trim();
                if (!string.IsNullOrEmpty(str1[i]))
                {
                    // Columns: id, icon name, x rotation angle, then name and description string
                    // ids, both looked up in string file 28.
                    string[] tempData = Regex.Split(str1[i], "\\s+");

                    ChapterData cd = new ChapterData();
                    cd.id = int.Parse(tempData[0]);
                    cd.icon = tempData[1];
                    cd.rotation = new Vector3(float.Parse(tempData[2], CultureInfo.InvariantCulture), 0, 0);
                    cd.name = StringUtil.GetInstance().GetString(28u, uint.Parse(tempData[3]));
                    cd.desc = StringUtil.GetInstance().GetString(28u, uint.Parse(tempData[4]));
                    cd.state = 0;

                    // A repeated chapter id makes Add throw.
                    m_dicChapterData.Add(cd.id, cd);
                }
            }

            chapterCount = m_dicChapterData.Count;


            m_dicChapterReward.Clear();
            
            TextAsset textAssert2 = (TextAsset)ResourcesManager.GetInstance().Load("Data/chapterstar");
            string[] str2 = textAssert2.text.Split('\n');

            for (int i = 0; i < str2.Length; i++ )
            {
                str2[i] = str2[i].Trim();
                // In this file only lines starting with # hold data; all other lines are ignored.
                if (!string.IsNullOrEmpty(str2[i]) && str2[i].StartsWith("#"))
                {
                    string[] tempData = Regex.Split(str2[i], "\\s+");

                    List<ChapterReward> lst = new List<ChapterReward>();

                    int id = int.Parse(tempData[1]);
                    int size = int.Parse(tempData[2]);
                    // After '#', id and count, each reward takes three columns: star count, goods
                    // id, goods count. Example: "# 2 2 3 501 1 6 502 2" gives chapter 2 two tiers,
                    // 3 stars for one of goods 501 and 6 stars for two of 502.
                    for (int j = 0; j < size; j++)
                    {
                        int startIndex = j * 3;
                        ChapterReward cr = new ChapterReward();
                        cr.stGoods = new BaseDef.tagDropGoods();

                        cr.nStar = ushort.Parse(tempData[3 + startIndex]);
                        cr.stGoods.nGoodsID = uint.Parse(tempData[4 + startIndex]);
                        cr.stGoods.nCount = uint.Parse(tempData[5 + startIndex]);

                        lst.Add(cr);
                    }

                    m_dicChapterReward.Add(id, lst);
                }
            }
        }

        public Dictionary<int, ChapterData> GetDic()
        {
            return m_dicChapterData;
        }

        public ChapterData GetChapterData(int id)
        {
            ChapterData chapterData = null;
            m_dicChapterData.TryGetValue(id, out chapterData);
            return chapterData;
        }

        public List<ChapterReward> GetReward(int nID)
        {
            if (m_dicChapterReward.ContainsKey(nID))
            {
                return m_dicChapterReward[nID];
            }
            return null;
        }

        /// <summary>
        /// Marks only the first tier whose star count equals nStar; unknown chapters are ignored.
        /// </summary>
        public void UpdateReward(int nID, ushort nStar)
        {
            List<ChapterReward> reward = GetReward(nID);
            if (reward != null)
            {
                for (int i = 0; i < reward.Count; i++)
                {
                    if (reward[i].nStar == nStar)
                    {
                        reward[i].bState = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Treats nSate as a bit mask in which bit k marks tier k. Example: 5 (binary 101) sets
        /// tiers 0 and 2. Because the mask is a ushort, tiers past index 15 are never set here.
        /// </summary>
        public void UpdateRewardState(int nID, ushort nSate)
        {
            List<ChapterReward> rewards = GetReward(nID);
            if (rewards != null)
            {
                for (int i = 1; i <= rewards.Count; i++)
                {
                    if ((((1 << (i - 1)) & nSate)) > 0)
                    {
                        rewards[i - 1].bState = true;
                    }
                }
            }
        }
    }
}
