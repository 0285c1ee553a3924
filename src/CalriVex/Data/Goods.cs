/*
 * Holds one item-table entry with its type byte and its add-on attributes, keyed by property
 * index. Clone deep-copies the attribute map, so a package copy can be edited without touching the
 * table entry. GetAttrEx returns a detached zero attribute when one is missing, and SetAttrEx
 * stores it back through AddExtroAttr.
 */
using System.Collections.Generic;
using BaseDef;

namespace CalriVex
{
    // 物品(物品表的一行, 背包中的物品为其拷贝)
    public class Goods
    {
        // 物品属性: 下标为 GOODS_ADDON_PROPERTIES, 值为 lValue1 + lValue2 * 强化等级
        public class tagGoodsAttriTExtro
        {
            public uint lIndex;
            public float lValue1;
            public float lValue2;
            public bool bShow;
        }

        public uint dwIndex;
        public byte bType;                  // GOODS_TYPE
        public string strName;
        public string strImage;
        public string strDec;
        public Dictionary<uint, tagGoodsAttriTExtro> mapExtroAttr = new Dictionary<uint, tagGoodsAttriTExtro>();

        public Goods Clone()
        {
            // MemberwiseClone shares the dictionary, so it is replaced with new attribute objects
            // that hold the same four values.
            Goods goods = (Goods)MemberwiseClone();
            goods.mapExtroAttr = new Dictionary<uint, tagGoodsAttriTExtro>();
            foreach (tagGoodsAttriTExtro attr in mapExtroAttr.Values)
            {
                tagGoodsAttriTExtro copy = new tagGoodsAttriTExtro();
                copy.lIndex = attr.lIndex;
                copy.lValue1 = attr.lValue1;
                copy.lValue2 = attr.lValue2;
                copy.bShow = attr.bShow;
                goods.AddExtroAttr(copy.lIndex, copy);
            }
            return goods;
        }

        public void AddExtroAttr(uint lIndex, tagGoodsAttriTExtro attr)
        {
            mapExtroAttr[lIndex] = attr;
        }

        // 没有该属性时返回值为0的属性
        public tagGoodsAttriTExtro GetAttrEx(uint lIndex)
        {
            tagGoodsAttriTExtro attr;
            if (!mapExtroAttr.TryGetValue(lIndex, out attr))
            {
                // This object is not stored; changing it affects nothing unless it is passed to
                // AddExtroAttr.
                attr = new tagGoodsAttriTExtro();
                attr.lIndex = lIndex;
            }
            return attr;
        }

        public tagGoodsAttriTExtro GetAttrEx(GOODS_ADDON_PROPERTIES gap)
        {
            return GetAttrEx((uint)gap);
        }

        public void SetAttrEx(GOODS_ADDON_PROPERTIES gap, float lValue1)
        {
            tagGoodsAttriTExtro attr = GetAttrEx(gap);
            attr.lValue1 = lValue1;
            // Storing it back is what makes a previously missing attribute persist.
            AddExtroAttr(attr.lIndex, attr);
        }

        // 部队装备
        public bool IsEquipt()
        {
            // Only these four types count as troop equipment; other types, such as adjutants,
            // return false.
            return bType == (byte)GOODS_TYPE.GT_INFANTRY || bType == (byte)GOODS_TYPE.GT_MACHINERY
                || bType == (byte)GOODS_TYPE.GT_TANK || bType == (byte)GOODS_TYPE.GT_PLANE;
        }
    }
}
