/*
 * Runs the borderlands screen. InitPage asks the server for border, revenge and shop data, binds
 * button handlers to named UI objects, then fills the friend wish list, the training slots, the
 * potion table and the drop result panel, and creates the rob and shop sub-pages. Shared state
 * lives mostly in the BorderlandsReader and HRobDataReader singletons: this page reads them and
 * rebuilds labels and sprites. Server replies arrive through the public Update* methods, which
 * read a UMessage in a fixed field order. Most buttons go to OnClick, which switches on the
 * GameObject name, and Update ticks the countdowns every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
	/// <summary>
	/// Derives from UIPage and uses the base member data for UI lookups. Every GetUIObject and
	/// GetUIElem call below comes after data.InitDM in InitPage.
	/// </summary>
	public class BorderlandsPage : UIPage
	{
	
		/// <summary>
		/// Set to false each time a sub-page (info, training, shop, rob or hworker) is opened.
		/// Nothing in this class sets it back to true.
		/// </summary>
		public bool isClick = true;
		private UIGrid grid0;
		private UIGrid grid1;
		/// <summary>
		/// Filled once in InitPage from mainShape.mapFriend and sorted by cWishState. A row's
		/// position in this list is also its GameObject name, which the Give handler parses to find
		/// the friend.
		/// </summary>
		private	List<tagFriend> friendList;
		private GameObject friendListObj;
		private	GameObject potionChoose;
		/// <summary>
		/// The potion button that currently shows its Selected child, or null. Confirm and Cancel
		/// reset it to null.
		/// </summary>
		private GameObject oldPotion;
		/// <summary>
		/// The three slot buttons Troop0..Troop2. The index is the training position minus one, so
		/// position 1 maps to index 0.
		/// </summary>
		private GameObject[] troops;
		private GameObject fx001;
		private UILabel  rewardTime;
		private UILabel  time0;
		private UILabel  time1;
		private UILabel  add;
		private UISprite getBG;
		/// <summary>
		/// Background sprites of the territory markers, captured in UpdateState. Index i is the
		/// i-th border entry in dictionary iteration order.
		/// </summary>
		private UISprite[] stateSprite;
		private UILabel  rNum;
		private GameObject des;
		private GameObject result;
		private Transform dropItems;
		//存放数据文本的资源管理对象
		private UIDataManager textManager;
		/// <summary>
		/// Red dot on the RobRev button. RefreshMark shows it only while wRobTimes is above zero.
		/// </summary>
		private Transform notice4Rob;
		
		//训练位置
		private byte cTrainingPos = 0;
		//药水ID
		private byte curSelectPotionID = 0;

		//地盘消息子界面
		private BorderInfoPage infoPage;
		//训练点兵子界面
		private BorderTroopSelectPage troopPage;
		//训练时间显示子界面
		public BorderTrainingPage trainingPage;
		//掠夺子界面
		private BorderRobPage robPage;
		//商店
		public BorderShopPage shopPage;
		//抢夺壮丁
		private HWorkerPage hworkerPage;

		/// <summary>
		/// Allocates only the containers. Every UI reference stays null until InitPage runs.
		/// </summary>
		public BorderlandsPage()
		{
			this.textManager = new UIDataManager();
			this.friendList = new List<tagFriend>();
			this.oldPotion = null;
			// Three entries, matching training positions 1..3 used by UpdateTrainingTroop, OnClick
			// and Update.
			this.troops = new GameObject[3];
			this.stateSprite = new UISprite[5];
		}
		
		/// <summary>
		/// The order of calls matters. InitDM must precede all lookups. UpdateFriendState needs
		/// grid1 and time1, UpdateTrainingTroop needs troops filled, UpdateRes needs rNum, and
		/// InitPotionTable needs potionChoose.
		/// </summary>
		public override void InitPage()
		{
			GameObject   houche = GameObject.Find("Scene04/AM/huoche");
			houche.animation.Play();
			// Set true here and cleared only in the Close branch of OnClick.
			NetManager.getInstance().isBattleReadyPage = true;
			//请求边疆数据
			NetManager.getInstance().QuestBorderData();
			// Skips the revenge request when bRevangeSend is already true.
			if(Singleton<BorderlandsReader>.GetInstance().bRevangeSend == false)
			{
				//请求复仇数据
				NetManager.getInstance().QuestBorderRevengeData();
			}
			Singleton<BorderlandsReader>.GetInstance().UpdateBorderState();
			GameObject house = GameObject.Find("Scene04/house");
			// Must run before any of the element lookups that follow.
			this.data.InitDM(this.gameObject);
			
			this.grid0 = this.data.GetUIElem<UIGrid>("Grid0");
			this.grid1 = this.data.GetUIElem<UIGrid>("Grid1");
			this.friendListObj = this.data.GetUIObject("FriendList");
			this.potionChoose = this.data.GetUIObject("PotionChoose");
			this.rewardTime = this.data.GetUIElem<UILabel>("RewardTime");
			// Cleared so no stale text shows before the first Update tick overwrites it.
			this.rewardTime.text = "";
			this.time0 = this.data.GetUIElem<UILabel>("Time0");
			this.time1 = this.data.GetUIElem<UILabel>("Time1");
			this.add = this.data.GetUIElem<UILabel>("Add");
			this.notice4Rob = this.gameObject.transform.Find("BottomAnchor/RobRev/Notice");
			
			//显示好友列表
			Dictionary<string , tagFriend> allFriend = Game.GetInstance().mainShape.mapFriend;
			// Copied into a list because a dictionary cannot be sorted or indexed by row.
			foreach(KeyValuePair<string, tagFriend> tem in allFriend)
			{
				this.friendList.Add(tem.Value);
			}
			//初始化
			this.UpdateFriendState();
			
			// All of these go to OnClick, which compares go.name against fixed strings. Renaming
			// any of these objects silently disables its button.
			UIEventListener.Get(this.data.GetUIObject("Close")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
			UIEventListener.Get(this.data.GetUIObject("ShowFriend")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
			UIEventListener.Get(this.data.GetUIObject("Back")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
			UIEventListener.Get(this.data.GetUIObject("BorderShop")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
			UIEventListener.Get(this.data.GetUIObject("RobRev")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
			UIEventListener.Get(this.data.GetUIObject("Kuli")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
			// Each slot is stored so UpdateTrainingTroop and Update can reach its Head, Condition
			// and Time children later.
			GameObject temp = this.data.GetUIObject("Troop0");
			troops[0] = temp;
			UIEventListener.Get(temp).onClick = new UIEventListener.VoidDelegate(this.OnClick);
			temp = this.data.GetUIObject("Troop1");
			troops[1] = temp;
			UIEventListener.Get(temp).onClick = new UIEventListener.VoidDelegate(this.OnClick);
			temp = this.data.GetUIObject("Troop2");
			troops[2] = temp;
			UIEventListener.Get(temp).onClick = new UIEventListener.VoidDelegate(this.OnClick);
			GameObject get = this.data.GetUIObject("Get");
			UIEventListener.Get(get).onClick = new UIEventListener.VoidDelegate(this.OnClick);
			//加速
			UIEventListener.Get(this.data.GetUIObject("SpeedUp")).onClick = new UIEventListener.VoidDelegate(this.OnClick4PotionChoose);
			//取消
			UIEventListener.Get(this.data.GetUIObject("Cancel")).onClick = new UIEventListener.VoidDelegate(this.OnClick4PotionChoose);
			//确认
			UIEventListener.Get(this.data.GetUIObject("Confirm")).onClick = new UIEventListener.VoidDelegate(this.OnClick4PotionChoose);
			//药水选择事件
			for(int i = 0; i < 3; ++i)
			{
				// Only the first three children of Potions are wired. OnChoose4Potion parses each
				// child's name with Byte.Parse, so these names must be numbers from 0 to 255.
				UIEventListener.Get(this.data.GetUIObject("Potions").transform.GetChild(i).gameObject).onClick = new UIEventListener.VoidDelegate(this.OnChoose4Potion);
			}
			this.getBG = get.transform.Find("Background").GetComponent<UISprite>();
			this.rNum = this.data.GetUIElem<UILabel>("RNum");
			this.des = this.data.GetUIObject("Des");
			this.dropItems = this.data.GetUIObject("Items").transform;
			this.result = this.data.GetUIObject("Result");
			this.fx001 = this.transform.Find("Effect/fx1/fx001").gameObject;
			// Invoke finds the method by its name string, so UpdateState must keep that name. It
			// runs once, two seconds after InitPage.
			Invoke("UpdateState",2.0f);
			this.UpdateTrainingTroop();
			this.UpdateRes();
			this.InitPotionTable();

			// Both the rob page and the shop page are created eagerly here and start hidden. The
			// other sub-pages are created on first use. Only the rob page is parented under this
			// page.
			this.robPage = UIFactory.Creator<BorderRobPage>("UI/Borderlands/", "BorderRobPage", true, true, false);
			this.robPage.transform.parent = this.gameObject.transform;
			this.robPage.gameObject.SetActive(false);
			
			this.shopPage = UIFactory.Creator<BorderShopPage>("UI/Borderlands/", "BorderShopPage", true, true, false);
			this.shopPage.gameObject.SetActive(false);
			
			this.RefreshMark();
			this.UpdateDropGoods();
			// Requests shop data only while isGotBorderShopData is false.
			if(!Singleton<BorderlandsReader>.GetInstance().isGotBorderShopData)
			{
				NetManager.getInstance().QuestBorderShopData();
			}
			// Opens the Kuli page at once by calling the same handler as its button. The flag is
			// then cleared so this happens only once.
			if(Singleton<BorderlandsReader>.GetInstance().isNeed2OpenKuli)
			{
				this.OnClick(this.data.GetUIObject("Kuli"));
				Singleton<BorderlandsReader>.GetInstance().isNeed2OpenKuli = false;
			}
		}
		
		/// <summary>
		/// The shop and rob pages always exist after InitPage. The lazily created pages are checked
		/// through Unity's object-to-bool test before being destroyed.
		/// </summary>
		public override void DestroyPage()
		{
			this.shopPage.DestroyPage();
			this.robPage.DestroyPage();
			if(this.trainingPage)
			{
				this.trainingPage.DestroyPage();
			}
			if(this.troopPage)
			{
				this.troopPage.DestroyPage();
			}
			if(this.infoPage)
			{
				this.infoPage.DestroyPage();
			}
			if(this.hworkerPage)
			{
				this.hworkerPage.DestroyPage();
			}
			// This page's own object is destroyed last, after every sub-page.
			UnityEngine.Object.Destroy(this.gameObject);
		}
		
		/// <summary>
		/// Override of the base class's delayed-refresh hook. It replays the border effect and
		/// refreshes the resource count.
		/// </summary>
		protected override void UpdateView4Dely()
		{
			Singleton<BorderlandsReader>.GetInstance().ShowEffect();
			this.UpdateRes();
		}
	
		/// <summary>
		/// Shows the page with its territory markers hidden. ActiveState shows the markers again
		/// two seconds later.
		/// </summary>
		public void SetSelfActive()
		{
			this.data.GetUIObject("State").SetActive(false);
			this.gameObject.SetActive(true);
			Invoke("ActiveState", 2.0f);
		}

		private void ActiveState()
		{
			this.data.GetUIObject("State").SetActive(true);
		}

		/// <summary>
		/// Refreshes three badges: unwished friends, remaining robs, and the Kuli count.
		/// </summary>
		public void RefreshMark()
		{
			bool isNotice = false;
			int count = Singleton<BorderlandsReader>.GetInstance().GetUnWishedFriendCount();
			if(count > 0)
			{
				isNotice = true;
				// The number is written only when count is positive. Otherwise the whole Notice is
				// hidden, so any old text is never seen.
				this.data.GetUIObject("ShowFriend").transform.Find("Notice/Num").GetComponent<UILabel>().text = count.ToString();
			}
			this.data.GetUIObject("ShowFriend").transform.Find("Notice").gameObject.SetActive(isNotice);
			isNotice = false;
			if(Singleton<BorderlandsReader>.GetInstance().wRobTimes > 0)
			{
				isNotice = true;
			}
			this.notice4Rob.gameObject.SetActive(isNotice);
			isNotice = Singleton<HRobDataReader>.GetInstance().isNotice2Rob;
			this.data.GetUIObject("Kuli").transform.Find("Notice").gameObject.SetActive(isNotice);
			// Kuli count = min(canRobCount - dicHWorker.Count, robHtimes). For example, 5 - 2 = 3,
			// capped by robHtimes 1, shows "1". The result can be zero or negative when dicHWorker
			// holds at least canRobCount entries.
			count = Singleton<HRobDataReader>.GetInstance().canRobCount - Singleton<BorderlandsReader>.GetInstance().dicHWorker.Count;
			count = Mathf.Min(count,Singleton<HRobDataReader>.GetInstance().robHtimes);
			this.data.GetUIObject("Kuli").transform.Find("Notice/Num").GetComponent<UILabel>().text = count.ToString();
		}

		/// <summary>
		/// Shows the result panel only while dropGoodsList has entries. It fills slots I0..I4 from
		/// the list and then empties it.
		/// </summary>
		private void UpdateDropGoods()
		{
			if(Singleton<BorderlandsReader>.GetInstance().dropGoodsList.Count > 0)
			{
				this.result.SetActive(true);
				// The message prefix depends on isBorderRob, and the suffix on isRobWin.
				string goodsID = StringUtil.GetInstance().GetString(14U, 604);
				if(Singleton<BorderlandsReader>.GetInstance().isBorderRob == false)
				{
					goodsID = StringUtil.GetInstance().GetString(14U, 605);
				}
				if(Singleton<BorderlandsReader>.GetInstance().isRobWin)
				{
					this.data.GetUIElem<UILabel>("Msg").text = goodsID + StringUtil.GetInstance().GetString(14U, 606);
				}
				else
				{
					this.data.GetUIElem<UILabel>("Msg").text = goodsID + StringUtil.GetInstance().GetString(14U, 607);
				}
				UIEventListener.Get(this.data.GetUIObject("Collider4Every")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
				int i = 0;
				foreach(KeyValuePair<uint, int> item in Singleton<BorderlandsReader>.GetInstance().dropGoodsList)
				{
					Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(item.Key);
					if(goods != null)
					{
						//icon
						this.dropItems.Find("I" + i + "/Icon").GetComponent<UISprite>().spriteName = goods.strImage;
						this.dropItems.Find("I" + i + "/Icon").GetChild(0).GetComponent<UILabel>().text = "X" + item.Value;
						// The goods id is stored as the count label's object name. The click
						// handler bound next receives this Icon object.
						this.dropItems.Find("I" + i + "/Icon").GetChild(0).gameObject.name = item.Key.ToString();
						UIEventListener.Get(this.dropItems.Find("I" + i + "/Icon").gameObject).onClick = new UIEventListener.VoidDelegate(CloverUtils.OnClick4Item);
					}
					
					i ++;
				}
				// Slots beyond the dropped items, up to five in total, get a fixed sprite and an
				// empty count.
				for(;i < 5; ++i)
				{
					//icon
					this.dropItems.Find("I" + i + "/Icon").GetComponent<UISprite>().spriteName = "cnmdch";
					this.dropItems.Find("I" + i + "/Icon").GetChild(0).GetComponent<UILabel>().text = "";
				}
				// The list is cleared so reopening the page does not show the same drop again.
				Singleton<BorderlandsReader>.GetInstance().dropGoodsList.Clear();
			}
			else
			{
				this.result.SetActive(false);
			}
		}
		
		/// <summary>
		/// Rebuilds the markers at once and then triggers the base delayed update.
		/// </summary>
		public void SpecialUpdate()
		{
			this.UpdateState();
			this.DelyUpdate();
		}
		
		private void UpdateState()
		{
			GameObject state = this.data.GetUIObject("State");
			//显示与地盘对应的点
			int i = 0;
			// First pass: binds every marker child named "0".."n-1" to OnClick4Fight. It places
			// each marker over scene object BD_lingdi_i, when that object exists.
			for(; i < state.transform.childCount; ++i)
			{
				state.transform.Find("" + i).gameObject.SetActive(true);
				this.stateSprite[i] = state.transform.Find("" + i).Find("Background").GetComponent<UISprite>();
				UIEventListener.Get(state.transform.Find("" + i).gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClick4Fight);
				//这个为地盘标记
				GameObject target = GameObject.Find("Scene04/house/BD_lingdi_" + i);
				if(target != null)
				{
					// Converts the world position to a screen position, then raises the marker 110
					// units in local space.
					state.transform.Find("" + i).transform.position = CloverUtils.World2Screen(target.transform.position);
					state.transform.Find("" + i).transform.localPosition += (Vector3.up * 110);
				}
			}
			i = 0;
			//更新各地盘状态
			Dictionary<ushort, BorderlandsData> dic = Singleton<BorderlandsReader>.GetInstance().GetBorderDataDic();
			// Second pass: marker i takes the i-th border entry. OnClick4Fight maps marker i to
			// border id i+1, so the dictionary must iterate ids in the order 1, 2, 3 and so on.
			foreach(KeyValuePair<ushort, BorderlandsData> item in dic)
			{
				state.transform.Find("" + i).Find("LevelUp").gameObject.SetActive(false);
				// State 0 and state 1 hide the effect, and state 2 shows it. Only state 1 can show
				// the LevelUp badge, when CanTagBorderlandUp allows it. Any other value leaves the
				// sprite unchanged.
				if(item.Value.cState == 0)
				{
					this.stateSprite[i].spriteName = "28";
					//没有到开放等级，不显示特效。
					this.stateSprite[i].transform.parent.Find("Effect/fx").gameObject.SetActive(false);
				}
				else if(1 == item.Value.cState)
				{
					this.stateSprite[i].spriteName = "29";
					this.stateSprite[i].transform.parent.Find("Effect/fx").gameObject.SetActive(false);
					if(Singleton<BorderlandsReader>.GetInstance().CanTagBorderlandUp((byte)item.Value.wID, (byte)item.Value.wLevel))
					{
						state.transform.Find("" + i).Find("LevelUp").gameObject.SetActive(true);
					}
				}
				else if(2 == item.Value.cState)
				{
					this.stateSprite[i].spriteName = "31";
					//活着的时候，显示特效
					this.stateSprite[i].transform.parent.Find("Effect/fx").gameObject.SetActive(true);
				}
				i++;
			}
			Singleton<BorderlandsReader>.GetInstance().ShowEffect();
		}

		/// <summary>
		/// Shows the count of goods 50008 held in the resource package.
		/// </summary>
		public void UpdateRes()
		{
			this.rNum.text = Game.GetInstance().mainShape.FindGoodsINResPkg(50008).ToString();
		}

		/// <summary>
		/// Returns the label text and sets finish. While isAward is false the reward can be
		/// claimed: finish is true, the button uses sprite "04", the effect is on, and a fixed
		/// string is returned.
		/// </summary>
		private string UpdateRewardTime(ref bool finish)
		{
			if(Singleton<BorderlandsReader>.GetInstance().isAward == false)
			{
				finish = true;
				this.getBG.spriteName = "04";
				if(!this.fx001.activeSelf)
				{
					this.fx001.SetActive(true);
				}
				return StringUtil.GetInstance().GetString(14U, 608);
			}
			// Otherwise it counts down to Game.nextDay.
			finish = false;
			if(this.fx001.activeSelf)
			{
				this.fx001.SetActive(false);
			}
			this.getBG.spriteName = "04_1";
			DateTime now = Game.GetInstance().GetServerTime();
			TimeSpan time = Game.GetInstance().nextDay - now;
			// Formats the time as H:MM:SS, so 3h5m7s becomes "3:05:07". TimeSpan.Hours drops whole
			// days.
			return time.Hours + ":" + ((time.Minutes < 10) ? ("0" + time.Minutes) : time.Minutes.ToString()) + ":" + ((time.Seconds < 10) ? ("0" + time.Seconds) : time.Seconds.ToString());
		}

		/// <summary>
		/// Returns the remaining training time for position wPos in H:MM:SS, for example "0:09:30".
		/// </summary>
		private string UpdateTrainingTime(UInt16 wPos)
		{
			TimeSpan ts = Singleton<BorderlandsReader>.GetInstance().GetTrainingFinishTime((byte)wPos) - Game.GetInstance().GetServerTime();
			// Once the finish time has passed, the troop is removed from training and an empty
			// string is returned. Because Update calls this every frame, removal happens on the
			// first frame after the finish time.
			if(ts < new TimeSpan(0))
			{
				Singleton<BorderlandsReader>.GetInstance().RomoveTrainingTroop((byte)wPos);
				return "";
			}
			return ts.Hours + ":" + ((ts.Minutes < 10) ? ("0" + ts.Minutes) : ts.Minutes.ToString()) + ":" + ((ts.Seconds < 10) ? ("0" + ts.Seconds) : ts.Seconds.ToString());
		}

		/// <summary>
		/// Reuses the existing rows, creates any missing ones, then destroys the extras. With 5
		/// friends and 3 rows it fills 3 and adds 2. With 2 friends and 3 rows it fills 2 and
		/// destroys 1.
		/// </summary>
		public void UpdateFriendState()
		{
			//排序
			this.friendList.Sort(this.SortFriendList);
			for(int i = 0; i < friendList.Count; ++i)
			{
				// A row that is reused keeps whatever Give listener it already had.
				if(this.grid1.transform.childCount > i)
				{
					this.FillFriendLine(this.grid1.transform.GetChild(i), i);
				}
				else
				{
					GameObject line = ResourcesManager.GetInstance().Load("UI/Borderlands/FriendLine") as GameObject;
					// InitText runs on the loaded prefab before AddChild clones it.
					this.textManager.InitText(line);
					line = NGUITools.AddChild(this.grid1.gameObject, line);
					// The Give click is bound only when the row is created.
					UIEventListener.Get(line.transform.Find("Give").gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClick);
					this.FillFriendLine(line.transform, i);
				}
			}
			// Object.Destroy takes effect at the end of the frame, so childCount still includes
			// these rows while the loop runs.
			for(int i = friendList.Count; i < this.grid1.transform.childCount; ++i)
			{
				UnityEngine.Object.Destroy(this.grid1.transform.GetChild(i).gameObject);
			}
			this.grid1.repositionNow = true;
			int wishLimit = Singleton<QuestManager>.GetInstance().GetBlessLimitTime();
			// Shows the sends left against the full bless limit. With limit 10 and 3 sent it reads
			// "7/10".
			this.time1.text = (wishLimit - this.GetSendWishCount()) + "/" + wishLimit;
			this.RefreshMark();
		}

		/// <summary>
		/// Ascending cWishState, so friends with state 0 come first.
		/// </summary>
		private int SortFriendList(tagFriend left, tagFriend right)
		{
			return left.cWishState - right.cWishState;
		}

		/// <summary>
		/// The row name is set to index so the Give handler can map a click back to friendList.
		/// State 0 shows the send button. State 1 shows GetWish and removes the row's click
		/// listener.
		/// </summary>
		private void FillFriendLine(Transform line, int index)
		{
			line.Find("Name").GetComponent<UILabel>().text = this.friendList[index].strName;
			if(this.friendList[index].cWishState == 0)
			{
				line.Find("Give/Label001").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14U, 609);
				line.Find("Give/Background").GetComponent<UISprite>().gameObject.SetActive(true);
				line.Find("Give/GetWish").gameObject.SetActive(false);
			}
			else if(1 == this.friendList[index].cWishState)
			{
				line.Find("Give/Label001").GetComponent<UILabel>().text = "";
				line.Find("Give/Background").GetComponent<UISprite>().gameObject.SetActive(false);
				line.Find("Give/GetWish").gameObject.SetActive(true);
				// Once a wish has been sent, the row stops responding.
				UIEventListener.Get(line.Find("Give").gameObject).onClick = null;
			}
			// This is the name that OnClick parses with int.Parse for Give.
			line.name = "" + index;
			line.transform.Find("Vip").GetComponent<UISprite>().spriteName = this.friendList[index].nVIP + "";
			line.transform.Find("Vip").GetComponent<UISprite>().MakePixelPerfect();
			line.transform.Find("Vip").gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
			line.transform.Find("Head").GetComponent<UISprite>().spriteName = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(this.friendList[index].nMilitaryRank, this.friendList[index].cSex);
		}
		
		/// <summary>
		/// Sets each slot's head to "999" when CanTraining allows training there. Otherwise it sets
		/// "998" and shows the condition text. Troops already in training then overwrite the head
		/// with their army icon.
		/// </summary>
		public void UpdateTrainingTroop()
		{
			for(int i = 1; i <= 3; ++i)
			{
				UISprite head = this.troops[i-1].transform.Find("Head").GetComponent<UISprite>();
				if(Singleton<BorderlandsReader>.GetInstance().CanTraining((byte)i))
				{
					head.spriteName = "999";
				}
				else
				{
					head.spriteName = "998";
					this.troops[i-1].transform.Find("Condition").GetComponent<UILabel>().text = Singleton<BorderlandsReader>.GetInstance().GetTrainingCondition((byte)i);
				}
				head.MakePixelPerfect();
			}
			// At most the first three training troops are placed.
			List<TroopSelf> selfTroopsInTraining = Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_TRAINING, BaseDef.TROOP_TYPE.TYPE_ALL, 0);
			for(int i = 0; i < selfTroopsInTraining.Count && i < 3; ++i)
			{
				byte pos = Singleton<BorderlandsReader>.GetInstance().GetTroopTrainingPos(selfTroopsInTraining[i].guid);
				if(pos != 0)
				{
					// GetTroopTrainingPos is 1-based, with 0 meaning no slot, so 1..3 becomes
					// index 0..2.
					pos -= 1;
					UISprite head = this.troops[pos].transform.Find("Head").GetComponent<UISprite>();
					head.spriteName = selfTroopsInTraining[i].armyData.strICon;
					head.MakePixelPerfect();
				}
			}
		}

		/// <summary>
		/// Does nothing until a Troop slot click has set cTrainingPos to 1..3.
		/// </summary>
		public void UpdateTrainingPage(Guid guid)
		{
			if(0 != this.cTrainingPos)
			{
				if(this.trainingPage != null)
				{
					this.trainingPage.gameObject.SetActive(true);
				}
				else
				{
					this.trainingPage = UIFactory.Creator<BorderTrainingPage>("UI/Borderlands/", "BorderTrainingPage", true, true, false);
				}
				this.isClick = false;
				this.trainingPage.UpdateView(guid, this.cTrainingPos);
			}
		}
		
		//更新剩余掠夺次数、各地盘奖励、祝福次数及剩余加速次数
		public void UpdateRewardAndTimes(USocket.Messages.UMessage msg)
		{
			// Field order must match the server: rob times (ushort), VIP rob times (ushort),
			// reward count (ushort), then that many pairs of goods id (uint) and count (uint),
			// then wishes received (ushort) and speed-ups left (byte).
			Singleton<BorderlandsReader>.GetInstance().wRobTimes = msg.ReaduShort();
			Singleton<BorderlandsReader>.GetInstance().wRobTimes4Vip = msg.ReaduShort();
			this.RefreshMark();
			for(int i = 0; i < this.grid0.transform.childCount; ++i)
			{
				UnityEngine.Object.Destroy(this.grid0.transform.GetChild(i).gameObject);
			}
			// With zero rewards, Des is shown and the countdown text is cleared.
			UInt16 rewardCount = msg.ReaduShort();
			if(rewardCount == 0)
			{
				this.rewardTime.text = "";
				this.des.SetActive(true);
			}
			else
			{
				this.des.SetActive(false);
			}
			for(int i = 0; i < rewardCount; ++i)
			{
				GameObject line = ResourcesManager.GetInstance().Load("UI/Borderlands/RewardLine") as GameObject;
				line = NGUITools.AddChild(this.grid0.gameObject, line);
				// The count is read even when the goods lookup fails, which keeps later fields
				// aligned. Lines for unknown goods are destroyed.
				Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(msg.ReadUInt());
				UInt32 count = msg.ReadUInt();
				if(goods != null)
				{
					line.transform.Find("I0/Icon").GetComponent<UISprite>().spriteName = goods.strImage;
					line.transform.Find("I0/Icon").GetChild(0).GetComponent<UILabel>().text = "X" + count;
					line.transform.Find("I0/Icon").GetChild(0).gameObject.name = goods.dwIndex.ToString();
					UIEventListener.Get(line.transform.Find("I0/Icon").gameObject).onClick = new UIEventListener.VoidDelegate(CloverUtils.OnClick4Item);
				}
				else
				{
					UnityEngine.Object.Destroy(line);
				}
			}
			this.grid0.repositionNow = true;
			
			//祝福的次数
			Singleton<BorderlandsReader>.GetInstance().wReceiveWishCount = msg.ReaduShort();
			//还能加速几次
			Singleton<BorderlandsReader>.GetInstance().leftSpeedTime = msg.ReadByte();
			
			// The received-wish label uses the raw bless limit.
			int limitWish = Singleton<QuestManager>.GetInstance().GetBlessLimitTime();
			this.time0.text = Singleton<BorderlandsReader>.GetInstance().wReceiveWishCount + "/" + limitWish;
			int maxFriend = Game.GetInstance().mainShape.mapFriend.Count;
			// The send limit is capped by the friend count. With limit 10 and 4 friends the cap is
			// 4, and after 1 send the label reads "3/4".
			limitWish = Mathf.Min(limitWish, maxFriend);
			this.time1.text = (limitWish - this.GetSendWishCount()) + "/" + limitWish;
			this.add.text = Singleton<BorderlandsReader>.GetInstance().GetWishAdd(Singleton<BorderlandsReader>.GetInstance().wReceiveWishCount) + "%";
		}

		private int GetSendWishCount()
		{
			return Singleton<BorderlandsReader>.GetInstance().GetSendWishCount();
		}

		/// <summary>
		/// Reads the same count-and-pairs layout with no trailing fields. Unlike
		/// UpdateRewardAndTimes, lines for unknown goods are kept, the count goes to a child named
		/// Number, and icons are not clickable.
		/// </summary>
		public void UpdateReward(USocket.Messages.UMessage msg)
		{
			// With isAward true, UpdateRewardTime switches to the countdown and Get stops
			// claiming.
			Singleton<BorderlandsReader>.GetInstance().isAward = true;
			for(int i = 0; i < this.grid0.transform.childCount; ++i)
			{
				UnityEngine.Object.Destroy(this.grid0.transform.GetChild(i).gameObject);
			}
			UInt16 rewardCount = msg.ReaduShort();
			for(int i = 0; i < rewardCount; ++i)
			{
				GameObject line = ResourcesManager.GetInstance().Load("UI/Borderlands/RewardLine") as GameObject;
				line = NGUITools.AddChild(this.grid0.gameObject, line);
				Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(msg.ReadUInt());
				UInt32 count = msg.ReadUInt();
				if(goods != null)
				{
					line.transform.Find("I0/Icon").GetComponent<UISprite>().spriteName = goods.strImage;
					line.transform.Find("I0/Icon/Number").GetComponent<UILabel>().text = "X" + count;
				}
			}
			this.grid0.repositionNow = true;
		}
		
		private void OnClick4Fight(GameObject go)
		{
			// The marker name is zero-based while border ids start at 1, so marker "2" opens id 3.
			UInt16 id = (UInt16)(UInt16.Parse(go.name) + 1);
			Dictionary<UInt16, BorderlandsData> dic = Singleton<BorderlandsReader>.GetInstance().GetBorderDataDic();
			// The dictionary indexer throws KeyNotFoundException if id is absent.
			byte cState = dic[id].cState;
			// State 2 starts a PVE battle and clears robGuid.
			if(2 == cState)
			{
				NetManager.getInstance().BattleReady4PVE(id);
				Singleton<BorderlandsReader>.GetInstance().robGuid = Guid.Empty;
				return;
			}
			BorderlandsData borderData = Singleton<BorderlandsReader>.GetInstance().GetBorderData(id);
			if(borderData != null)
			{
				if(borderData.cState == 1)
				{
					if(this.infoPage != null)
					{
						this.infoPage.gameObject.SetActive(true);
					}
					else
					{
						this.infoPage = UIFactory.Creator<BorderInfoPage>("UI/Borderlands/", "BorderInfoPage", true, true, false);
					}
					this.isClick = false;
					this.infoPage.UpdateView((byte)id, (byte)borderData.wLevel);
				}
				else if(borderData.cState == 0)
				{
					//不开放
					int chapterID = borderData.nDungeonID / 1000;
					ChapterData data = Singleton<ChapterDataReader>.GetInstance().GetChapterData(chapterID);
					if(data != null)
					{
						Game.GetInstance().ShowTips(string.Format(StringUtil.GetInstance().GetString(11U, 203), data.name), null, 0, true, 0.8f);
					}
				}
			}
		}
		/// <summary>
		/// Public entry point that refills the potion slots.
		/// </summary>
		public void UpdatePotionTable()
		{
			this.InitPotionTable();
		}
		
		/// <summary>
		/// Fills slots Potions/1..3 in dictionary order. count advances only when the goods is
		/// found, so a missing goods does not leave a gap. OnChoose4Potion parses the slot name as
		/// the potion row id, whichever entry was drawn into that slot.
		/// </summary>
		private void InitPotionTable()
		{
			Dictionary<byte, PotionData> potionDic = Singleton<BorderlandsReader>.GetInstance().GetPotionDic();
			int count = 0;
			foreach(KeyValuePair<byte, PotionData> item in potionDic)
			{
				// Three slots are already filled at this point, so any further entry logs an error
				// and stops.
				if(count > 2)
				{
					Debug.LogError("没有那么多的UI显示配置中的加速药水！");
					return;
				}
				Transform potion = this.potionChoose.transform.Find("Potions/" + (count + 1));
				
				Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(item.Value.goodsDetail.nGoodsID);
				if(goods == null)
				{
					Debug.LogError("加速药水配置中出现的物品ID为" + item.Value.goodsDetail.nGoodsID + "的物品没有找到！");
				}
				else
				{
					UInt32 num = Game.GetInstance().mainShape.GetGoodsTotalNum(item.Value.goodsDetail.nGoodsID);
					potion.Find("Numb").GetComponent<UILabel>().text = num.ToString();
					potion.Find("Icon").GetComponent<UISprite>().spriteName = goods.strImage;
					potion.Find("Icon/Name").GetComponent<UILabel>().text = goods.strName;
					// Advances to the next slot only after one was filled.
					count++;
				}
				
			}
		}
		
		
		/// <summary>
		/// Keeps a single selection: clears the previous Selected marker, then marks this one.
		/// </summary>
		private void OnChoose4Potion(GameObject go)
		{
			if(this.oldPotion != null)
			{
				this.oldPotion.transform.Find("Selected").gameObject.SetActive(false);
			}
			go.transform.Find("Selected").gameObject.SetActive(true);
			this.oldPotion = go;
			// The slot's name becomes the row id later passed to GetTagRowPotion and
			// IWantSpeedTraining.
			this.curSelectPotionID = Byte.Parse(go.name);
		}
		
		/// <summary>
		/// SpeedUp opens the panel only while a troop is training. Confirm checks speed-ups left
		/// and then the potion row. Cancel clears the selection. Confirm and Cancel both close the
		/// panel and clear the selection.
		/// </summary>
		private void OnClick4PotionChoose(GameObject go)
		{
			if("SpeedUp" == go.name)
			{
				// The speed-up panel opens only while at least one troop is training.
				if(Singleton<BorderlandsReader>.GetInstance().GetTrainingTroopCount() <= 0)
				{
					Game.GetInstance().ShowTips("当前没有部队在训练，不能加速！", null, 0, true, 0.8f);
					return;
				}
				this.potionChoose.SetActive(true);
				this.UpdatePotionTable();
			}
			else if("Confirm" == go.name)
			{
				if(Singleton<BorderlandsReader>.GetInstance().leftSpeedTime <= 0)
				{
					//弹窗
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11U, 209), null, 0, true, 0.8f);
					return;
				}
				PotionData potionData = Singleton<BorderlandsReader>.GetInstance().GetTagRowPotion(this.curSelectPotionID);
				if(potionData == null)
				{
					Debug.LogError("配置出错！该行药水" + this.curSelectPotionID + "没有在本地配置中！");
					if(this.oldPotion != null)
					{
						this.oldPotion.transform.Find("Selected").gameObject.SetActive(false);
					}
					this.oldPotion = null;
					this.potionChoose.SetActive(false);
					return;
				}
				//药水数量不足，直接购买
				uint numGet = Game.GetInstance().mainShape.GetGoodsTotalNum(potionData.goodsDetail.nGoodsID);
				// numGet is unsigned, so this is true only at zero. A buy box opens instead of a
				// speed-up request.
				if(numGet <= 0)
				{
					CloverUtils.OpenFreeBuyBox(potionData.goodsDetail.nGoodsID, this.potionChoose);
					if(this.oldPotion != null)
					{
						this.oldPotion.transform.Find("Selected").gameObject.SetActive(false);
					}
					this.oldPotion = null;
					this.potionChoose.SetActive(false);
				}
				else
				{
					NetManager.getInstance().IWantSpeedTraining(this.curSelectPotionID);
				}
				if(this.oldPotion != null)
				{
					this.oldPotion.transform.Find("Selected").gameObject.SetActive(false);
				}
				this.oldPotion = null;
				this.potionChoose.SetActive(false);
			}
			else if("Cancel" == go.name)
			{
				if(this.oldPotion != null)
				{
					this.oldPotion.transform.Find("Selected").gameObject.SetActive(false);
				}
				this.oldPotion = null;
				this.potionChoose.SetActive(false);
			}
		}

		/// <summary>
		/// Lets other code press a button by object name through the same OnClick dispatch.
		/// </summary>
		public void AutoClick(string objName)
		{
			GameObject autoObj = this.data.GetUIObject(objName);
			if(autoObj)
			{
				this.OnClick(autoObj);
			}
			else
			{
				Debug.LogError(this.gameObject.name + "没有名称为" + objName + "的物体!");
			}
		}
		
		private void OnClick(GameObject go)
		{
			
			// Sends are capped by min(bless limit, friend count). Reaching the cap shows a tip and
			// sends nothing.
			if("Give" == go.name)
			{
				int limit = Singleton<QuestManager>.GetInstance().GetBlessLimitTime();
				int maxFriend = Game.GetInstance().mainShape.mapFriend.Count;
				limit = Mathf.Min(limit, maxFriend);
				if(this.GetSendWishCount() >= limit)
				{
					//已达上限
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11U, 202), null, 0, true, 0.8f);
					return;
				}
				//格子ID
				if(this.friendList[int.Parse(go.transform.parent.name)].cWishState == 0)
				{
					// The Give button's parent is the friend row, whose name is the friendList
					// index.
					NetManager.getInstance().SendWishFriend(this.friendList[int.Parse(go.transform.parent.name)].strName);
					// The row is updated locally right away, without waiting for a server reply.
					go.transform.Find("GetWish").gameObject.SetActive(true);
					go.transform.Find("GetWish").animation.Play();
					go.transform.Find("Label001").GetComponent<UILabel>().text = "";
					go.transform.Find("Background").gameObject.SetActive(false);
					this.DelyUpdate();
				}
			}
			else if("ShowFriend" == go.name)
			{
				this.friendListObj.SetActive(!this.friendListObj.activeSelf);
			}
			else if("Back" == go.name)
			{
				this.friendListObj.SetActive(false);
			}
			else if("Troop0" == go.name && Singleton<BorderlandsReader>.GetInstance().CanTraining(1))
			{
				// Troop slots ignore clicks while the friend list is open. When CanTraining is
				// false, no branch matches and the click does nothing.
				if(this.friendListObj.activeSelf)
				{
					return;
				}
				// Stores the chosen position for UpdateTrainingPage. This page hides while the
				// troop picker is shown, and parent points back here.
				this.cTrainingPos = 1;
				this.gameObject.SetActive(false);
				if(this.troopPage != null)
				{
					this.troopPage.gameObject.SetActive(true);
				}
				else
				{
					this.troopPage = UIFactory.Creator<BorderTroopSelectPage>("UI/Borderlands/", "BorderTroopSelectPage", true, true, false);
				}
				this.troopPage.parent = this.gameObject;
				this.troopPage.UpdateView();
			}
			else if("Troop1" == go.name && Singleton<BorderlandsReader>.GetInstance().CanTraining(2))
			{
				if(this.friendListObj.activeSelf)
				{
					return;
				}
				this.cTrainingPos = 2;
				this.gameObject.SetActive(false);
				if(this.troopPage != null)
				{
					this.troopPage.gameObject.SetActive(true);
				}
				else
				{
					this.troopPage = UIFactory.Creator<BorderTroopSelectPage>("UI/Borderlands/", "BorderTroopSelectPage", true, true, false);
				}
				this.troopPage.parent = this.gameObject;
				this.troopPage.UpdateView();
			}
			else if("Troop2" == go.name && Singleton<BorderlandsReader>.GetInstance().CanTraining(3))
			{
				if(this.friendListObj.activeSelf)
				{
					return;
				}
				this.cTrainingPos = 3;
				this.gameObject.SetActive(false);
				if(this.troopPage != null)
				{
					this.troopPage.gameObject.SetActive(true);
				}
				else
				{
					this.troopPage = UIFactory.Creator<BorderTroopSelectPage>("UI/Borderlands/", "BorderTroopSelectPage", true, true, false);
				}
				this.troopPage.parent = this.gameObject;
				this.troopPage.UpdateView();
			}
			else if("BorderShop" == go.name)
			{
				// Shop, RobRev and Kuli all require HasAnyBorder. Otherwise they show the same
				// tip.
				if(Singleton<BorderlandsReader>.GetInstance().HasAnyBorder())
				{
					this.shopPage.gameObject.SetActive(true);
					this.shopPage.UpdateAllItemState();
					this.isClick = false;
				}
				else
				{
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11U, 201), null, 0, true, 0.8f);
				}
			}
			else if("RobRev" == go.name)
			{
				if(Singleton<BorderlandsReader>.GetInstance().HasAnyBorder())
				{
					this.robPage.gameObject.SetActive(true);
					this.isClick = false;
					// Rob data is requested only until isQuestRobData is set.
					if(!Singleton<BorderlandsReader>.GetInstance().isQuestRobData)
					{
						NetManager.getInstance().QuestBorderRobData(0);
					}
					// A robState of 0 is moved to 1 before the view updates.
					if(this.robPage.robState == 0)
					{
						this.robPage.robState = 1;
					}
					this.robPage.UpdateView();
				}
				else
				{
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11U, 201), null, 0, true, 0.8f);
				}
			}
			else if("Get" == go.name)
			{
				bool isGet = false;
				// UpdateRewardTime is called here only for its finish flag. The reward request
				// goes out only when it is true.
				this.UpdateRewardTime(ref isGet);
				if(isGet)
				{
					//领取奖励
					NetManager.getInstance().GetBorderReward();
				}
			}
			else if("Collider4Every" == go.name)
			{
				this.result.gameObject.SetActive(false);
			}
			else if("Kuli" == go.name)
			{
				if(Singleton<BorderlandsReader>.GetInstance().HasAnyBorder())
				{
					if(this.hworkerPage != null)
					{
						this.hworkerPage.gameObject.SetActive(true);
					}
					else
					{
						this.hworkerPage = UIFactory.Creator<HWorkerPage>("UI/Borderlands/", "HWorkerPage", true, true, false);
					}
					this.hworkerPage.parent = this.gameObject;
					this.isClick = false;
					this.gameObject.SetActive(false);
					// The first open asks the server for data. Later opens refresh the position
					// conditions directly.
					if(!Singleton<BorderlandsReader>.GetInstance().isSend4HworkerData)
					{
						NetManager.getInstance().Quest4HpageData();
					}
					else
					{
						this.hworkerPage.UpdatePosConditions();
					}

				}
				else
				{
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11U, 201), null, 0, true, 0.8f);
				}
			}
			else if("Close" == go.name)
			{
				// The flag is cleared first. DestroyPage only schedules destruction, so the calls
				// after it still run.
				NetManager.getInstance().isBattleReadyPage = false;
				this.DestroyPage();
				// The two main UI notices are refreshed only when mainUI exists.
				Game.GetInstance().Return2Scene(true);
				if(Game.GetInstance().mainUI)
				{
					Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.BORDERLANDS_MARK);
					Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
				}
				
			}
		}
		
		/// <summary>
		/// Private Unity message that calls base.Update itself. Each frame it rewrites the reward
		/// countdown and the Time label of every slot that IsTraining reports.
		/// </summary>
		private void Update()
		{
			base.Update();
			bool isGet = false;
			this.rewardTime.text = this.UpdateRewardTime(ref isGet);
			for(byte i = 1; i <= 3; ++i)
			{
				if(Singleton<BorderlandsReader>.GetInstance().IsTraining(i))
				{
					// Slots that are not training keep their last Time text.
					this.troops[i-1].transform.Find("Time").GetComponent<UILabel>().text = this.UpdateTrainingTime(i);
				}
			}
		}

	}
}
