/*
 * Holds a list of exchange slots decoded from server messages and runs client-side checks before
 * it sends exchange or refresh requests. DecodeMsg rebuilds the whole list. RefreshLine rewrites
 * one slot, found by its ChiplibId and target goods, and then asks the open page to redraw. The
 * send methods take a list position, check the player's goods and the slot's remaining count, and
 * report the amount of goods 50003 spent through CloverUtils.PurchasDiamond. All of these calls
 * share the slot list, which is the class's only state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class HuanHuanLeDate : Singleton<HuanHuanLeDate>
    {
        /// <summary>
        /// One required goods entry: Index is the goods ID and uNum the amount needed.
        /// </summary>
        public struct ResurnGoods
        {
            public uint Index;
            public uint uNum;
        }

        /// <summary>
        /// One exchange slot. The player must own some ScrGoods and each NeedGoodsList entry in its
        /// uNum amount. LastCount is the number of exchanges left, and the client lowers it by one
        /// after each request.
        /// </summary>
        public class CHHLItem
        {
            public ushort uIndex;
            public ushort ChiplibId;
            public UInt32 ScrGoods;
            public UInt32 TrgGoods;
            public bool IsUpdate = false;
            public ushort uRefreshMoney;
            public List<ResurnGoods> NeedGoodsList = new List<ResurnGoods>();
            public ushort LastCount = 5;
        }

        List<CHHLItem> CHHLItemList = new List<CHHLItem>();
        List<UInt32> AtlasBuuffList = new List<UInt32>();

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public List<CHHLItem> GetCHHLItemList()
        {
            return CHHLItemList;
        }
        /// <summary>
        /// 解析协议
        /// </summary>
        /// <param name="msg"></param>
        public void DecodeMsg(USocket.Messages.UMessage msg)
        {
            // The list is cleared first, so after decoding it holds only this message's slots, and
            // each slot's uIndex equals its position.
            CHHLItemList.Clear();
            ushort ushRet = msg.ReaduShort();
            for (ushort i = 0; i < ushRet; ++i)
            {
                CHHLItem item = new CHHLItem();
                item.uIndex = i;
                item.ChiplibId = msg.ReaduShort();
                item.TrgGoods = msg.ReadUInt();
                item.LastCount = msg.ReaduShort();
                // The refresh cost arrives as a 32-bit value and is stored cut to 16 bits.
                item.uRefreshMoney = (ushort)msg.ReadUInt();

                // uLen pairs of 32-bit values follow. All but the last pair go into NeedGoodsList;
                // the last pair's first value becomes ScrGoods and its second is read and dropped.
                // For uLen 3 that gives two needed goods and one source goods; for uLen 0 nothing
                // is read and ScrGoods stays 0.
                ushort uLen = msg.ReaduShort();
                for (int j = 0; j < uLen; j++)
                {
                    if (j + 1 == uLen)
                    {
                        item.ScrGoods = msg.ReadUInt();
                        msg.ReadUInt();
                    }
                    else
                    {
                        ResurnGoods GoodsBuff = new ResurnGoods();
                        GoodsBuff.Index = msg.ReadUInt();
                        GoodsBuff.uNum = msg.ReadUInt();
                        item.NeedGoodsList.Add(GoodsBuff);
                    }
                }
                CHHLItemList.Add(item);
            }
        }

        /// <summary>
        /// 获取item
        /// </summary>
        /// <param name="ChiplibId"></param>
        /// <param name="TrgGoods"></param>
        /// <returns></returns>
        public CHHLItem GetItemByChiplibId(ushort ChiplibId, ushort TrgGoods)
        {
            // Returns the first slot whose ChiplibId and TrgGoods both match, or null when none
            // does.
            for (int i = 0; i < CHHLItemList.Count; i++)
            {
                if (CHHLItemList[i].ChiplibId == ChiplibId &&
                    CHHLItemList[i].TrgGoods == TrgGoods)
                {
                    return CHHLItemList[i];
                }
            }
            return null;
        }

        public void UpdateHuanHuanPage()
        {
            // Redraws the list only when a TimeLimitActPage object is found; otherwise nothing
            // happens.
            GameObject huanOBJ = CloverUtils.GetUIObjByName("TimeLimitActPage");
            if (huanOBJ != null)
            {
                TimeLimitActPage huanClass = huanOBJ.GetComponent<TimeLimitActPage>();
                huanClass.RefreshHuanHuanList();
            }
        }
        public CHHLItem GetHHLItem(int Pos)
        {
            // A position at or past the end of the list gives null.
            if (Pos < CHHLItemList.Count)
            {
                return CHHLItemList[Pos];
            }
            return null;
        }
        public bool CheckCondition(int Pos, ref int price)
        {
            // A source goods count of 0 fails at once with tip 280. Each needed goods is then
            // checked in order, and the first shortfall fails with tip 281. A needed entry for
            // goods 50003 also writes its amount to price, which the caller reports as the spend.
            uint Has = Game.GetInstance().mainShape.GetGoodsTotalNum(CHHLItemList[Pos].ScrGoods);
            if (0 == Has)
            {
                string tips0 = string.Format(StringUtil.GetInstance().GetString(11, 280));
                Game.GetInstance().ShowTips(tips0);
                return false;
            }
            foreach (ResurnGoods item in CHHLItemList[Pos].NeedGoodsList)
            {
                if (50003 == item.Index)
                {
                    price = (int)item.uNum;
                }
                uint AllGoods = Game.GetInstance().mainShape.GetGoodsTotalNum(item.Index);
                if (AllGoods < item.uNum)
                {
                    string tips0 = string.Format(StringUtil.GetInstance().GetString(11, 281));
                    Game.GetInstance().ShowTips(tips0);
                    return false;
                }
            }
            return true;
        }
        public void SendSureBrnMag(int Pos)
        {
            int price = -1;
            if (CheckCondition(Pos, ref price))
            {
                CHHLItem itemBuff = GetHHLItem(Pos);
                // The exchange is sent only while LastCount is above 0, and the local count drops
                // right after the request without waiting for a reply. price stays -1 when the
                // slot needs no goods 50003, and then no purchase is reported.
                if (itemBuff.LastCount > 0)
                {
                    NetManager.getInstance().SendTigerGet(itemBuff.ChiplibId, itemBuff.TrgGoods);
                    itemBuff.LastCount--;
                    if (-1 != price)
                    {
                        CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.HuanHuanle_Exchange, price, 1, itemBuff.TrgGoods.ToString());
                    }
                }
                else
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 122));
            }
        }
        public void SendRefreshMsg(int Pos)
        {
            CHHLItem itemBuff = GetHHLItem(Pos);
            // The refresh is sent only when the owned amount of goods 50003 covers uRefreshMoney:
            // with a cost of 20, owning 25 sends it and owning 15 shows tip 103.
            uint AllGoods = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
            if (itemBuff.uRefreshMoney <= AllGoods)
            {
                CHHLItem item = GetHHLItem(Pos);
                NetManager.getInstance().SendTigerFresh(item.ChiplibId, item.TrgGoods);
                CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.HuanHuanle_Refresh, itemBuff.uRefreshMoney, 1, "");
            }
            else
                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 103));
        }
        public void RefreshLine(USocket.Messages.UMessage msg)
        {
            ushort ChiplibId = msg.ReaduShort();
            uint TrgGoods = msg.ReadUInt();
            // The slot is looked up by the ChiplibId and target goods it had before this refresh.
            // TrgGoods is then overwritten, so later lookups must use the new target.
            CHHLItem itemBuff = GetItemByChiplibId(ChiplibId, (ushort)TrgGoods);
            if (itemBuff != null)
            {
                itemBuff.uRefreshMoney = (ushort)msg.ReadUInt();
                itemBuff.TrgGoods = msg.ReadUInt();
                // NeedGoodsList is emptied and refilled in the layout DecodeMsg reads: all but the
                // last pair are needed goods, and the last pair supplies ScrGoods. When no slot
                // matches, the rest of the message is not read.
                itemBuff.NeedGoodsList.Clear();
                ushort uLen = msg.ReaduShort();
                for (int i = 0; i < uLen; i++)
                {
                    if (i + 1 == uLen)
                    {
                        itemBuff.ScrGoods = msg.ReadUInt();
                        msg.ReadUInt();
                    }
                    else
                    {
                        ResurnGoods GoodsBuff = new ResurnGoods();
                        GoodsBuff.Index = msg.ReadUInt();
                        GoodsBuff.uNum = msg.ReadUInt();
                        itemBuff.NeedGoodsList.Add(GoodsBuff);
                    }
                }
            }

            // The page is asked to redraw whether or not a slot was updated.
            UpdateHuanHuanPage();
           
        }
    }
}
