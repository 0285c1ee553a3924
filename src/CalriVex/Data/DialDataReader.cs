/*
 * Loads the DialData_c text table once into a dictionary keyed by id and answers lookups from it.
 * Each non-empty row is split on whitespace into an id followed by ten three-column item groups,
 * and becomes one DialData.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CalriVex
{
    public class DialDataReader : Singleton<DialDataReader>
    {
        private Dictionary<int, DialData> dialDataDic;

        public DialDataReader()
        {
            dialDataDic = new Dictionary<int, DialData>();
        }

        public void Load()
        {
            // Any loaded entry skips reloading, but a table that yields no rows is read again on
            // each call.
            if (dialDataDic.Count != 0)
                return;

            TextAsset asset = ResourcesManager.GetInstance().Load("Data/DialData_c") as TextAsset;

            string[] rows = asset.text.Split('\n');

            for (int i = 0; i < rows.Length; ++i)
            {
                rows[i] = rows[i].Trim();

                if(!string.IsNullOrEmpty(rows[i]))
                {
                    string[] values = Regex.Split(rows[i], "\\s+");

                    DialData dialData = new DialData();

                    dialData.id = int.Parse(values[0]);

                    // Group j reads columns 1+3j to 3+3j, so j = 2 takes values[7], [8] and [9]; a
                    // row with fewer than 31 tokens throws here.
                    for(int j = 0; j < 10; ++j)
                    {
                        DialData.ItemData data = new DialData.ItemData();
                        data.icon = values[1 + j * 3];
                        data.desc = StringUtil.GetInstance().GetString(29u, uint.Parse(values[2 + j * 3]));
                        // A literal "0" means no effect and is stored as null.
                        data.effect = values[3 + j * 3] == "0" ? null : values[3 + j * 3];

                        dialData.itemList.Add(data);
                    }

                    dialDataDic.Add(dialData.id, dialData);
                }
            }
        }

        public DialData GetDialData(int id)
        {
            DialData dialData = null;
            // An unknown id leaves dialData null, so callers get null rather than an exception.
            dialDataDic.TryGetValue(id, out dialData);
            return dialData;
        }
    }
}
