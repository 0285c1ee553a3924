using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

namespace CalriVex
{
    /// <summary>
    /// One briefing type from Data/ShortInfo. autoWay is set only when autoState is 1.
    /// </summary>
    public class ShortInfoData
    {
        public byte type;

        public string icon;

        public uint textIndex;

        public byte autoState;
        public string autoWay;
    }

    /// <summary>
    /// Briefing templates keyed by type byte. They are loaded once, and later Load calls return
    /// early.
    /// </summary>
    public class ShortInfoDataReader : Singleton<ShortInfoDataReader>
    {
        private Dictionary<byte, ShortInfoData> dicShortData;

        public ShortInfoDataReader()
        {
            dicShortData = new Dictionary<byte, ShortInfoData>();
        }

        public void Load()
        {
            if (dicShortData.Count > 0)
            {
                return;
            }
            TextAsset t = ResourcesManager.GetInstance().Load("Data/ShortInfo") as TextAsset;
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

                    string[] ss = Regex.Split(str[i], "\\s+");
                    //tagGuid	type	icon	contentID	autoSwitch	autoWay

                    ShortInfoData sid = new ShortInfoData();
                    // Columns in use are type, icon, text index, auto state and an optional route.
                    // A type above 255 or a repeated type makes this row throw.
                    sid.type = byte.Parse(ss[0]);
                    sid.icon = ss[1];
                    sid.textIndex = uint.Parse(ss[2]);
                    sid.autoState = byte.Parse(ss[3]);
                    // The route is taken only when auto state is 1 and a fifth column exists.
                    // Otherwise autoWay stays null.
                    if (sid.autoState == 1 && ss.Length > 4)
                    {
                        sid.autoWay = ss[4];
                    }
                    dicShortData.Add(sid.type, sid);
                }
            }
        }

        /// <summary>
        /// Logs an error and returns null for an unknown type.
        /// </summary>
        private ShortInfoData GetTagTypeShortInfo(byte type)
        {
            if (dicShortData.ContainsKey(type))
            {
                return dicShortData[type];
            }
            Debug.LogError("类型传错了！没有这个类型的简报数据：" + type);
            return null;
        }

        /// <summary>
        /// Fills icon, auto settings and text from the template for sf.type. Callers should use the
        /// returned value. An unknown type returns sf without these fields filled.
        /// </summary>
        public BaseDef.tagShortInfo SetTagShortInfo(BaseDef.tagShortInfo sf)
        {
            ShortInfoData sid = GetTagTypeShortInfo(sf.type);

            if (sid != null)
            {
                sf.autoState = sid.autoState;
                sf.autoWay = sid.autoWay;
                sf.icon = sid.icon;
                // 25为该类型对应“简报内容”的CSV文件；sid.textIndex只是根据25里面的字长度判断需要的行数；
                sf.strText = StringUtil.GetInstance().GetString(25, sid.textIndex);
            }
            return sf;
        }
    }
}
