/*
 * Keeps the shop's column names and its current items. Load fills the column names once from the
 * Data/ShopData asset through StringUtil. DecodeShopData rebuilds the item lists from a server
 * message. The lookup methods, UpdateShop and TweentyFourReset then read or change the
 * ShopItemData objects held in those lists, and UpdateShop also asks an open ShopPage to redraw.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

using USocket.Messages;
using BaseDef;


namespace CalriVex
{
    // 商店数据
    public class ShopDataReader : Singleton<ShopDataReader>
    {
        /// <summary>
        /// Maps a column number to its display name, as loaded from the table.
        /// </summary>
        public Dictionary<byte, string> dicClumn;
        
        /// <summary>
        /// Items grouped under columns 1 to 4; every DecodeShopData call replaces the whole
        /// grouping.
        /// </summary>
        private Dictionary<byte, List<ShopItemData>> dicShopItem;

        public ShopDataReader()
        {
            dicClumn = new Dictionary<byte, string>();
            dicShopItem = new Dictionary<byte, List<ShopItemData>>();
        }

        public void Load()
        {
            // Column names load only once; later calls return without reading the asset.
            if (dicClumn.Count > 0)
            {
                return;
            }


            TextAsset text = ResourcesManager.GetInstance().Load("Data/ShopData") as TextAsset;
            string[] line = text.text.Split('\n');
            for (int i = 0; i < line.Length; i++)
            {
                line[i] = line[i].Trim();

                if (string.IsNullOrEmpty(line[i]))
                {
                    continue;
                }

                if (line[i].StartsWith("#") == false)
                {
                    continue;
                }

                string[] tempLine = Regex.Split(line[i], @"\s+");

                // Row layout is marker, column number, then the string ID that is passed with 35
                // to StringUtil. A repeated column number makes Add throw.
                byte cColumn = byte.Parse(tempLine[1]);
                string nameColumn = StringUtil.GetInstance().GetString(35, uint.Parse(tempLine[2]));
                nameColumn = nameColumn.Replace("$", " ");  // 数据表中使用"$"转义空格,避免数据文件格式问题

                dicClumn.Add(cColumn, nameColumn);
            }
        }

        public void DecodeShopData(UMessage msg)
        {
            if(dicShopItem.Count > 0)
            {
                dicShopItem.Clear();
            }

            // Four buckets are always created and all four are added below. After decoding,
            // GetTagShopItemList therefore returns a list, possibly empty, for columns 1 to 4.
            List<ShopItemData> itemDataOne = new List<ShopItemData>();
            List<ShopItemData> itemDataTwo = new List<ShopItemData>();
            List<ShopItemData> itemDataThree = new List<ShopItemData>();
            List<ShopItemData> itemDataFour = new List<ShopItemData>();

            // Fields must be read in exactly this order to match the message layout: count, then
            // per item column byte, goods ID, amount, price, limit, state byte and discount.
            ushort Count = msg.ReaduShort();
            for (int i = 0; i < Count; i++)
            {
                ShopItemData itemData = new ShopItemData();
                itemData.column = msg.ReadByte();           // 栏位
                itemData.goodsID = msg.ReadUInt();            // 商品ID
                itemData.goodsCount = msg.ReaduShort();     // 商品个数
                itemData.price = msg.ReadUInt();              // 钱,钻石 
                itemData.limit = msg.ReadShort();    // 购买数量时间
                // A limit of 0 from the server is replaced by the VIP value from QuestManager.
                if(itemData.limit == 0)
                {
                    itemData.limit = Singleton<QuestManager>.GetInstance().GetVipBuyBoxTime();
                }
                
                itemData.state = msg.ReadByte();            // 商标类型
                itemData.disCount = msg.ReadSingle();       // 折扣数据

                if (itemData.column == 1)
                {
                    itemDataOne.Add(itemData);
                }
                else if (itemData.column == 2)
                {
                    itemDataTwo.Add(itemData);
                }
                else if (itemData.column == 3)
                {
                    itemDataThree.Add(itemData);
                }
                else
                {
                    // Any column other than 1, 2 or 3 lands in column 4.
                    itemDataFour.Add(itemData);
                }
            }

            dicShopItem.Add(1, itemDataOne);
            dicShopItem.Add(2, itemDataTwo);
            dicShopItem.Add(3, itemDataThree);
            dicShopItem.Add(4, itemDataFour);
        }

        public List<ShopItemData> GetTagShopItemList(byte column)
        {
            if(dicShopItem.ContainsKey(column))
            {
                return dicShopItem[column];
            }

            return null;
        }

        // 通过商品ID获取信息
        public ShopItemData GetTarSellItemData(uint goodsID)
        {
            // Searches the columns in dictionary enumeration order and returns the first item with
            // that goods ID, or null.
            foreach(List<ShopItemData> shopItemList in dicShopItem.Values)
            {
                for(int i = 0, max = shopItemList.Count; i < max; i++)
                {
                    if(shopItemList[i].goodsID == goodsID)
                    {
                        return shopItemList[i];
                    }
                }
            }

            return null;
        }

        public ShopItemData GetTarSellItemData(byte curColumn, uint goodsID)
        {
            List<ShopItemData> itemList = GetTagShopItemList(curColumn);
            if(itemList != null)
            {
                for (int i = 0, max = itemList.Count; i < max; i++)
                {
                    if (itemList[i].goodsID == goodsID)
                    {
                        return itemList[i];
                    }
                }
            }
            
            return null;
        }

        // 商店更新数据
        public void UpdateShop(uint goodsID, short limit)
        {
            // Only the first match across all columns is updated. If the goods ID is unknown,
            // nothing changes and no refresh happens.
            ShopItemData itemData = GetTarSellItemData(goodsID);
            if(itemData != null)
            {
                itemData.leftTime = limit;

                GameObject shopPage = CloverUtils.GetUIObjByName("ShopPage");
                if(shopPage)
                {
                    ShopPage sPage = shopPage.GetComponent<ShopPage>();
                    sPage.Refresh();
                }
            }
        }

        // 24h重置
        public void TweentyFourReset()
        {
            // DecodeShopData does not write leftTime; only this reset and UpdateShop do. Here each
            // item's leftTime is restored to its limit.
            foreach (List<ShopItemData> itemList in dicShopItem.Values)
            {
                for (int i = 0, max = itemList.Count; i < max; i++)
                {
                    itemList[i].leftTime = itemList[i].limit;
                }
            }
        }
    }
}
