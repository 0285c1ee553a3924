// 物品表: Resources/Data/Goods.txt 与 Resources/Data/GoodsAttr.txt
// Goods:     dwIndex bType strName strImage strDec [attrIndex value1 value2]...   (属性下标为 GOODS_ADDON_PROPERTIES)
// GoodsAttr: attrIndex strName
// 列以空白分隔, # 开头的行为注释
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using BaseDef;
using System.Globalization;

namespace CalriVex
{
    /// <summary>
    /// Loads goods and attribute names once into dictionaries and tracks which bag tabs have new
    /// items. Its ReadRows is also used by other table readers.
    /// </summary>
    public class GoodsReader : Singleton<GoodsReader>
    {
        // 品质 1..5 的名字颜色
        private static readonly string[] qualityColor = { "[ffffff]", "[54ff00]", "[00c0ff]", "[d200ff]", "[ff9c00]" };

        private Dictionary<uint, Goods> dicGoods = new Dictionary<uint, Goods>();
        private Dictionary<uint, string> dicAttrName = new Dictionary<uint, string>();
        /// <summary>
        /// AddGoodsSet keeps this free of duplicates.
        /// </summary>
        private List<GOODS_TYPE> listNewSet = new List<GOODS_TYPE>();     // 有新物品的背包分页

        public void Load()
        {
            // Returns early once goods exist, so a second call reloads neither table.
            if (dicGoods.Count > 0)
            {
                return;
            }

            foreach (string[] values in ReadRows("Data/Goods"))
            {
                Goods goods = new Goods();
                goods.dwIndex = uint.Parse(values[0]);
                goods.bType = byte.Parse(values[1]);
                goods.strName = values[2];
                goods.strImage = values[3];
                goods.strDec = values[4];
                // Attributes follow column 4 in triples, and a trailing group of one or two
                // columns is ignored. Example: 11 columns give triples at 5 and 8; 10 columns give
                // one triple at 5 and drop two.
                for (int i = 5; i + 2 < values.Length; i += 3)
                {
                    Goods.tagGoodsAttriTExtro attr = new Goods.tagGoodsAttriTExtro();
                    attr.lIndex = uint.Parse(values[i]);
                    attr.lValue1 = float.Parse(values[i + 1], CultureInfo.InvariantCulture);
                    attr.lValue2 = float.Parse(values[i + 2], CultureInfo.InvariantCulture);
                    attr.bShow = true;
                    goods.AddExtroAttr(attr.lIndex, attr);
                }
                // Dictionary.Add throws on a repeated goods ID, which stops the load.
                dicGoods.Add(goods.dwIndex, goods);
            }

            foreach (string[] values in ReadRows("Data/GoodsAttr"))
            {
                dicAttrName.Add(uint.Parse(values[0]), values[1]);
            }
        }

        // 表中的数据行(去掉空行与 # 注释行), 每行按空白分列
        public static List<string[]> ReadRows(string path)
        {
            List<string[]> rows = new List<string[]>();
            TextAsset text = ResourcesManager.GetInstance().Load(path) as TextAsset;
            // Splitting on newline and then trimming also removes a trailing carriage return, so
            // Windows line endings parse the same.
            string[] lines = text.text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (string.IsNullOrEmpty(line) || line.StartsWith("#"))
                {
                    continue;
                }
                // The line is already trimmed, so the split yields no empty leading or trailing
                // column.
                rows.Add(Regex.Split(line, @"\s+"));
            }
            return rows;
        }

        public Goods FindGoods(uint dwIndex)
        {
            Goods goods = null;
            // A missing ID is logged and returns null, so callers must check the result.
            if (!dicGoods.TryGetValue(dwIndex, out goods))
            {
                DebugUtil.GetInstance().Log("物品表中没有物品:" + dwIndex);
            }
            return goods;
        }

        public string FindAttrExtro(uint lIndex)
        {
            string strName = null;
            // Returns null when GoodsAttr has no name for the index.
            dicAttrName.TryGetValue(lIndex, out strName);
            return strName;
        }

        public string GetGoodsNameColor(int nQuality)
        {
            // A quality outside 1 to 5 falls back to white; quality 3 gives the third entry.
            if (nQuality < 1 || nQuality > qualityColor.Length)
            {
                return qualityColor[0];
            }
            return qualityColor[nQuality - 1];
        }

        // 背包分页的新物品标记
        public void AddGoodsSet(GOODS_TYPE type)
        {
            // Each tab is stored once, so a single DelGoodsSet clears it.
            if (!listNewSet.Contains(type))
            {
                listNewSet.Add(type);
            }
        }

        public void DelGoodsSet(GOODS_TYPE type)
        {
            listNewSet.Remove(type);
        }

        public bool HasGoodsSet(GOODS_TYPE type)
        {
            return listNewSet.Contains(type);
        }

        public bool PackageHasNew()
        {
            return listNewSet.Count > 0;
        }

        // 背包中数量足够合成的碎片种数
        public int HasComposeGoods()
        {
            int num = 0;
            foreach (tagGoods goods in Game.GetInstance().mainShape.m_mapPackage.Values)
            {
                // Only fragments count. Each package entry is checked against its own debris
                // record, and entries with no record are skipped. Example: holding 30 of a
                // fragment that needs 30 adds one.
                if (goods.goods.bType != (byte)GOODS_TYPE.GT_FRAGMENT)
                {
                    continue;
                }
                DebrisData data = Singleton<DebrisDataReader>.GetInstance().GetDebrisData(goods.goods.dwIndex);
                if (data != null && goods.nNum >= data.count)
                {
                    num++;
                }
            }
            return num;
        }
    }
}
