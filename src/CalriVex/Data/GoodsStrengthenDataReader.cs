// 装备强化与分解表: Resources/Data/GoodsStrengthen.txt 与 Resources/Data/EquipDecomPrice.txt
// GoodsStrengthen: quality equipType level money goods1 count1 goods2 count2   (从 level 强化到 level+1 的消耗)
// EquipDecomPrice: quality level price                                           (专家分解的钻石价格)
// 列以空白分隔, # 开头的行为注释
using System.Collections.Generic;
using BaseDef;

namespace CalriVex
{
    // 一次强化的消耗
    public class GoodsCostData
    {
        public uint money;
        public uint dwGoods1;
        public uint dwCount1;
        public uint dwGoods2;
        public uint dwCount2;
    }

    public class GoodsStrengthenDataReader : Singleton<GoodsStrengthenDataReader>
    {
        /// <summary>
        /// Keyed by "quality_equipType_level" built from the file's text, so the columns must be
        /// written as plain integers to match the keys that GetCostData builds.
        /// </summary>
        private Dictionary<string, GoodsCostData> dicCost = new Dictionary<string, GoodsCostData>();
        /// <summary>
        /// Keyed by "quality_level"; lookups give 0 when a key is absent.
        /// </summary>
        private Dictionary<string, int> dicDecomPrice = new Dictionary<string, int>();

        public void Load()
        {
            // Only the cost table is checked, so an empty cost file means both files are read
            // again on the next call.
            if (dicCost.Count > 0)
            {
                return;
            }
            foreach (string[] values in GoodsReader.ReadRows("Data/GoodsStrengthen"))
            {
                GoodsCostData data = new GoodsCostData();
                data.money = uint.Parse(values[3]);
                data.dwGoods1 = uint.Parse(values[4]);
                data.dwCount1 = uint.Parse(values[5]);
                data.dwGoods2 = uint.Parse(values[6]);
                data.dwCount2 = uint.Parse(values[7]);
                dicCost.Add(values[0] + "_" + values[1] + "_" + values[2], data);
            }
            foreach (string[] values in GoodsReader.ReadRows("Data/EquipDecomPrice"))
            {
                dicDecomPrice.Add(values[0] + "_" + values[1], int.Parse(values[2]));
            }
        }

        public GoodsCostData GetCostData(int grade, EQUIP_TYPE et, int level)
        {
            GoodsCostData data = null;
            // For quality 3, equipment type value 2 and level 5, the key is "3_2_5"; a missing row
            // gives null.
            dicCost.TryGetValue(grade + "_" + (int)et + "_" + level, out data);
            return data;
        }

        // 强化到 level 共花费的金币
        public uint GetAllCostMoney(int grade, EQUIP_TYPE et, int level)
        {
            uint money = 0;
            // Sums rows for levels 0 through level − 1, the steps leading up to level: level 3
            // adds the costs of 0→1, 1→2 and 2→3. Missing rows add nothing.
            for (int i = 0; i < level; i++)
            {
                GoodsCostData data = GetCostData(grade, et, i);
                if (data != null)
                {
                    money += data.money;
                }
            }
            return money;
        }

        // 强化到 level 共花费的两种材料
        public void GetAllCostItems(int grade, EQUIP_TYPE et, int level, out uint dwGoods1, out uint dwCount1, out uint dwGoods2, out uint dwCount2)
        {
            dwGoods1 = dwCount1 = dwGoods2 = dwCount2 = 0;
            for (int i = 0; i < level; i++)
            {
                GoodsCostData data = GetCostData(grade, et, i);
                if (data != null)
                {
                    // Counts accumulate over every row found, but each item ID is overwritten, so
                    // the returned IDs are those of the last row found.
                    dwGoods1 = data.dwGoods1;
                    dwCount1 += data.dwCount1;
                    dwGoods2 = data.dwGoods2;
                    dwCount2 += data.dwCount2;
                }
            }
        }

        public int GetTagEquipExpertDecomPrice(int grade, int level)
        {
            int price = 0;
            // Returns 0 when no price is listed.
            dicDecomPrice.TryGetValue(grade + "_" + level, out price);
            return price;
        }
    }
}
