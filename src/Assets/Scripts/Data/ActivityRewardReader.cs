/*
 * Parses the ActivityReward text table into lists of reward IDs keyed by activity type and answers
 * lookups by type. Load clears any earlier entries and rebuilds them from the resource, so it must
 * run before GetActRewardList.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

using CalriVex;

namespace CalriVex
{
    public class ActivityRewardReader : Singleton<ActivityRewardReader>
    {
        //活动类型 <您填写的可以获得几个，及其组合具体ID1,ID2...>
        private Dictionary<ushort, List<uint>> dicRewardList;

        public ActivityRewardReader()
        {
            dicRewardList = new Dictionary<ushort, List<uint>>();
        }


        public void Load()
        {
            if (dicRewardList.Count > 0)
            {
                dicRewardList.Clear();
            }

            TextAsset t = ResourcesManager.GetInstance().Load("Data/ActivityReward") as TextAsset;
            string[] str = t.text.Split('\n');
            for (int i = 0; i < str.Length; i++)
            {
                str[i] = str[i].Trim();
                if (!string.IsNullOrEmpty(str[i]))
                {
                    if (str[i].StartsWith("#"))
                    {
                        continue;
                    }
                    // The line "5 2 100 200" maps activity 5 to the IDs 100 and 200. A count
                    // beyond the tokens present throws IndexOutOfRangeException.
                    string[] ss = Regex.Split(str[i], "\\s+");
                    //  ActTquenceNumber = ss[0]      ActCount = ss[1]     Acrewards<count> = ss[2]-ss[2 + count]

                    ushort actType = ushort.Parse(ss[0]);
                    List<uint> actRewardList = new List<uint>();

                    int k = int.Parse(ss[1]);
                    for (int j = 0; j < k; j++)
                    {
                        actRewardList.Add(uint.Parse(ss[j + 2]));
                    }

                    // Add throws on a repeated activity type.
                    dicRewardList.Add(actType, actRewardList);

                }
            }
        }


        public List<uint> GetActRewardList(ushort acType)
        {
            List<uint> l = null;
            // TryGetValue leaves l null for an unknown type, so callers get null rather than an
            // exception.
            dicRewardList.TryGetValue(acType, out l);

            return l;
        }
    }
}
