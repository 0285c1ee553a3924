/*
 * Loads the Militaryrank_c table once into a dictionary keyed by level and answers rank, upgrade
 * and per-sex display queries against it, some using the main player's reputation and rank. Load
 * must run before any query. A level with no row falls back to the entry GetMaxLvMilitaryrank
 * returns, and the display helpers index the per-sex dictionary directly.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CalriVex
{
    public class MilitaryrankReader : Singleton<MilitaryrankReader>
    {
        const int Offset = 6;
        private Dictionary<ushort, Militaryrank> dic;

        public MilitaryrankReader()
        {
            dic = new Dictionary<ushort, Militaryrank>();
        }

        public void Load()
        {
            if (dic.Count > 0)
                return;

            TextAsset asset = ResourcesManager.GetInstance().Load("Data/Militaryrank_c") as TextAsset;

            string[] rows = asset.text.Split('\n');


            for (int i = 0; i < rows.Length; ++i)
            {
                rows[i] = rows[i].Trim();

                if (string.IsNullOrEmpty(rows[i]))
                    continue;

                // Only rows starting with "#" hold data; the first token carries that marker and
                // is not read, so fields start at values[1].
                if (rows[i].StartsWith("#"))
                {
                    string[] values = Regex.Split(rows[i], "\\s+");

                    Militaryrank item = new Militaryrank();

                    item.wLevel = ushort.Parse(values[1]);
                    item.dwReputation = uint.Parse(values[2]);

                    item.property.dwMilitary = uint.Parse(values[3]);
                    item.property.dwLogistics = uint.Parse(values[4]);
                    item.property.dwKnowledge = uint.Parse(values[5]);

                    {
                        Militaryrank.DisplayData data = new Militaryrank.DisplayData();

                        data.cSex = byte.Parse(values[6]);
                        data.strHeadIcon = values[7];
                        data.strImageIcon = "Texture/HeHe/" + values[8];
                        data.strModelID = "Model/" + values[9];

                        item.dicDisplay.Add(data.cSex, data);
                    }
                    {
                        Militaryrank.DisplayData data = new Militaryrank.DisplayData();

                        data.cSex = byte.Parse(values[10]);
                        data.strHeadIcon = values[11];
                        data.strImageIcon = "Texture/HeHe/" + values[12];
                        data.strModelID = "Model/" + values[13];

                        item.dicDisplay.Add(data.cSex, data);
                    }

                    item.strRankIcon = values[14];

                    dic.Add(item.wLevel, item);
                }
            }
        }

        public Militaryrank GetMilitaryrank(ushort wLevel)
        {
            Militaryrank rank = null;
            dic.TryGetValue(wLevel, out rank);

            // 如果当前等级没有数据表示当前等级是最大等级，返回最大等级信息
            if (rank == null)
            {
                rank = GetMaxLvMilitaryrank();
            }

            return rank;
        }

        public Militaryrank GetMaxLvMilitaryrank()
        {
            // Takes the last key in the dictionary's enumeration order; on an empty dictionary the
            // index is -1 and the indexer throws.
            List<ushort> keysList = new List<ushort>(dic.Keys);
            return dic[keysList[keysList.Count - 1]];
        }

        public bool MilitaryCanUpdate()
        {   
            return MilitaryCanUpdate(Game.GetInstance().mainShape.tagPPty.dwReputation, (ushort)Game.GetInstance().mainShape.tagPPty.wMilitaryRank);
        }
        // 判定是否是当前最大等级
        public bool IsMaxMilitary()
        {
            Militaryrank data = null;
            // The player is at the top rank when no row exists for the next level up.
            dic.TryGetValue((ushort)(Game.GetInstance().mainShape.tagPPty.wMilitaryRank + 1), out data);
            if (data != null)
                return false;
            return true;
        }

        public bool MilitaryCanUpdate(uint nReputagion, ushort nMilitary)
        {
            // Compares against the row for the current level: reputation 500 against a
            // dwReputation of 400 returns true. An unknown level uses the fallback row.
            Militaryrank data = GetMilitaryrank(nMilitary);
            if (data != null && nReputagion >= data.dwReputation)
            {
                return true;
            }
            return false;
        }

        public string GetPlayerHeadIcon(ushort wLevel, byte cSex)
        {
            if (cSex == 0)
                cSex = 1;
            // A sex byte missing from dicDisplay throws KeyNotFoundException.
            return GetMilitaryrank(wLevel).dicDisplay[cSex].strHeadIcon;
        }

        public string GetPlayerHeadIconSquare(ushort wLevel, byte cSex)
        {
            if (cSex != 1 && cSex != 2)
                cSex = 1;
            // The head icon must parse as an integer; an icon of "101" yields "107".
            return (int.Parse(GetPlayerHeadIcon(wLevel, cSex)) + Offset).ToString();
        }

        public string GetPlayerModelID(ushort wLevel, byte cSex)
        {
            if (cSex == 0)
                cSex = 1;
            return GetMilitaryrank(wLevel).dicDisplay[cSex].strModelID;
        }
    }
}
