/*
 * Loads the HeHe table once into a dictionary keyed by dungeon ID, and returns null for dungeons
 * without an entry. A "#" row opens a dungeon entry; the "@" and "$" rows after it add start and
 * end dialogue items to that entry, so item rows must come after their "#" row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

namespace CalriVex
{
    public class HeHeReader : Singleton<HeHeReader>
    {
        private Dictionary<int, HeHeData> dicHeHe;

        // 构造中初始化
        public HeHeReader()
        {
            dicHeHe = new Dictionary<int, HeHeData>();
        }

        // 加载
        public void Load()
        {
            if (dicHeHe.Count != 0)
                return;

            TextAsset asset = ResourcesManager.GetInstance().Load("Data/HeHe") as TextAsset;

            string[] rows = asset.text.Split('\n');

            // Carries the latest "#" entry across rows; an "@" or "$" row before any "#" row
            // dereferences null and throws.
            HeHeData heheData = null;

            for (int i = 0; i < rows.Length; ++i)
            {
                rows[i] = rows[i].Trim();

                if (string.IsNullOrEmpty(rows[i]))
                    continue;

                string[] values = Regex.Split(rows[i], "\\s+");

                if (rows[i].StartsWith("#"))//#为副本河蟹化数据
                {
                    heheData = new HeHeData();

                    heheData.nDungeonID = int.Parse(values[1]);
                    // bool.Parse accepts only true or false, in any letter case, so any other
                    // value in these columns throws.
                    heheData.bStart = bool.Parse(values[2]);
                    heheData.bEnd = bool.Parse(values[3]);

                    // Any fifth token turns force-show on whatever its text, even "0"; the row is
                    // trimmed before splitting, so no token is ever empty.
                    if (values.Length >= 5 && !string.IsNullOrEmpty(values[4]))
                    {
                        heheData.bFoceShow = true;
                    }
                    else
                    {
                        heheData.bFoceShow = false;
                    }

                    dicHeHe.Add(heheData.nDungeonID, heheData);

                }
                else if (rows[i].StartsWith("@"))//@为副本开始前的对话数据
                {
                    HeHeItem item = new HeHeItem();

                    item.cPos = byte.Parse(values[1]);
                    item.dwStrID = uint.Parse(values[2]);
                    item.strImageID = "Texture/HeHe/" + values[3];

                    heheData.listContent_s.Add(item);
                }
                else if (rows[i].StartsWith("$"))//$为副本结束后的对话数据
                {
                    HeHeItem item = new HeHeItem();

                    item.cPos = byte.Parse(values[1]);
                    item.dwStrID = uint.Parse(values[2]);
                    item.strImageID = "Texture/HeHe/" + values[3];

                    heheData.listContent_e.Add(item);
                }
            }
        }
        public HeHeData GetHeHeData(int nDungeonID)
        {
            HeHeData hd = null;
            dicHeHe.TryGetValue(nDungeonID, out hd);
            return hd;
        }
    }
}
