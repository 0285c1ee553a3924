// 碎片合成表: Resources/Data/Debris.txt
// 列: dwIndex(碎片物品ID) outputGoodsID(合成出的物品ID) count(所需碎片数), 以空白分隔, # 开头的行为注释
using System.Collections.Generic;

namespace CalriVex
{
    public class DebrisData
    {
        public uint outputGoodsID;
        public uint count;
    }

    public class DebrisDataReader : Singleton<DebrisDataReader>
    {
        private Dictionary<uint, DebrisData> dicDebris = new Dictionary<uint, DebrisData>();

        public void Load()
        {
            // Loading is skipped once entries exist, so repeated calls cost nothing; a file that
            // yields no rows is read again on the next call.
            if (dicDebris.Count > 0)
            {
                return;
            }
            foreach (string[] values in GoodsReader.ReadRows("Data/Debris"))
            {
                DebrisData data = new DebrisData();
                data.outputGoodsID = uint.Parse(values[1]);
                data.count = uint.Parse(values[2]);
                // Entries are keyed by the fragment's item ID; Add throws if the file lists the
                // same ID twice.
                dicDebris.Add(uint.Parse(values[0]), data);
            }
        }

        public DebrisData GetDebrisData(uint dwIndex)
        {
            DebrisData data = null;
            // Returns null for an item that is not a fragment.
            dicDebris.TryGetValue(dwIndex, out data);
            return data;
        }
    }
}
