/*
 * Holds one border shop entry: goods, count, cost, refresh and use limits, and rank, VIP and merit
 * needs; the constructor gives cost a fresh object.
 */
using System;

namespace CalriVex
{
	public class BorderShopData
	{
		public ushort rowNum;
		public UInt32 goodsID;//商品表里的ID
		public UInt32 count;
		public BaseDef.tagDropGoods cost;
		public byte isRefresh;
		public ushort limitTime;
		public ushort usedTime;
		public byte landNeed;//所需军衔
		public byte vipNeed;//所需VIP等级
		public byte miliNeed;//所需军功值
        public BorderShopData() 
		{
			cost = new BaseDef.tagDropGoods();
		}
    }
}
