/*
 * Reads resource exchange rows from "Data/ResExchange" into a list. Each row holds an input
 * resource id and count and an output id and count. Load appends without clearing, so calling it
 * twice duplicates every row.
 */
using UnityEngine;
using System.Collections.Generic;
using BaseDef;

namespace CalriVex
{
    public class ExchangeCostData
    {
        public uint   inResID;
        public ushort inResCount;
        public uint   outResID;
        public ushort outResCount;
    }

    /// <summary>
    /// 资源兑换花费类
    /// </summary>
    public class ExchangeCostReader : Singleton<ExchangeCostReader>
    {
        List<ExchangeCostData> resList;

        public ExchangeCostReader()
        {
            resList = new List<ExchangeCostData>();
        }

        public void Load()
        {
            TextAsset bin = ResourcesManager.GetInstance().Load("Data/ResExchange") as TextAsset;
            string[] strTxt = bin.text.Split('\n');

            for (int i = 0; i < strTxt.Length; ++i)
            {
                // The '#' check runs before trimming, so a line with leading whitespace is not
                // read as a row.
                if (!string.IsNullOrEmpty(strTxt[i]) && strTxt[i].StartsWith("#"))
                {
                    strTxt[i] = strTxt[i].Trim();
                    // Row layout is marker, input id, input count, output id, output count.
                    string[] split = System.Text.RegularExpressions.Regex.Split(strTxt[i], @"\s+");

                    ExchangeCostData resData = new ExchangeCostData();
                    resData.inResID  = uint.Parse(split[1]);
                    resData.inResCount  = ushort.Parse(split[2]);
                    resData.outResID = uint.Parse(split[3]);
                    resData.outResCount = ushort.Parse(split[4]);

                    resList.Add(resData);
                }
            }
        }

        public List<ExchangeCostData> GetExchangCostList()
        {
            List<ExchangeCostData> lstRes = new List<ExchangeCostData>();
            // lstRes ends up pointing at resList itself, so callers get the internal list and any
            // change they make is seen here.
            lstRes = resList;
            return lstRes;
        }
    }
}
