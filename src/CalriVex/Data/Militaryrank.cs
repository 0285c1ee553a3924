/*
 * Describes one military rank level: the reputation it needs, its rank icon, the fight properties
 * it grants, and display data per sex byte giving head icon, image and model paths.
 */
using System.Collections.Generic;

namespace CalriVex
{
    public class Militaryrank
    {
        public class DisplayData
        {
            public byte cSex;
            public string strHeadIcon;
            public string strImageIcon;
            public string strModelID;
        }

        public ushort wLevel;                                       // 等级
        public uint dwReputation;                                   // 所需繁荣度
        public string strRankIcon;                                  // 等级图片
        public tagPlayerFightProperty property;                     // 等级属性
        public Dictionary<byte, DisplayData> dicDisplay;            // 等级属性展示

        public Militaryrank()
        {
            dicDisplay = new Dictionary<byte, DisplayData>();
        }
    }
}
