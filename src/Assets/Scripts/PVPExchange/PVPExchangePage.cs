/*
 * Shows a grid of exchangeable goods priced in points held in the player's resource package, and
 * sends exchange and shop-refresh requests through NetManager. InitPage registers the page on the
 * PVPExchangeDataReader singleton, and DestroyPage clears that reference. UpdateItemInfo rebuilds
 * every row from the reader's dictionary. UpdateExchangeItem updates the single row found by
 * listID. Each row is named after its dictionary key, which is how OnExchangeClick and
 * UpdateExchangeItem reach the matching data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CalriVex
{
	public class PVPExchangePage : UIPage
	{
		public GameObject parent = null;
		public ushort targetGoodsID;
		
		private GameObject oldGo = null;
		private UILabel myPoint;
		private UIGrid grid;
		
		private AudioClip lingqu;
		private AudioClip cuowuTS;
		private UIDataManager textManager;

		public PVPExchangePage()
		{
			textManager = new UIDataManager();
		}
		
		public override void InitPage()
		{
			this.data.InitDM(this.gameObject);
			// The reader holds this page only while it exists, since DestroyPage nulls the
			// reference before destroying the object.
			Singleton<PVPExchangeDataReader>.GetInstance().page = this;
			LoadAudioClip();
			myPoint = data.GetUIElem<UILabel>("Number");
			grid = data.GetUIObject("ExchangeListView/Grid").GetComponent<UIGrid>();
			
			UIEventListener.Get(data.GetUIObject("Refresh")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
			UpdateItemInfo();
		}
		
		public override void DestroyPage()
		{
			Singleton<PVPExchangeDataReader>.GetInstance().page = null;
			GameObject.Destroy(this.gameObject);
		}
		
		private void RefreshRes()
		{
			// Goods 50005 is the same balance compared against pointCost in every row check below.
			myPoint.text = Game.GetInstance().mainShape.FindGoodsINResPkg(50005).ToString();
			
			// The parent's resource display is refreshed too, but only when the page was opened
			// from an object named PVPPage.
			if(parent != null && parent.name == "PVPPage")
			{
				parent.GetComponent<PVPPage>().RefreshRes();
			}
		}
		
		private void LoadAudioClip()
		{
			lingqu = ResourcesManager.GetInstance().Load("Audio/lingqu") as AudioClip;
			cuowuTS= ResourcesManager.GetInstance().Load("Audio/cuowuTS") as AudioClip;
		}
		
		private void ClearGrid()
		{
			for(int i=0,count=grid.transform.childCount;i<count;i++)
			{
				grid.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
		
		public void UpdateItemInfo()
		{
			RefreshRes();
			this.gameObject.transform.Find("RefreshCost").GetComponent<UILabel>().text = CloverUtils.FormatShow(Singleton<PVPExchangeDataReader>.GetInstance().refreshPrice);
			Dictionary<ushort,PVPExchangeData> infos = Singleton<PVPExchangeDataReader>.GetInstance().GetPVPExchangeData();
			if(infos.Count <= 0)
			{
				ClearGrid();
				return;
			}
			GameObject line = null;
			foreach(var info in infos)
			{
				line = null;
				// Keys act as 1-based row positions, so key k reuses child k−1. With 3 rows and
				// keys 1 to 5 in order, keys 1–3 reuse rows and keys 4 and 5 create new ones.
				if(info.Key <= grid.transform.childCount)
				{
					line = grid.transform.GetChild(info.Key-1).gameObject;
					line.SetActive(true);	
				}
				else
				{
					line = ResourcesManager.GetInstance().Load("UI/PVP/ExchangeItem") as GameObject;
					line = NGUITools.AddChild(grid.transform.gameObject,line);
					// Only freshly created rows go through textManager; reused rows were
					// initialized when created.
					textManager.InitText(line);
				}
				// The key becomes the row name, which OnExchangeClick reads from the button's
				// parent and UpdateExchangeItem looks up with Find.
				line.name = info.Key.ToString();
				FillSingleItem(info.Value,line);
				// Assigning onClick replaces any earlier handler, so repeated rebuilds do not
				// stack duplicate callbacks.
				UIEventListener.Get(line.transform.Find("Exchange").gameObject).onClick = OnExchangeClick;
				UIEventListener.Get(line).onClick = OnSelected;
			}
			// Rows are hidden by index past the entry count, which assumes the keys filled
			// positions 1 to Count.
			for(int j=infos.Count,count=grid.transform.childCount;j<count;j++)
			{
				grid.transform.GetChild(j).gameObject.SetActive(false);
			}
			grid.repositionNow = true;
		}
		
		private void FillSingleItem(PVPExchangeData data,GameObject line)
		{
			// The sprite and sound are reset to the enabled state first, because reused rows may
			// carry the disabled look from a previous fill.
			line.transform.Find("Exchange/Background").GetComponent<UISprite>().spriteName= "47";
			line.transform.Find("Exchange").GetComponent<UIPlaySound>().audioClip = lingqu;
			UISprite  icon = line.transform.Find("Icon").GetComponent<UISprite>();
			UILabel cornerMark = line.transform.Find("Icon").GetChild(0).GetComponent<UILabel>();
			UILabel timeDec = line.transform.Find("TimeDec").GetComponent<UILabel>();
			UILabel name = line.transform.Find("Name").GetComponent<UILabel>();
			UILabel point= line.transform.Find("Point").GetComponent<UILabel>();
			UILabel times= line.transform.Find("Times").GetComponent<UILabel>();
			Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(data.targetID);
			int quality = (int)goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
			string tempName = Singleton<GoodsReader>.GetInstance().GetGoodsNameColor(quality);
			icon.spriteName = goods.strImage;
			string tempStr = StringUtil.GetInstance().GetString(14,502);
			uint myPoint1 = Game.GetInstance().mainShape.FindGoodsINResPkg(50005);
			int times1 = data.excAbleTime - data.usedTime;
			line.transform.Find("Exchange").GetComponent<UIPlaySound>().audioClip = lingqu;
			// The disabled look and error sound apply when the limit is used up or points fall
			// short. The button still receives clicks, and OnExchangeClick re-checks the
			// conditions.
			if(data.excAbleTime <= data.usedTime || myPoint1 < data.pointCost)
			{
				line.transform.Find("Exchange").GetComponent<UIPlaySound>().audioClip = cuowuTS;
				line.transform.Find("Exchange/Background").GetComponent<UISprite>().spriteName= "23";
			}
			timeDec.text = tempStr;
			cornerMark.gameObject.name = goods.dwIndex.ToString();
			// The remaining count is clamped for display. With excAbleTime 3 and usedTime 5, the
			// difference −2 shows as "0".
			times.text = times1 > 0? times1.ToString():"0";
			cornerMark.text = CloverUtils.FormatShow(data.goodsCount);
			name.text = tempName + goods.strName;
			point.text = data.pointCost.ToString();	
			UIEventListener.Get(icon.gameObject).onClick = CloverUtils.OnClick4Item;
		}
		
		/// <summary>
		/// The shown remaining count comes from the reader's stored usedTime. The disable test
		/// compares excAbleTime against the usedTimes argument, the point balance and the military
		/// rank. This method only ever switches a row to the disabled sprite.
		/// </summary>
		public void UpdateExchangeItem(ushort listID,ushort usedTimes)
		{
			RefreshRes();
			GameObject line = grid.transform.Find(listID.ToString()).gameObject;
			PVPExchangeData info1 = Singleton<PVPExchangeDataReader>.GetInstance().GetPVPExchangeData()[UInt16.Parse(line.name)];
			UILabel times= line.transform.Find("Times").GetComponent<UILabel>();
			uint myPoint1 = Game.GetInstance().mainShape.FindGoodsINResPkg(50005);
			ushort myMiliRank1 = Game.GetInstance().mainShape.tagPPty.wMilitaryRank;
			times.text = (info1.excAbleTime - info1.usedTime).ToString();
			if(info1.excAbleTime == usedTimes  || myPoint1 < info1.pointCost 
			   || myMiliRank1 < info1.expectedMili)
			{
				line.transform.Find("Exchange/Background").GetComponent<UISprite>().spriteName= "23";
			}
		}
		
		private void OnExchangeClick(GameObject go)
		{
			// The Exchange button is a direct child of its row, so the parent's name is the
			// dictionary key.
			targetGoodsID = UInt16.Parse(go.transform.parent.name);
			PVPExchangeData info = Singleton<PVPExchangeDataReader>.GetInstance().GetPVPExchangeData()[targetGoodsID];
			uint myPoint1 = Game.GetInstance().mainShape.FindGoodsINResPkg(50005);
			ushort myMiliRank1 = Game.GetInstance().mainShape.tagPPty.wMilitaryRank;
			// The checks run in order: limit reached, where the tip depends on isRefresh being 1,
			// then points short, then rank short. The first failure shows one tip and returns, and
			// the request is sent only if all three pass.
			if(info.usedTime == info.excAbleTime)
			{
				string tips;
				if(1 == info.isRefresh)
					tips = StringUtil.GetInstance().GetString(11,122);
				else
					tips = StringUtil.GetInstance().GetString(11,123);
				Game.GetInstance().ShowTips(tips,null,0,true,0.8f);
				return ;
			}
			
			if( myPoint1 < info.pointCost )
			{
				Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,121),null,0,true,0.8f);
				return ;
			}
			
			if( myMiliRank1 < info.expectedMili )
			{
				Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,124),null,0,true,0.8f);
				return ;
			}
			
			NetManager.getInstance().ExchangeServerRandomGoods(targetGoodsID);
			
		}
		
		/// <summary>
		/// Single selection: the previously chosen row is kept in oldGo, and its marker is hidden
		/// before the new one is shown.
		/// </summary>
		private void OnSelected(GameObject go)
		{
			if(oldGo != null)
			{
				oldGo.transform.Find("Selected").gameObject.SetActive(false);
			}
			go.transform.Find("Selected").gameObject.SetActive(true);
			go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
			oldGo = go;
		}
		
		private void OnClick(GameObject go)
		{
            if ("Back" == go.name)
            {
                DestroyPage();
            }
            else if ("Refresh" == go.name)
            {
                // A refresh is paid in goods 50003, unlike exchanges, which use 50005. A short
                // balance opens a message box offering Go2Charge instead of refreshing.
                uint sum = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
                if (sum < Singleton<PVPExchangeDataReader>.GetInstance().refreshPrice)
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), "PVPPage", CloverUtils.Go2Charge, null);
                    return;
                }
                NetManager.getInstance().RefreshAsynShop();
                // The purchase is recorded only for a positive price, and only after the refresh
                // request has been sent.
                if (Singleton<PVPExchangeDataReader>.GetInstance().refreshPrice > 0)
                {
                    CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.AsynBuyTime, Singleton<PVPExchangeDataReader>.GetInstance().refreshPrice, 1, "");
                }
            }
		}
	}
}
