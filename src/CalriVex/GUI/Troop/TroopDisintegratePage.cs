/*
 * Shows what a troop yields when broken down in one of two modes (disType 1 or 2) and sends the
 * decompose request. When a mode is chosen and its yield list is empty, the list is requested with
 * QuestTroopDecompose. DecodeGoodsData caches each reply in that mode's list and UpdateView draws
 * it into four fixed item slots. The toggle handlers switch disType and redraw from a cached list
 * when one exists. The Disintegrate button checks the current troop, sends SendTroopDecomposeMsg,
 * clears both caches and returns to the troop package view. InitPage must run first, because it
 * binds the labels, toggles and click handlers that the other methods use.
 */
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;

namespace CalriVex
{
    public class TroopDisintegratePage : UIPage
    {

        /// <summary>
        /// One yield entry read from a server reply: a goods id and the quantity it gives.
        /// </summary>
        private class DecomposeData
        {
            public uint id;
            public ushort num;
        }

        public GameObject troopIcon;
        public GameObject items;
        public GameObject disintegrate;
        public TroopShowPage troopShowPage;

        /// <summary>
        /// Yield caches, one per mode. They are filled by DecodeGoodsData and emptied when a
        /// decompose is sent or Back is clicked, so the next toggle asks the server again.
        /// </summary>
        List<DecomposeData> normalDecList = new List<DecomposeData>();
        List<DecomposeData> expertDecList = new List<DecomposeData>();

        UIToggle normalDis;
        UIToggle expertDecom;
        /// <summary>
        /// Selected mode: 1 for normal, 2 for the mode whose cost is shown in disCost. It is 0
        /// until InitExpertDecom or a toggle sets it.
        /// </summary>
        private byte disType;
        UILabel disCost;

        public override void InitPage()
        {
            data.InitDM(gameObject);
            this.troopIcon = data.GetUIObject("TroopIcon");
            this.items = data.GetUIObject("Items");
            this.disintegrate = data.GetUIObject("Disintegrate");
            this.disCost = data.GetUIElem<UILabel>("DisCost");
            this.expertDecom = data.GetUIElem<UIToggle>("Boli");
            this.normalDis = data.GetUIElem<UIToggle>("NormalDis");
            
            UIEventListener.Get(data.GetUIObject("Boli")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("NormalDis")).onClick = OnClick;
            UIEventListener.Get(this.disintegrate).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Back")).onClick   = OnClick;
        }

