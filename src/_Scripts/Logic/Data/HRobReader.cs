/*
 * Holds two tables from "Data/hRobRefreshData" plus public state fields for a robbing feature.
 * Lines starting with '#' fill the refresh-cost table and '@' lines fill the escape table, each
 * keyed by times. GetTagTimeCost and GetTagTimeEscape look up the next count and fall back to the
 * last entry. GetTipMsg builds one display message from a HworkerInfoData.
 */
using UnityEngine;
using System.Collections.Generic;
using BaseDef;
using System;
using System.Security.Cryptography;
using System.Text;

namespace CalriVex
{
    public class tcData
    {
        public ushort times;
        public uint cdTime;
        public ushort tcValue;
    }

    public class HRobDataReader : Singleton<HRobDataReader>
    {
        Dictionary<ushort, tcData> dicRefreshCost;//KEY次数  VALUE 时间和花费
        Dictionary<ushort, tcData> dicEscapeOdds;//KEY次数  VALUE 时间和召回值
        public HRobDataReader()
        {
            // With refreshTime at 0, the first cost lookup uses key 1.
            refreshTime = 0;
            dicRefreshCost = new Dictionary<ushort, tcData>();
            dicEscapeOdds = new Dictionary<ushort, tcData>();
        }

        public ushort canRobCount;

        public ushort robHtimes;
        public bool isNotice2Rob;//是否通知玩家

        public ushort refreshTime;

        public tcData GetTagTimeCost()
        {
            // The lookup is for the next refresh; refreshTime 2 reads key 3.
            if(dicRefreshCost.ContainsKey((ushort)(refreshTime+1)))
            {
                return dicRefreshCost[(ushort)(refreshTime+1)];
            }

            List<ushort> lstKey = new List<ushort>(dicRefreshCost.Keys);

            // Past the table's end, the entry last in the key enumeration is used; an empty table
            // throws.
            return dicRefreshCost[lstKey[lstKey.Count-1]];
        }

        public tcData GetTagTimeEscape(ushort times)
        {
            // Only the local copy is incremented, so the caller's count is unchanged; passing 0
            // reads key 1.
            times++;
            if(dicEscapeOdds.ContainsKey(times))
            {
                return dicEscapeOdds[times];
            }

            List<ushort> lstKey = new List<ushort>(dicEscapeOdds.Keys);
            return dicEscapeOdds[lstKey[lstKey.Count - 1]];
        }

        public void Load()
        {
            //防止出现比代码导致数据相加
            if(dicEscapeOdds.Count>0||dicRefreshCost.Count>0)
            {
                dicRefreshCost.Clear();
                dicEscapeOdds.Clear();
            }

            TextAsset bin = ResourcesManager.GetInstance().Load("Data/hRobRefreshData") as TextAsset;
            string[] strTxt = bin.text.Split('\n');

            for (int i = 0; i < strTxt.Length; ++i)
            {
                strTxt[i] = strTxt[i].Trim();
                if (!string.IsNullOrEmpty(strTxt[i]))
                {
                    if (strTxt[i].StartsWith("#") || strTxt[i].StartsWith("@"))
                    {
                        string[] split = System.Text.RegularExpressions.Regex.Split(strTxt[i], @"\s+");

                        tcData tcData = new tcData();
                        // Both markers share the layout of marker, times, cdTime and tcValue; only
                        // the marker picks the table.
                        tcData.times = ushort.Parse(split[1]);
                        tcData.cdTime = uint.Parse(split[2]);
                        tcData.tcValue = ushort.Parse(split[3]);

                        if(strTxt[i].StartsWith("#"))
                        {
                            // A repeated times within one table throws on Add.
                            dicRefreshCost.Add(tcData.times, tcData);
                        }
                        else if(strTxt[i].StartsWith("@"))
                        {
                            dicEscapeOdds.Add(tcData.times, tcData);
                        }
                    }
                }
            }
        }


        public short newHGirlPos=-1;

        /// <summary>
        /// 获取单条提示消息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="needTime"></param>
        public string GetTipMsg(HworkerInfoData data,bool needTime)
        {
            string canDisplay = "";
            //时间
            if(needTime)
            {
                // The optional timestamp is converted by CloverUtils.CPlusTime2CSharp, shown as
                // month-day and time, and wrapped in bracketed colour tags.
                canDisplay = canDisplay + "[00b1ff]"+CloverUtils.CPlusTime2CSharp(data.time).ToString("MM-dd HH:mm:ss") + "[ffffff]\n";
            }

            Goods goods = GoodsReader.GetInstance().FindGoods(data.goodsID);
            if(goods==null)
            {
                Debug.Log("没有找到goodsID为"+data.goodsID+"的美女副官！获取失败！");
                // When the goods is unknown, only the timestamp part, or an empty string, is
                // returned.
                return canDisplay;
            }

            // Table 17 supplies three strings at msgType, +100 and +200, so msgType 3 reads ids 3,
            // 103 and 203. The first is formatted with cmdName, the second with the goods name,
            // and the third is appended as is.
            string str1 = StringUtil.GetInstance().GetString(17, (uint)data.msgType);
            string str2 = StringUtil.GetInstance().GetString(17, (uint)data.msgType + 100);
            string str3 = StringUtil.GetInstance().GetString(17, (uint)data.msgType + 200);
            canDisplay = canDisplay + string.Format(str1, data.cmdName) + string.Format(str2, goods.strName) + str3;
            return canDisplay;
        }
    }
}
