/*
 * Drives the sweep screen for one dungeon. The player picks how many runs to sweep, bounded by
 * stamina and remaining runs, and sends the sweep request. AppendData is then called once per
 * result to build a reward row, and Update auto-scrolls through the rows once the last one
 * arrives. A cooldown countdown is redrawn every frame from cdTime against server time. The Start,
 * reset and cooldown-erase paths each check remaining runs, stamina, cooldown or the balance of
 * goods 50003 before sending anything. dungeonData must be set before any button or AppendData
 * call.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

namespace CalriVex
{
	/// <summary>
	/// One reward entry for a sweep result row: an amount paired with the goods record whose image
	/// and index fill one item slot.
	/// </summary>
	public class EachGoods
	{
		public int goodsCount;
		public Goods goods;
		public EachGoods(int goodsCount, Goods goods)
		{
			this.goodsCount = goodsCount;
			this.goods = goods;
		}
	}

	public class SDPage : UIPage 
	{
		/// <summary>
		/// Moment the sweep cooldown ends, in server time. A value at or before now means no
		/// cooldown, so the constructor starts it at the current server time.
		/// </summary>
		public DateTime cdTime;
		public GameObject start;
		public UIGrid grid;

		/// <summary>
		/// True while the result list auto-scrolls after every requested result has arrived; Start
		/// is refused while it is set.
		/// </summary>
		private bool startMove;
		/// <summary>
		/// True during one scroll step. stateValue sums the scroll added in that step, and the step
		/// ends once it reaches one row's share, 1/(count-1).
		/// </summary>
		private bool jumpMove;
		private float stateValue;
		/// <summary>
		/// Scroll added each frame during a step; set in AppendData.
		/// </summary>
		private float delta;
		/// <summary>
		/// Seconds since the last check; a new step starts each time it reaches moveDuaration.
		/// </summary>
		private float moveTimer;
		private float moveDuaration = 1f;

		public DungeonData dungeonData;
		public GameObject dungeonPage;
		public List<EachGoods> rewardList;
		/// <summary>
		/// maxTimes caps the selectable runs; times is the count currently chosen with Jia and Jian
		/// and sent on Start.
		/// </summary>
		private ushort maxTimes;
		private ushort times;

		/// <summary>
		/// Number of result rows filled since the last ClearRewardList; it doubles as the 1-based
		/// row index.
		/// </summary>
		private int count = 0;
		/// <summary>
		/// Compared with count in AppendData to detect the last expected result.
		/// </summary>
		private int sentTimes;//发送给后台请求的扫荡数据条数
		public ushort price4EraseCD = 0;

		private UILabel cdTimeLabel;
		private UILabel tiliCostLabel;
		private UILabel timesLabel;
		private UILabel Des;
		private UIScrollBar scrollBar;
		private UISlider tiliSlider;
		private UIDataManager textManager;

		public SDPage()
		{
			rewardList = new List<EachGoods>();
			cdTime = Game.GetInstance().GetServerTime();
			textManager = new UIDataManager();
		}

		public override void InitPage ()
		{
			data.InitDM(gameObject);

			gameObject.transform.localPosition = new Vector3(0,0, -2);
			timesLabel = data.GetUIElem<UILabel>("TimesLabel");
			cdTimeLabel = gameObject.transform.Find("Status/NeedTime").GetComponent<UILabel>();
			tiliCostLabel = data.GetUIElem<UILabel>("CostOfTili");
			tiliSlider = gameObject.transform.Find("Tili").GetComponent<UISlider>();
			grid = data.GetUIElem<UIGrid>("Grid");
			Des = data.GetUIElem<UILabel>("Des");
			scrollBar = gameObject.transform.Find("ScrollBar").GetComponent<UIScrollBar>();

			start = data.GetUIObject("Start");
			Quest();
			UIEventListener.Get(start).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Jia")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Jian")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("ResetCD")).onClick = OnClick;
		}

		public override void DestroyPage ()
		{
			GameObject.Destroy(gameObject);
		}

		//设置可以扫荡的次数
		public void SetSDTimes()
		{
			// Integer division gives how many runs the current stamina pays for. For example,
			// stamina 50, cost 6 and 5 runs left gives min(8, 5) = 5, and the chosen count is
			// reset to that maximum.
			maxTimes = (ushort)Mathf.Min(Game.GetInstance().mainShape.tagPPty.dwStrength / dungeonData.tili, dungeonData.currentTimes);
			times = maxTimes;
			UpdateTiliCostText();
		}

		//设置扫荡CD时间解除所需的钻石数量
		public void UpdateCost4EraseCD(ushort price)
		{
			price4EraseCD = price;
			data.GetUIElem<UILabel>("NeedDiamd").text = CloverUtils.FormatShow(price4EraseCD);
		}

		public void AddToGoodsList(EachGoods goods)
		{
			rewardList.Add(goods);
		}

		private void ClearRewardList()
		{
			// Rows are hidden rather than destroyed so AppendData can reuse them in order. Drag is
			// disabled so the list cannot be dragged while results arrive.
			count = 0;
			for(int i = 0; i < grid.transform.childCount; i++)
			{
				grid.transform.GetChild(i).GetComponent<UIDragScrollView>().enabled = false;
				grid.transform.GetChild(i).gameObject.SetActive(false);
			}
			Invoke("ResetScrollBarValue", 0.04f);
		}

		private void ResetScrollBarValue()
		{
			scrollBar.value = 0;
		}

		/// <summary>
		/// Fills the next row, reusing a hidden row when one exists and loading the RaidsItem
		/// prefab otherwise.
		/// </summary>
		public void AppendData(int dungeonID)
		{
			// A result for another dungeon is only logged; the row is still filled from this
			// page's dungeonData.
			if(dungeonID != this.dungeonData.ID)
				Debug.LogError("艹蛋");
			count++;

			GameObject line = null;
			if(count <= grid.transform.childCount)
			{
				line = grid.transform.GetChild(count - 1).gameObject;
				line.SetActive(true);
			}
			else
			{
				GameObject go = ResourcesManager.GetInstance().Load("UI/Dungeon/RaidsItem") as GameObject;
				textManager.InitText(go);
				line = NGUITools.AddChild(grid.transform.gameObject, go);
			}
			line.name = count.ToString();
			
			UILabel countLabel = line.transform.Find("RaidsTime").GetComponent<UILabel>();
			countLabel.text = count.ToString();
			UILabel moneyLabel = line.transform.Find("Money").GetComponent<UILabel>();
			moneyLabel.text = dungeonData.money.ToString();
			UILabel commanderExp = line.transform.Find("CommaderExp").GetComponent<UILabel>();
			commanderExp.text = dungeonData.commanderExp.ToString();
			UILabel troopExp = line.transform.Find("TroopExp").GetComponent<UILabel>();
			troopExp.text = dungeonData.troopExp.ToString();

			// Each row has six item slots, filled from the first six entries of rewardList, which
			// is the same list for every row. Unused slots get an empty sprite and text, and the
			// goods index is stored as the count label's object name.
			for(int i = 0; i < 6; i++)
			{
				UISprite sprite = line.transform.Find("Items/I" + i).GetComponent<UISprite>();
				UILabel number = sprite.transform.GetChild(0).GetComponent<UILabel>();
				if(i < rewardList.Count)
				{
					sprite.spriteName = rewardList[i].goods.strImage;
					number.text = "x" + rewardList[i].goodsCount.ToString();
					number.gameObject.name = rewardList[i].goods.dwIndex.ToString();
					UIEventListener.Get(sprite.gameObject).onClick = CloverUtils.OnClick4Item;
				}
				else
				{
					sprite.spriteName = "";
					number.text = "";
				}
				line.transform.Find("Items/I" + i).GetComponent<UIDragScrollView>().enabled = false;
			}
			line.GetComponent<UIDragScrollView>().enabled = false;

			// The last expected result starts the auto-scroll. With 5 rows, delta = 1/(4*10) =
			// 0.025, so each step moves the bar 0.25 over 10 frames. Quest then refreshes stamina
			// and asks for the cooldown.
			if(count == sentTimes)
			{
				grid.repositionNow = true;
				startMove = true;
				delta = 1f / ((count - 1) * 10);
				Quest();
			}
		}

		/// <summary>
		/// Ends the auto-scroll: re-enables dragging on every row and item slot and clears the
		/// scroll state. It then recomputes the run limit from current stamina and runs, which also
		/// resets times to the new maximum.
		/// </summary>
		private void SetDragEnable(bool isDrag)
		{
			UnityEngine.Transform item;
			for(int i = 0; i < grid.transform.childCount; i++)
			{
				grid.transform.GetChild(i).GetComponent<UIDragScrollView>().enabled = isDrag;
				item = grid.transform.GetChild(i).Find("Items");
				for(int j = 0, count = item.childCount; j < count; j++)
				{
					item.GetChild(j).GetComponent<UIDragScrollView>().enabled = isDrag;
				}
			}
			startMove = false;
			jumpMove = false;
			stateValue = 0;
			moveTimer = 0;
			maxTimes = (ushort)Mathf.Min((int)Game.GetInstance().mainShape.tagPPty.dwStrength / dungeonData.tili, (int)dungeonData.currentTimes);
			SetSDTimes();
			UpdateTiliSlider();
		}

		public void ResetSdCDTime()
		{
			cdTime = Game.GetInstance().GetServerTime();//先设置为0 是为了让cdTimeLabel显示ox:0x:0x
		}

		/// <summary>
		/// Refreshes the stamina display, then sends the server request for the cooldown time.
		/// </summary>
		private void Quest()
		{
			UpdateTiliSlider();
			NetManager.getInstance().RequestForCDTime();
		}

		private void OnClick(GameObject go)
		{
			// Start checks in this order: no runs left opens the paid reset dialog, a running
			// scroll shows a tip, too little stamina asks to buy stamina, and an active cooldown
			// shows a tip. Only then is the request sent.
			if("Start" == go.name)
			{
				if(0 >= dungeonData.currentTimes)
				{
					// The price is looked up for the next reset, resetedTimes + 1; Jia and Jian
					// open the same dialog.
					ushort price = Singleton<DungeonDataReader>.GetInstance().GetResetCost((ushort)(dungeonData.resetedTimes + 1));
					string text = string.Format(StringUtil.GetInstance().GetString(14, 1100), price);
					CloverUtils.OpenMessageBox(text, BaseDef.MSGBOX_TYPE.NORMAL, IWantResetThisDungeon);
					return;
				}
				if(startMove)
				{
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 94), null, 0, true, 0.8f);
					return;
				}
				if(Game.GetInstance().mainShape.tagPPty.dwStrength < dungeonData.tili)
				{
					NetManager.getInstance().QuestData4BuyStrength();
					return;
				}
				if(cdTime - Game.GetInstance().GetServerTime() > new TimeSpan(0))
				{
					string text = StringUtil.GetInstance().GetString(11, 84);
					Game.GetInstance().ShowTips(text, null, 0, true, 0.8f);
					return;
				}

				// Old rows are hidden before the request so incoming results start at row 1, and
				// sentTimes records how many results to wait for.
				ClearRewardList();
				Des.gameObject.SetActive(false);
				NetManager.getInstance().RollsForBattle(dungeonData.ID, times);
				sentTimes = times;
			}
			else if("Jia" == go.name)
			{
				if(0 >= dungeonData.currentTimes)
				{
					ushort price = Singleton<DungeonDataReader>.GetInstance().GetResetCost((ushort)(dungeonData.resetedTimes + 1));
					string text = string.Format(StringUtil.GetInstance().GetString(14, 1100), price);
					CloverUtils.OpenMessageBox(text, BaseDef.MSGBOX_TYPE.NORMAL, IWantResetThisDungeon);
					return;
				}

				// The increment stops at maxTimes.
				if(times >= maxTimes)
				{
					times = maxTimes;
				}
				else
				{
					times = (ushort)(times + 1);
				}
				UpdateTiliCostText();
			}
			else if("Jian" == go.name)
			{
				if(0 >= dungeonData.currentTimes)
				{
					ushort price = Singleton<DungeonDataReader>.GetInstance().GetResetCost((ushort)(dungeonData.resetedTimes + 1));
					string text = string.Format(StringUtil.GetInstance().GetString(14, 1100), price);
					CloverUtils.OpenMessageBox(text, BaseDef.MSGBOX_TYPE.NORMAL, IWantResetThisDungeon);
					return;
				}

				// The decrement never goes below 1, and a count above maxTimes is pulled back to
				// the maximum.
				if(times <= 1)
				{
					return;
				}
				else if (times > maxTimes)
				{
					times = maxTimes;
				}
				else
				{
					times = (ushort)(times - 1);
				}
				UpdateTiliCostText();
			}
			else if("ResetCD" == go.name)
			{
				// The balance is checked before the cooldown; when it is short, the message box's
				// confirm action leads to the charge page.
				uint total = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
				if(total < price4EraseCD)
				{
					CloverUtils.OpenMessageBox(StringUtil.GetInstance().GetString(11, 7), BaseDef.MSGBOX_TYPE.NORMAL, Sure2EraseCD);
					return;
				}

				// Erasing is refused when no cooldown remains.
				if(cdTime - Game.GetInstance().GetServerTime() <= new TimeSpan(0))
				{
					string text = StringUtil.GetInstance().GetString(11, 93);
					Game.GetInstance().ShowTips(text, null, 0, true, 0.8f);
					return;
				}
				NetManager.getInstance().ApplyForEraseCD();
				CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Dungeon_EraseCD, price4EraseCD, 1, dungeonData.name);
			}
			else if("Back" == go.name)
			{
				// The page destroys itself and returns to the dungeon hall, focused on this
				// dungeon.
				DestroyPage();
				//显示副本大厅
				dungeonPage.SetActive(true);
				dungeonPage.GetComponent<DungeonPage>().Go2TargetDungeon(dungeonData.ID);
			}
		}

		/// <summary>
		/// Confirm action of the reset dialog. It recomputes the next reset price and sends the
		/// player to charge when the balance of goods 50003 is below it. Otherwise it asks the
		/// server to reset the runs and records the purchase.
		/// </summary>
		private void IWantResetThisDungeon()
		{
			ushort price = Singleton<DungeonDataReader>.GetInstance().GetResetCost((ushort)(dungeonData.resetedTimes + 1));
			uint total = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
			if(total < price)
			{
				CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.transform.parent.name, CloverUtils.Go2Charge);
				return;
			}
			NetManager.getInstance().ResetTagDungeonTimes(dungeonData.ID);
			CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Dungeon_Reset, price, 1, dungeonData.name);
		}

		/// <summary>
		/// Confirm action of the short-balance box from ResetCD: opens charge with the parent's
		/// name and hides the dungeon hall.
		/// </summary>
		void Sure2EraseCD()
		{
			CloverUtils.Go2Charge(gameObject.transform.parent.name);
			dungeonPage.SetActive(false);
		}

		private void UpdateTiliCostText()
		{
			timesLabel.text = times.ToString();
			// The total shown is cost per run times chosen runs, e.g. 6 × 5 = 30.
			tiliCostLabel.text = (dungeonData.tili * times).ToString();
		}

		private void UpdateTiliSlider()
		{
			// The float cast avoids integer truncation: 60 of 120 stamina gives 0.5 and the label
			// "60/120". The dungeon hall's stamina is refreshed too when that page is set.
			tiliSlider.value = (float)Game.GetInstance().mainShape.tagPPty.dwStrength / Singleton<GlobalConfig>.GetInstance().maxStrength4Commander;
			string text = Game.GetInstance().mainShape.tagPPty.dwStrength + "/" + Singleton<GlobalConfig>.GetInstance().maxStrength4Commander;
			tiliSlider.transform.Find("Number").GetComponent<UILabel>().text = text;
			if(null != dungeonPage)
				dungeonPage.GetComponent<DungeonPage>().UpdateTili();
		}

		private void ChangeMoveState()
		{
			jumpMove = !jumpMove;
			stateValue = 0;
		}

		/// <summary>
		/// While scrolling, a step starts once every moveDuaration seconds and adds delta per frame
		/// until one row's share is covered. Reaching the end of the bar calls SetDragEnable(true),
		/// which stops the animation. The cooldown label updates every frame either way.
		/// </summary>
		void Update()
		{
			if(startMove)
			{
				if(moveTimer >= moveDuaration)
				{
					if(!jumpMove)
					{
						jumpMove = true;
					}
					moveTimer = 0;
				}
				if(scrollBar.value >= 1)
				{
					SetDragEnable(true);
				}

				if(jumpMove)
				{
					stateValue += delta;
					scrollBar.value += delta;
					if(stateValue >= 1f / (count - 1))
					{
						ChangeMoveState();
					}
				}
				moveTimer += Time.deltaTime;
			}
			UpdateCDTimeLabel();
		}

		private void UpdateCDTimeLabel()
		{
			TimeSpan ts = cdTime - Game.GetInstance().GetServerTime();
			if(ts > new TimeSpan(0))
			{
				// Only hours, minutes and seconds are shown, two digits each: 1 h 5 min 9 s gives
				// 01:05:09.
				cdTimeLabel.text = ts.Hours.ToString("D2") + ":" + ts.Minutes.ToString("D2") + ":" + ts.Seconds.ToString("D2");
			}
			else
			{
				cdTimeLabel.text = "00:00:00";
			}
		}
	}
}