        /// <summary>
        /// 销毁控件
        /// </summary>
        public override void DestroyPage()
        {
            GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// Resets the toggles to the normal mode and sets disType to 1; it neither requests nor
        /// draws yields.
        /// </summary>
        public void InitExpertDecom()
        {
            normalDis.value = true;
            expertDecom.value = false;
            disType = 1;
        }

        /// <summary>
        /// 更新部队信息
        /// </summary>
        /// <param name="troop"></param>
        public void UpdateTroopInfo(TroopSelf troop)
        {
            CloverUtils.FillTroopUIData(troopIcon.transform, troop);
        }

        /// <summary>
        /// Reads one reply: a type byte, then a ushort count, then count pairs of uint id and
        /// ushort num. Type 1 fills the normal cache and type 2 the other; any other type is only
        /// logged and the rest of the message is left unread. For example, the reply 2, 3, then
        /// three (id, num) pairs replaces expertDecList with three entries and redraws.
        /// </summary>
        public void DecodeGoodsData(UMessage msg)
        {
            byte type = msg.ReadByte();
            List<DecomposeData> listTem = null;
            if(1 == type)
            {
                listTem = normalDecList;
            }else if(2 == type){
                listTem = expertDecList;
            }else{
                Debug.LogError("收到一个不想要的部队分解结果类型？type = " + type);
            }
            
            if(null != listTem)
            {
                // Clearing first makes each reply replace the cache instead of appending to it.
                listTem.Clear();
                ushort count = msg.ReaduShort();
                for (int i = 0;i < count;i++)
                {
                    DecomposeData tem = new DecomposeData();
                    tem.id = msg.ReadUInt();
                    tem.num = msg.ReaduShort();
                    listTem.Add(tem);
                }
                UpdateView(listTem);
            }			
		}
		
        /// <summary>
        /// Draws up to four yields into the item children I0..I3. All four slots are hidden and
        /// their click handlers cleared first, so a shorter list leaves the remaining slots empty.
        /// An entry whose id has no Goods record leaves its slot hidden.
        /// </summary>
        private void UpdateView(List<DecomposeData> list)	
		{
			for (int j = 0; j < 4; j++)
            {
                items.transform.GetChild(j).Find("Icon").gameObject.SetActive(false);
                items.transform.GetChild(j).GetChild(0).gameObject.SetActive(false);
                UIEventListener.Get(items.transform.Find("I" +j).gameObject).onClick = null;
            }
            ushort cost = 0;
            // Only mode 2 has a cost; mode 1 shows 0.
            if(disType == 2)
            {
                cost = Singleton<TroopDataReader>.GetInstance().GetTagTroopDecomCost(troopShowPage.currentTroop);
            }
            disCost.text = CloverUtils.FormatShow(cost);
			int count = list.Count;
			for (int i = 0; i < count; i++)
            {
                // With five entries, i = 4 returns here, so only I0..I3 are filled and later
                // entries are dropped.
                if (i >= 4)
                    return;
                uint id = list[i].id;
                ushort Count = list[i].num;                
                Goods goodsData = Singleton<GoodsReader>.GetInstance().FindGoods(id);         
                if (goodsData != null)
                {
                    GameObject itemObj = items.transform.Find("I" +i).gameObject;
                    itemObj.transform.Find("Icon").gameObject.SetActive(true);
                    itemObj.transform.Find("Icon").GetComponent<UISprite>().spriteName = goodsData.strImage;
                    itemObj.transform.GetChild(0).gameObject.SetActive(true);
                    itemObj.transform.GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(Count);
                    // The count label is renamed to the goods id, so the slot carries the id for
                    // the click handler assigned next.
                    itemObj.transform.GetChild(0).gameObject.name = id.ToString();
                    UIEventListener.Get(itemObj).onClick = CloverUtils.OnClick4Item;
                }
            }
        }

		#region 监听控件
		/// <summary>
		/// Dispatches on the clicked object's name: Disintegrate, NormalDis, Boli or Back.
		/// </summary>
		private void OnClick(GameObject go)
        {
            if ("Disintegrate" == go.name)//分解点击
			{
                // In normal mode a troop for which IsFight is true is refused with a tip, and
                // nothing is sent.
                if(troopShowPage.currentTroop.IsFight() && 1 == disType)
                {
                    string s = StringUtil.GetInstance().GetString(11, 64);
                    Game.GetInstance().ShowTips(s);
                    return;
                }

                // In normal mode a troop above level 1 is also refused, through a message box
                // instead of a tip.
                if(troopShowPage.currentTroop.tagTPty.wLevel > 1 && 1 == disType)
                {
                    string text = StringUtil.GetInstance().GetString(14, 201);
                    CloverUtils.OpenMessageBox(text, BaseDef.MSGBOX_TYPE.MSG_OK, null, null);
                    return;
                }

				// After sending, both caches are cleared, and this page and the troop show page
				// are hidden so the package list shows again.
				NetManager.getInstance().SendTroopDecomposeMsg(troopShowPage.currentTroop.guid, this.disType);
                this.normalDecList.Clear();
                this.expertDecList.Clear();
                gameObject.SetActive(false);
                troopShowPage.gameObject.SetActive(false);
                troopShowPage.troopPackage.SetActive(true);
				// Only on the PT_RK platform: mode 2 passes its cost and a tag (troop name plus
				// PJ) to PurchasDiamond, and mode 1 reports one use of the troop name through
				// TDGAItem.OnUse.
				if(PlatformType.PT_RK == Platform.GetInstance().pType)
				{
					if(2 == disType)
					{
						int price = Singleton<TroopDataReader>.GetInstance().GetTagTroopDecomCost(troopShowPage.currentTroop);
						string tag = troopShowPage.currentTroop.armyData.strName + troopShowPage.currentTroop.armyData.PJ;
						CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Expert_TroopDis, price, 1, tag);
					}
					else if(1 == disType)
					{
						TDGAItem.OnUse(troopShowPage.currentTroop.armyData.strName, 1);
					}
				}
            }
            else if ("NormalDis" == go.name)
            {
                // Clicking the toggle that is already active forces it back on and returns, so the
                // click cannot leave it off.
                if(disType == 1)
                {
                    normalDis.value = true;
                    return;
                }
                disType = 1;
                expertDecom.value = false;
                // With an empty cache only a request is sent; the view is redrawn when the reply
                // reaches DecodeGoodsData.
                if(this.normalDecList.Count <= 0)
                {
                    NetManager.getInstance().QuestTroopDecompose(troopShowPage.currentTroop.guid, 1);
                    return;
                }
                UpdateView(normalDecList);
                
            }
			else if ("Boli" == go.name)
            {
                if(disType == 2)
                {
                    expertDecom.value = true;
                    return;
                }
                // Mode 2 is refused for a troop with PJ below 1: the toggle is turned back off and
                // disType keeps its old value.
                if(troopShowPage.currentTroop.armyData.PJ < 1)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 72));
                    expertDecom.value = false;
                    return;
                }
                disType = 2;
                normalDis.value = false;
                if(this.expertDecList.Count <= 0)
                {
                    NetManager.getInstance().QuestTroopDecompose(troopShowPage.currentTroop.guid, 2);
                    return;
                }
                UpdateView(expertDecList);
			}
			else if ("Back" == go.name)
			{
				// Back drops both caches, so reopening the page for another troop fetches fresh
				// yields.
				this.normalDecList.Clear();
                this.expertDecList.Clear();
				gameObject.SetActive(false);
			}
        }


        /// <summary>
        /// Repeats the send, page switching and platform reporting of the Disintegrate branch, but
        /// without its troop checks or cache clearing.
        /// </summary>
        private void ConfirmClicked()
		{
				NetManager.getInstance().SendTroopDecomposeMsg(troopShowPage.currentTroop.guid, this.disType);
               
				gameObject.SetActive(false);
                troopShowPage.gameObject.SetActive(false);
                troopShowPage.troopPackage.SetActive(true);
				
				if(PlatformType.PT_RK == Platform.GetInstance().pType)
				{
					if(2 == disType)
					{
						int price = Singleton<TroopDataReader>.GetInstance().GetTagTroopDecomCost(troopShowPage.currentTroop);
						string tag = troopShowPage.currentTroop.armyData.strName + troopShowPage.currentTroop.armyData.PJ;
						CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Expert_TroopDis, price, 1, tag);
					}
					else if(1 == disType)
					{
						TDGAItem.OnUse(troopShowPage.currentTroop.armyData.strName, 1);
					}
				}
				
		}
		#endregion
    }    
}
