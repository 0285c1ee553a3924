// 指挥官升级表: Resources/Data/Levelup.txt
// 列: wLevel dwMilitary dwKnowledge dwLogistics cSpartan0 cSpartan1 [解锁说明]...
// (升到下一级增加的属性, 升级前后可带兵数), 以空白分隔, # 开头的行为注释
using System.Collections.Generic;

namespace CalriVex
{
    public class LevelupDataReader : Singleton<LevelupDataReader>
    {
        private Dictionary<ushort, LevelupData> dicLevelup = new Dictionary<ushort, LevelupData>();

        public void Load()
        {
            // Skipped once entries exist, so the cap update also runs only on the first load that
            // finds rows.
            if (dicLevelup.Count > 0)
            {
                return;
            }
            // Columns beyond the sixth are kept in order as unlock text lines; a row needs at
            // least six columns.
            foreach (string[] values in GoodsReader.ReadRows("Data/Levelup"))
            {
                LevelupData data = new LevelupData();
                data.dwMilitary = uint.Parse(values[1]);
                data.dwKnowledge = uint.Parse(values[2]);
                data.dwLogistics = uint.Parse(values[3]);
                data.cSpartan0 = byte.Parse(values[4]);
                data.cSpartan1 = byte.Parse(values[5]);
                for (int i = 6; i < values.Length; i++)
                {
                    data.listUnlock.Add(values[i]);
                }
                // Add throws on a repeated level.
                dicLevelup.Add(ushort.Parse(values[0]), data);
            }
            // 指挥官等级上限: 表里最高一级还能再升一级
            GlobalConfig config = Singleton<GlobalConfig>.GetInstance();
            foreach (ushort wLevel in dicLevelup.Keys)
            {
                // Raises the cap to the highest listed level plus one and never lowers it: levels
                // 1 to 59 give 60, unless the config already holds more.
                config.maxLevel4Commander = (ushort)System.Math.Max(config.maxLevel4Commander, wLevel + 1);
            }
        }

        public LevelupData GetLevelupData(ushort wLevel)
        {
            LevelupData data = null;
            // Returns null for a level not in the table.
            dicLevelup.TryGetValue(wLevel, out data);
            return data;
        }
    }
}
