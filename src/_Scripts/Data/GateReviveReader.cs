/*
 * Loads two text tables and answers cost and attempt-count queries for a gate mode. Load reads
 * revive costs from "Data/GateRecover" and then calls LoadJoinCost for "Data/GateJoinCost". The
 * query methods compare join-cost rows against wGateTimes from Singleton<GT4> and the main shape's
 * wVIP. Load must run before any query.
 */
using UnityEngine;
using System.Collections.Generic;
using BaseDef;

namespace CalriVex
{
    /// <summary>
    /// One join-cost row; times is the row's line index in the file, not a parsed column.
    /// </summary>
    public class GateJCData
    {
        public ushort times;  //次数
        public ushort vipLv;  //开放Vip等级
        public ushort price;  //花费
    }

    public class GateReviveReader : Singleton<GateReviveReader>
    {
        Dictionary<ushort, List<tagDropGoods>> dicCost;
        Dictionary<ushort, GateJCData> dicJoinCost;

        public GateReviveReader()
        {
            dicCost = new Dictionary<ushort, List<tagDropGoods>>();
            dicJoinCost = new Dictionary<ushort, GateJCData>();
        }

        public void Load()
        {
            // Clearing first lets Load run again without the duplicate-key exception that Add
            // would throw.
            dicCost.Clear();

            TextAsset bin = ResourcesManager.GetInstance().Load("Data/GateRecover") as TextAsset;
            string[] strTxt = bin.text.Split('\n');

            for (int i = 0; i < strTxt.Length; ++i)
            {
                strTxt[i] = strTxt[i].Trim();
                // Only trimmed lines starting with '#' are data rows; every other line is skipped.
                if (!string.IsNullOrEmpty(strTxt[i]) && strTxt[i].StartsWith("#"))
                {
                    string[] split = System.Text.RegularExpressions.Regex.Split(strTxt[i], @"\s+");

                    List<tagDropGoods> lstDropGoods = new List<tagDropGoods>();

                    // Row layout is marker, key, pair count, then goods id/count pairs; for
                    // example, "# 3 2 101 5 102 1" maps key 3 to goods 101×5 and 102×1.
                    ushort cnt = ushort.Parse(split[1]);
                    ushort art = ushort.Parse(split[2]);

                    for (int j = 0; j < art; j++)
                    {
                        tagDropGoods goods = new tagDropGoods();

                        goods.nGoodsID = uint.Parse(split[3 + 2 * j]);
                        goods.nCount = uint.Parse(split[4 + 2 * j]);

                        lstDropGoods.Add(goods);
                    }

                    // A repeated key throws here.
                    dicCost.Add(cnt, lstDropGoods);
                }
            }

            LoadJoinCost();
        }

        private void LoadJoinCost()
        {
            dicJoinCost.Clear();

            TextAsset bin = ResourcesManager.GetInstance().Load("Data/GateJoinCost") as TextAsset;
            string[] strTxt = bin.text.Split('\n');

            for (int i = 0; i < strTxt.Length; ++i)
            {
                strTxt[i] = strTxt[i].Trim();
                if (!string.IsNullOrEmpty(strTxt[i]) && strTxt[i].StartsWith("#"))
                {
                    string[] split = System.Text.RegularExpressions.Regex.Split(strTxt[i], @"\s+");

                    GateJCData gateData = new GateJCData();
                    // The key is the zero-based line index, counting skipped lines; a '#' row
                    // after one header line gets 1.
                    gateData.times = (ushort)i;
                    gateData.vipLv = ushort.Parse(split[1]);
                    gateData.price = ushort.Parse(split[2]);

                    dicJoinCost.Add(gateData.times, gateData);
                }
            }
        }

        /// <summary>
        /// 获得复活花费数据
        /// </summary>
        /// <param name="times"></param>
        /// <returns></returns>
        public List<tagDropGoods> GetReviveData(ushort times)
        {
            if (dicCost.ContainsKey(times))
            {
                return dicCost[times];
            }
            else
            {
                // An unknown count falls back to the entry last in the key enumeration; an empty
                // table throws on index -1.
                List<ushort> lstTimes = new List<ushort>(dicCost.Keys);

                return dicCost[lstTimes[lstTimes.Count - 1]];
            }
        }

        /// <summary>
        /// 获得当前剩余免费挑战次数
        /// </summary>
        /// <returns></returns>
        public int GetLeftTimes4JoinGate()
        {
            // Only leading free rows are counted; the loop stops at the first priced row, so
            // prices 0,0,5,0 give 2.
            int iTop = 0;
            foreach (KeyValuePair<ushort, GateJCData> pair in dicJoinCost)
            {
                if (pair.Value.price == 0) iTop++;
                if (pair.Value.price > 0) break;
            }

            // Attempts already used are subtracted, and the result is clamped at zero.
            int iret = iTop - Singleton<GT4>.GetInstance().wGateTimes;
            if (iret < 0) iret = 0;

            return iret;
        }

        /// <summary>
        /// 获得当前可购买次数
        /// </summary>
        /// <returns></returns>
        public int GetLeftBuyTimes2JoinGate()
        {
            int iTop = 0;
            // Counts every row that is free or whose vipLv is met, without stopping; prices
            // 0,0,5,8 with vipLv 0,0,3,5 and wVIP 3 give 3, or 2 after one attempt.
            foreach (KeyValuePair<ushort, GateJCData> pair in dicJoinCost)
            {
                if (pair.Value.price == 0 || Game.GetInstance().mainShape.tagPPty.wVIP >= pair.Value.vipLv)
                    iTop++;
            }
            int iret = iTop - Singleton<GT4>.GetInstance().wGateTimes;
            if (iret < 0) iret = 0;

            return iret;
        }

        /// <summary>
        /// 是否可挑战热血副本
        /// </summary>
        /// <returns></returns>
        public bool CanJoinGate()
        {
            // Null means no row matches the current attempt count, and joining is refused.
            GateJCData gateData = GetCurCost4JoinGate();
            if (null == gateData) return false;
            if (gateData.vipLv <= Game.GetInstance().mainShape.tagPPty.wVIP) return true;
            return false;
        }

        /// <summary>
        /// 获得当前挑战花费数据
        /// </summary>
        /// <returns></returns>
        public GateJCData GetCurCost4JoinGate()
        {
            // wGateTimes is used directly as the key, which is the line-index value stored in
            // times.
            if (dicJoinCost.ContainsKey(Singleton<GT4>.GetInstance().wGateTimes))
                return dicJoinCost[Singleton<GT4>.GetInstance().wGateTimes];
            return null;
        }
    }
}
