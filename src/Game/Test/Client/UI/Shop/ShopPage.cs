/*
 * Shows the shop's items one column at a time, with column tabs, the balance of goods 50003 and
 * buy buttons. Tabs are labelled from ShopDataReader.dicClumn, and choosing another tab rebuilds
 * the grid from GetTagShopItemList, reusing rows and destroying surplus ones. Each row is named by
 * its goods ID. OnBuyClick reads that ID back, then opens a quantity box, refuses, sends the
 * player to charge, or buys one. Buy clicks are throttled through canListern.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CalriVex
{
	public class ShopPage : UIPage 
	{
		public GameObject parent;
		/// <summary>
		/// Column currently shown, 1-based to match the Group1 to Group4 tab names.
		/// </summary>
		private byte curColumn = 1;
		private List<ShopItemData> list;
		private UIGrid grid;
		private UILabel curDia;
		private UIScrollBar scroll;
		private GameObject oldGo;
		private UIDataManager textManager;
		private bool listernState;

		public ShopPage()
		{
			textManager = new UIDataManager();
		}

		public override void InitPage ()
		{
			data.InitDM(gameObject);
			// Assigning through the property also schedules it to turn true again after 0.8 s.
			canListern = true;
			data.GetUIElem<UITexture>("Texture_BG").MakeFullScreenPixel(1280);
			grid = data.GetUIElem<UIGrid>("Grid");
			curDia = data.GetUIElem<UILabel>("Diamond");
			scroll = data.GetUIElem<UIScrollBar>("ScrollBar");
			oldGo = data.GetUIObject("Group" + curColumn);

			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Charge")).onClick = OnClick;

			SetColumn();
			RefreshShopList(curColumn);
			RefreshResource();
		}

		public override void DestroyPage ()
		{
			GameObject.Destroy(gameObject);
			if(parent != null)
			{
				parent.SetActive(true);
			}
		}

		private void SetColumn()
		{
			GameObject groupRoot = data.GetUIObject("GroupRoot");
			Dictionary<byte, string> columnDic = Singleton<ShopDataReader>.GetInstance().dicClumn;
			// Tabs are numbered from 1 up to the child count of GroupRoot, and each number must be
			// a key of dicClumn.
			for(byte i = 1, count = (byte)groupRoot.transform.childCount; i <= count; i++)
			{
				groupRoot.transform.Find("Group" + i + "/Sprite").gameObject.SetActive(false);
				groupRoot.transform.Find("Group" + i + "/Label").GetComponent<UILabel>().text = columnDic[i];
				UIEventListener.Get(groupRoot.transform.Find("Group" + i).gameObject).onClick = OnClick;
			}
			groupRoot.transform.Find("Group" + curColumn + "/Sprite").gameObject.SetActive(true);
			groupRoot.transform.Find("Group" + curColumn + "/Sprite").GetComponent<UISprite>().MakePixelPerfect();
		}

		private void RefreshShopList(byte column)
		{
			list = Singleton<ShopDataReader>.GetInstance().GetTagShopItemList(column);
			// An empty or missing column shows a tip and leaves the grid as it was.
			if(list == null || list.Count < 1)
			{
				Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 300), null, 0, true, 0.8f);
				Debug.Log("获取列号为" + column + "的数据失败，检查配置是否有此列数据配置！");
				return;
			}

			for(int i = 0, count = list.Count; i < count; i++)
			{
				GameObject go = null;
				if(i < grid.transform.childCount)
				{
					go = grid.transform.GetChild(i).gameObject;
				}
				else
				{
					GameObject line = ResourcesManager.GetInstance().Load("UI/Shop/ShopItem") as GameObject;
					textManager.InitText(line);
					go = NGUITools.AddChild(grid.gameObject, line);
				}
				// The row is named by goods ID so OnBuyClick can read it from the Buy button's
				// parent.
				go.name = list[i].goodsID.ToString();
				FillSingleItem(go, list[i]);
			}

			// Rows past the item count are destroyed, then the grid is repositioned and the scroll
			// bar is reset after 0.2 s.
			for(int i = list.Count, count = grid.transform.childCount; i < count; i++)
			{
				GameObject.Destroy(grid.transform.GetChild(i).gameObject);
			}
			grid.repositionNow = true;
			Invoke("SetScrollValue0", 0.2f);
		}

		private void SetScrollValue0()
		{
			scroll.value = 0;
		}

		private void FillSingleItem(GameObject line, ShopItemData data)
		{
			Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(data.goodsID);
			// An unknown goods ID returns early, so the row keeps its earlier contents.
			if(goods == null)
			{
				Debug.Log("没有找到物品ID为" + data.goodsID + "的物品！");
				return;
			}
			line.transform.Find("Icon").GetComponent<UISprite>().spriteName = goods.strImage;
			line.transform.Find("Name").GetComponent<UILabel>().text = goods.strName;
			line.transform.Find("Limit").GetComponent<UILabel>().text = data.leftTime.ToString();
			line.transform.Find("Icon").GetChild(0).GetComponent<UILabel>().text = data.price.ToString();
			line.transform.Find("Icon").GetChild(0).gameObject.name = data.goodsID.ToString();
			UIEventListener.Get(line.transform.Find("Icon").gameObject).onClick = CloverUtils.OnClick4Item;
			UIEventListener.Get(line.transform.Find("Buy").gameObject).onClick = OnBuyClick;
			// Sprite "1" is the default; it becomes "2" only for limited items with no purchases
			// left.
			line.transform.Find("Buy/Background").GetComponent<UISprite>().spriteName = "1";
			
			if(data.limit < 0)
			{
				//不限量
				line.transform.Find("Limit").gameObject.SetActive(false);
			}
			else
			{
				//在限制范围内
				line.transform.Find("Limit").gameObject.SetActive(true);
				if(data.leftTime <= 0)
				{
					line.transform.Find("Buy/Background").GetComponent<UISprite>().spriteName = "2";
				}
			}

			if(data.state <= 0)
			{
				line.transform.Find("State").gameObject.SetActive(false);
			}
			else
			{
				line.transform.Find("State").gameObject.SetActive(true);
				// State sprites are named state + 13, so state 1 uses sprite "14"; a state of 0 or
				// below hides the badge.
				line.transform.Find("State").GetComponent<UISprite>().spriteName = (data.state + 13).ToString();
			}
		}

		public void Refresh()
		{
			RefreshShopList(curColumn);
			RefreshResource();
		}

		private void RefreshResource()
		{
			uint res = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
			curDia.text = CloverUtils.FormatShow(res);
		}

		private void OnBuyClick(GameObject go)
		{
			if (!canListern)
				return;
			// Setting false here and letting the property's timer restore it ignores further buy
			// clicks for 0.8 s.
			canListern = false;
			// The Buy button's parent is the row named by goods ID in RefreshShopList.
			uint goodsID = uint.Parse(go.transform.parent.name);
			ShopItemData data = Singleton<ShopDataReader>.GetInstance().GetTarSellItemData(curColumn, goodsID);
			if(data == null)
			{
				Debug.Log("从字典中获取物品ID为" + goodsID + "的物品获取失败！");
				return;
			}

			//是否在限量范围
			if(data.leftTime > 1 || data.limit < 0)
			{
				bool isMoreThanOne = false;
				if(data.limit < 0)
					isMoreThanOne = true;
				BoxMessagePage boxPage = UIFactory.Creator<BoxMessagePage>("UI/", "BoxMessagePage", true, true);
				boxPage.parent = gameObject;
				boxPage.SetBuyGoods(goodsID, data.price, data.leftTime, isMoreThanOne);
				boxPage.SetInfoText(StringUtil.GetInstance().GetString(14, 722));
				return;
			}

			//在限购范围内，但是到达限购次数
			if(data.leftTime == 0)
			{
				Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 18), null, 0, true, 0.8f);
				return;
			}
			//珍珠不足
			if(Game.GetInstance().mainShape.FindGoodsINResPkg(50003) < data.price)
			{
				string text = StringUtil.GetInstance().GetString(11, 7);
				CloverUtils.OpenMsgBox(text, gameObject.name, CloverUtils.Go2Charge);
				return;
			}
			NetManager.getInstance().SendBuyGoods(goodsID, 1, (int)data.price);
		}

		private void OnClick(GameObject go)
		{
			if("Back" == go.name)
			{
				DestroyPage();
			}
			else if("Charge" == go.name)
			{
				VIPPage vipPage = UIFactory.Creator<VIPPage>("UI/Vip/", "VipPage", true, true);
				vipPage.parent = gameObject;
				gameObject.SetActive(false);
			}
			else if("Group1" == go.name)
			{
				// The grid is rebuilt only when switching columns, but the tab highlight moves
				// either way, and curColumn is updated after the rebuild.
				if(curColumn != 1)
				{
					RefreshShopList(1);
				}
				ShowColumnSelect(go);
				curColumn = 1;
			}
			else if("Group2" == go.name)
			{
				if(curColumn != 2)
				{
					RefreshShopList(2);
				}
				ShowColumnSelect(go);
				curColumn = 2;
			}
			else if("Group3" == go.name)
			{
				if(curColumn != 3)
				{
					RefreshShopList(3);
				}
				ShowColumnSelect(go);
				curColumn = 3;
			}
			else if("Group4" == go.name)
			{
				if(curColumn != 4)
				{
					RefreshShopList(4);
				}
				ShowColumnSelect(go);
				curColumn = 4;
			}
		}

		private void ShowColumnSelect(GameObject go)
		{
			// The previous tab loses its highlight sprite before the clicked one gains it.
			if(oldGo != null)
			{
				oldGo.transform.Find("Sprite").gameObject.SetActive(false);
			}
			go.transform.Find("Sprite").gameObject.SetActive(true);
			go.transform.Find("Sprite").GetComponent<UISprite>().MakePixelPerfect();
			oldGo = go;
		}

		void  ResetCanListern()
		{
			canListern = true;
		}

		/// <summary>
		/// Every assignment schedules ResetCanListern 0.8 s later, which assigns true again.
		/// </summary>
		private bool canListern
		{
			set
			{
				listernState = value;
				Invoke("ResetCanListern", 0.8f);
			}
			get
			{
				return listernState;
			}
		}
	}
}
