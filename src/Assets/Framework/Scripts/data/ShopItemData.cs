/*
 * Plain data holder for one shop entry, with no logic of its own. Its fields carry per-item values
 * such as price, discount, purchase limit and remaining time.
 */
using UnityEngine;

namespace CalriVex
{
    public class ShopItemData
    {
        public byte    column;             // 哪个分页显示（商城）
        public uint    goodsID;            // 商品ID
        public ushort  goodsCount;         // 商品数量
        public float   disCount;           // 折扣
        public short   limit;              // 限购
        public short   leftTime;           // 剩余时间
        public uint    price;              // 价格
        public byte    state;
    }
}
