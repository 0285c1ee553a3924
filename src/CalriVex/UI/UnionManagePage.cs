/*
 * Drives the union management window, where a tab bar sets cUnionSelect to one of four panels and
 * Refresh redraws the matching panel: member list, build page (donation, defence repair, union
 * boss, welfare, upgrade), shop or news. Every panel reads its figures from the shared
 * UnionDataReader singleton, and player actions go out as NetManager requests. The page redraws
 * only when Refresh, an Update* method or UpdateView4Dely runs again. Rows and buttons carry their
 * key (member GUID, donation type, shop slot number) in their GameObject names, and click handlers
 * parse those names back. InitPage must run first: it finds all panels, wires every click,
 * requests union data not yet asked for and opens the home tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
	/// <summary>
	/// Holds one tab index, a set of panel references found by name in InitPage, and the "old"
	/// selections used to keep one highlight at a time.
	/// </summary>
	public class UnionManagePage : UIPage
	{
		/// <summary>
		/// Current tab: 1 home/members, 2 build, 3 shop, 4 news; Refresh and OnClick4BuildPage
		/// branch on it, and Update runs the boss countdown only on 2.
		/// </summary>
		public byte cUnionSelect;
		/// <summary>
		/// Used only to run InitText on freshly loaded rank and shop row prefabs before they are
		/// instanced.
		/// </summary>
		private UIDataManager textManager;
		private UIGrid homeGrid;
		private UIGrid shopGrid;
		private UILabel newsLabel;
		private UILabel join;
		/// <summary>
		/// Clip put on clickable buttons (donate, exchange) when the action is allowed.
		/// </summary>
		private AudioClip lingqu;
		/// <summary>
		/// Clip put on the same buttons when the action is blocked, so a blocked click still makes
		/// a sound.
		/// </summary>
		private AudioClip cuowuTS;
		
		/// <summary>
		/// Controls the applicant list panel; it is bound to proListPage in InitPage and redrawn
		/// through UpdateListView.
		/// </summary>
		private AppListViewPage appPage;
		
		/// <summary>
		/// Sprite names for button backgrounds: unUsable/usable on donate, mend, feed, join and
		/// exchange buttons, avalible/unAvalible on the welfare claim button; selected/unSeleted
		/// are not read in this class.
		/// </summary>
		private string unUsable = "29";
		private string usable = "42";
		private string avalible = "39";
		private string unAvalible = "30";
		private string selected = "38";
		private string unSeleted = "37";
		
		public GameObject homePage;
		public GameObject buildPage;
		public GameObject shopPage;
		public GameObject notePage;
		public GameObject actPage;
		public GameObject proListPage;
		/// <summary>
		/// Sections of the build page, looked up once in InitPage and filled by UpdateDonate,
		/// UpdateDefend and UpdateBoss.
		/// </summary>
		private GameObject donate;
		private GameObject defend;
		private GameObject boss;
		/// <summary>
		/// Pop-up panels that start hidden and are shown only from build page clicks.
		/// </summary>
		private GameObject upGradeUnionPage;
		private GameObject welfarePage;
		
		private GameObject chooseIcon;
		
		/// <summary>
		/// Home page buttons whose visibility depends on the player's position, set in
		/// RefreshHomePage.
		/// </summary>
		private GameObject appList;
		private GameObject disMiss;
		
		/// <summary>
		/// Last highlighted tab button, restored by ShowRightSelect before the new one is marked.
		/// </summary>
		private GameObject oldGo;
		/// <summary>
		/// Last highlighted member row; ShowInsideItemSelect swaps it and OnClick clears it when
		/// the tab changes.
		/// </summary>
		private GameObject oldItemGo;
		private GameObject oldActGo;
		/// <summary>
		/// Icon currently marked in the icon chooser; ConfirmChoose reads its name as the icon ID
		/// to send.
		/// </summary>
		private GameObject oldIconGo;
		
		/// <summary>
		/// Builds only the helper objects; GameObject lookups wait for InitPage because the page
		/// hierarchy is not bound yet.
		/// </summary>
		public UnionManagePage()
		{
			textManager = new UIDataManager ();
			appPage = new AppListViewPage ();
			oldItemGo = null;
			oldIconGo = null;
			oldGo = null;
			oldActGo = null;
		}
		
		public override void InitPage()
		{
			// Must come first: every data.GetUIObject/GetUIElem call below searches the hierarchy
			// registered here.
			data.InitDM (this.gameObject);
			
			// Clips are loaded before any Update* call assigns them to buttons.
			LoadAudioClip ();
			
			homePage = data.GetUIObject ("BG_HomePage");
			buildPage = data.GetUIObject ("BG_BuildPage");
			shopPage = data.GetUIObject ("BG_ShopPage");
			notePage = data.GetUIObject ("BG_NotePage");
			actPage = data.GetUIObject ("BG_ActPage");
			proListPage = data.GetUIObject ("AppListViewPage");
			
			donate = data.GetUIObject ("BuildDonate");
			defend = data.GetUIObject ("BuildDeffence");
			boss = data.GetUIObject ("BuildBoss");
			upGradeUnionPage = data.GetUIObject ("Upgradepage");
			// The upgrade preview and welfare panels start closed and open only from their build
			// page buttons.
			upGradeUnionPage.SetActive (false);
			welfarePage = data.GetUIObject ("WelfarePage");
			welfarePage.SetActive (false);
			
			chooseIcon = data.GetUIObject ("ChooseIcon");
			
			// The applicant list is bound before being hidden so UpdateListView can later fill it
			// whenever the panel is shown.
			appPage.Init (proListPage);
			proListPage.SetActive (false);
			
			homeGrid = data.GetUIElem<UIGrid>("MemGrid");
			shopGrid = data.GetUIElem<UIGrid>("ShopGrid");
			newsLabel = data.GetUIElem<UILabel>("NewsLabel");
			
			// The join label sits under FightSelfBoss; UpdateJoinLabelText writes the countdown
			// into it and sets its sibling Background sprite.
			join = boss.transform.Find("FightSelfBoss/Label").GetComponent<UILabel>();
			appList = data.GetUIObject ("ApplyList");
			disMiss = data.GetUIObject ("DisMiss");
			
			//头像box加监听
			Transform grid =  chooseIcon.transform.Find("Icons");
			// Each child of Icons is an icon button; its name is the icon ID that ConfirmChoose
			// parses, so children must stay named by ID.
			for(int i = 0, imax = grid.childCount ; i < imax ; ++i)
			{
				UIEventListener.Get(grid.GetChild(i).gameObject).onClick = OnIconClick;
			}
			
			// OnClick handles tab switches, member list actions and the icon chooser; it tells the
			// sources apart by GameObject name.
			UIEventListener.Get(appList).onClick = OnClick;
			UIEventListener.Get(disMiss).onClick = OnClick;
			
			UIEventListener.Get(data.GetUIObject ("Close")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject ("Home")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject ("Build")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject ("Shop")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject ("Message")).onClick = OnClick;
			
			UIEventListener.Get(data.GetUIObject ("MyUnionIcon")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject ("ConcelChoose")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject ("ConfirmChoose")).onClick = OnClick;
			
			// Build page buttons go to OnClick4BuildPage, which ignores clicks unless cUnionSelect
			// is 2.
			UIEventListener.Get(data.GetUIObject ("UpGrade")).onClick = OnClick4BuildPage;
			UIEventListener.Get(data.GetUIObject ("Welfare")).onClick = OnClick4BuildPage;		
			UIEventListener.Get(data.GetUIObject ("GetWelfare")).onClick = OnClick4BuildPage;
			UIEventListener.Get(data.GetUIObject ("WFCollider")).onClick = OnClick4BuildPage;
			UIEventListener.Get(data.GetUIObject ("DDecCollider")).onClick = OnClick4BuildPage;
			UIEventListener.Get(data.GetUIObject ("DefendState")).onClick = OnClick4BuildPage;
			
			// Self-boss buttons, rank panel and boss help are dispatched by name in OnClick4SBoss.
			UIEventListener.Get(boss.transform.Find("FightSelfBoss").gameObject).onClick = OnClick4SBoss;
			UIEventListener.Get(data.GetUIObject ("Feed")).onClick = OnClick4SBoss;
			UIEventListener.Get(data.GetUIObject ("SelfBossRank")).onClick = OnClick4SBoss;
			UIEventListener.Get(data.GetUIObject ("CloseRSP")).onClick = OnClick4SBoss;
			UIEventListener.Get(data.GetUIObject ("tishi")).onClick = OnClick4SBoss;
			UIEventListener.Get(data.GetUIObject ("BDecCollider")).onClick = OnClick4SBoss;

			// Each request is sent only if its isSend4* flag shows it has not gone out yet, so
			// reopening the page does not repeat it.
			if(!Singleton<UnionDataReader>.GetInstance().isSend4MemberData)
			{
				NetManager.getInstance().Quest4UnionPlayerData();
			}
			if(!Singleton<UnionDataReader>.GetInstance().isSend4UnionNews)
			{
				NetManager.getInstance().Quest4UnionNews();
			}
			if(!Singleton<UnionDataReader>.GetInstance().isSend4ProData)
			{
				NetManager.getInstance().Quest4UnionProData();
			}
			
			// The page always opens on the home tab: its button is highlighted and cUnionSelect
			// set before Refresh draws it.
			GameObject home = this.gameObject.transform.Find("BG/Home").gameObject;
			ShowRightSelect(home);
			cUnionSelect = 1;
			Refresh();
		}
		
		public override void DestroyPage()
		{
			UnityEngine.Object.Destroy (gameObject);
		}
		
		/// <summary>
		/// Delayed redraw: updates the red notice dots and, on the home tab, the member list, which
		/// is the data most likely to arrive after the tab is drawn.
		/// </summary>
		protected override void UpdateView4Dely()
		{
			RefreshNotice();
			
			if (cUnionSelect == 1)
				RefreshHomePage ();
		}
		
		/// <summary>
		/// Object.Destroy is deferred to the end of the frame, so childCount does not drop until
		/// then; code filling the grid in the same frame still sees the old children.
		/// </summary>
		private void ClearGrid(UIGrid grid)
		{
			for(int i = 0, imax = grid.transform.childCount ; i < imax ; ++i)
			{
				UnityEngine.Object.Destroy(grid.transform.GetChild(i).gameObject);
			}
		}
		
		/// <summary>
		/// Shows the player's count of goods 50009, the same count OnClick4Shop compares with an
		/// item's cost.
		/// </summary>
		public void RefreshRes()
		{
			this.gameObject.transform.Find("UnionInfo/MyPoint").GetComponent<UILabel>().text 
				= Game.GetInstance().mainShape.FindGoodsINResPkg(50009).ToString();
		}
		
		/// <summary>
		/// Fills the header strip above all tabs; returns without change when the union GUID is
		/// empty.
		/// </summary>
		public void RefreshHead()
		{
			UnionData sunion = Singleton<UnionDataReader>.GetInstance().myUnion;
			if(sunion.unionGuid == System.Guid.Empty)
				return;
			// Members are the GUID dictionary plus the separate leader list plus 1 for
			// unionLeader, matching the rows in the home grid; for example 5 + 2 + 1 shows "8/30"
			// when the level limit is 30.
			ushort membercount = (ushort)(Singleton<UnionDataReader>.GetInstance().dicUnionPlayer.Count + 1 + 
				                              Singleton<UnionDataReader>.GetInstance().asUnionLeaderList.Count);
			ushort membermax = Singleton<UnionDataReader>.GetInstance().GetTagUnionLvlData(sunion.level).memberLimit;
			
			Transform t = this.gameObject.transform.Find("UnionInfo");
			t.Find("MemCount").GetComponent<UILabel>().text = membercount + "/" + membermax;
			t.Find("UnionName").GetComponent<UILabel>().text = sunion.unionName;
			t.Find("UnionWealth").GetComponent<UILabel>().text = sunion.unionWealth.ToString();
			t.Find("UnionLevel").GetComponent<UILabel>().text = "LV " +sunion.level;
			t.Find("MyUnionIcon").GetComponent<UISprite>().spriteName = "Head" + sunion.unionIcon.ToString();
			
			// tdIncomeMulti is a multiplier shown as a percentage with two decimals: 1.25 becomes
			// "125.00%".
			t.Find("TDIncomMulti").GetComponent<UILabel>().text 
				= (Singleton<UnionDataReader>.GetInstance().tdIncomeMulti * 100f).ToString("F2") + "%";
		}
		
		/// <summary>
		/// Sets four red dots from reader state: applicants waiting, build tab (welfareState 0 or
		/// donation possible), welfare button (welfareState 0 or 2) and upgrade button.
		/// </summary>
		private void RefreshNotice()
		{
			bool needNotice = false;
			
			if(Singleton<UnionDataReader>.GetInstance().dicProPlayer.Count > 0)
			{
				needNotice = true;
			}
			
			homePage.transform.Find("ApplyList/Notice").gameObject.SetActive(needNotice);
			
			needNotice = false;
			// The build tab dot covers two of the build page's own dots: welfareState 0 and
			// donation being open.
			if(Singleton<UnionDataReader>.GetInstance().welfareState == 0 || 
				Singleton<UnionDataReader>.GetInstance().CanDonateOrNot())
			{
				needNotice = true;
			}
			this.gameObject.transform.Find("BG/Build/Notice").gameObject.SetActive(needNotice);
			
			needNotice = false;
			
			byte getWeflare = Singleton<UnionDataReader>.GetInstance().welfareState;
			if(getWeflare == 0 || getWeflare == 2)
				needNotice = true;
			buildPage.transform.Find("Welfare/Notice").gameObject.SetActive(needNotice);
			
			needNotice = Singleton<UnionDataReader>.GetInstance().CanMyUnionUpGrade();
			buildPage.transform.Find("UpGrade/Notice").gameObject.SetActive(needNotice);
		}
		
		private void LoadAudioClip()
		{
			lingqu = ResourcesManager.GetInstance().Load("Audio/lingqu") as AudioClip;
			cuowuTS = ResourcesManager.GetInstance().Load("Audio/cuowuTS") as AudioClip;
		}

		/// <summary>
		/// Draws only the panel for cUnionSelect; any other value draws nothing but still calls
		/// DelyUpdate.
		/// </summary>
		public void Refresh()
		{
			if (cUnionSelect == 1)
				RefreshHomePage ();
			else if (cUnionSelect == 2) 
			{
				RefreshBuildPage ();
			} 
			else if (cUnionSelect == 3) 
			{
				RefreshShopPage ();
			} 
			else if (cUnionSelect == 4) 
			{
				RefreshNotePage ();
			}
			
			DelyUpdate();
		}

		//刷新主页
		private void RefreshHomePage()
		{
			// Each Refresh* method shows its own panel and hides the other four, so only one panel
			// is ever active after a tab change.
			homePage.SetActive (true);
			buildPage.SetActive (false);
			shopPage.SetActive (false);
			notePage.SetActive (false);
			actPage.SetActive (false);
			
			// Until member data has been requested, the grid is emptied and a request sent; the
			// rows are drawn on a later call, typically through UpdateView4Dely.
			if(!Singleton<UnionDataReader>.GetInstance().isSend4MemberData)
			{
				ClearGrid(homeGrid);
				NetManager.getInstance().Quest4UnionPlayerData();
				return;
			}
			
			UnionPlayerData sPlayer = Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData ();
			
			// Both buttons start hidden; position 2 gets the applicant list, position 1 the
			// applicant list and dismissal, any other position neither.
			appList.SetActive(false);
			disMiss.SetActive(false);
			
			if(sPlayer.position == 2)
			{
				appList.SetActive(true);
			}
			else if(sPlayer.position == 1)
			{
				appList.SetActive(true);
				disMiss.SetActive(true);
			}
			
			// Grid layout: child 0 is unionLeader, then the leader list, then the other members;
			// both fill methods depend on this order.
			FillChairManItem ();
			FillHomeGridOtherItem ();
		}
		
		private void FillChairManItem()
		{
			UnionPlayerData chairMan = Singleton<UnionDataReader>.GetInstance().unionLeader;
			GameObject line = null;
			// Row 0 is reused when present so a redraw keeps rows instead of rebuilding the grid.
			if(homeGrid.transform.childCount > 0)
			{
				line = homeGrid.transform.GetChild(0).gameObject;
			}
			else
			{
				line = ResourcesManager.GetInstance().Load ("UI/Union/UnionMemberItem") as GameObject;
				line = NGUITools.AddChild(homeGrid.gameObject, line);
			}
			// The row name is the member GUID; the Up/Out handlers parse it back from their parent
			// to find the target.
			line.name = chairMan.guid.ToString();
			UIEventListener.Get(line).onClick = ShowInsideItemSelect;
			line.transform.Find("Name").GetComponent<UILabel>().text = chairMan.name;
			line.transform.Find("Level").GetComponent<UILabel>().text = "LV." + chairMan.nLevel.ToString();
			line.transform.Find("DevotePoint").GetComponent<UILabel>().text = chairMan.devotePoint.ToString();
			line.transform.Find("Fight").GetComponent<UILabel>().text = chairMan.fight.ToString();
			// The player's own power comes from the local character rather than the stored member
			// data, so the own row shows the current value.
			if(chairMan.guid == Game.GetInstance().mainShape.ID)
			{
				line.transform.Find("Fight").GetComponent<UILabel>().text = Game.GetInstance().mainShape.GetTotalFight().ToString();
			}
			line.transform.Find("Vip").GetComponent<UISprite>().spriteName = chairMan.vipLv.ToString();
			line.transform.Find("Vip").gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
			string headStr = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(chairMan.wMilitaryRank,chairMan.cSex);
			line.transform.Find("Head").GetComponent<UISprite>().spriteName = headStr;
			// The leader row always uses fixed text 905; other rows use 904 + position in
			// FillHomeSingleLine.
			string position = StringUtil.GetInstance().GetString(14, 905);
			line.transform.Find("Position").GetComponent<UILabel>().text = position;
			
			// The leader's row never gets Up/Out buttons and is the only row with Hawk shown.
			line.transform.Find ("Up").gameObject.SetActive (false);
			line.transform.Find ("Out").gameObject.SetActive (false);
			line.transform.Find ("Hawk").gameObject.SetActive (true);
			
			if(chairMan.guid == Game.GetInstance().mainShape.ID)
			{
				line.transform.Find("BG").gameObject.SetActive(false);
				line.transform.Find("BG_Self").gameObject.SetActive(true);
			}
			else
			{
				line.transform.Find("BG").gameObject.SetActive(true);
				line.transform.Find("BG_Self").gameObject.SetActive(false);
			}
		}
		
		private void FillHomeGridOtherItem()
		{
			List<UnionPlayerData> tmpLeaderList = Singleton<UnionDataReader>.GetInstance().asUnionLeaderList;
			// Leader rows take grid children 1..L; an existing child is reused, otherwise a prefab
			// copy is added.
			for(int i = 0, imax = tmpLeaderList.Count ; i < imax; ++i)
			{ 
				GameObject line = null;
				
				if(i + 1 < homeGrid.transform.childCount)
				{
					line = homeGrid.transform.GetChild(i + 1).gameObject;
				}
				else
				{
					line = ResourcesManager.GetInstance().Load ("UI/Union/UnionMemberItem") as GameObject;
					line = NGUITools.AddChild(homeGrid.gameObject, line);
				}
				line.name = tmpLeaderList[i].guid.ToString();
				FillHomeSingleLine(line, tmpLeaderList[i]);
			}
			
			// Members follow at child index 1 + L + n; with 2 leaders, the third dictionary entry
			// (n = 2) uses child 5.
			Dictionary<Guid, UnionPlayerData> tmpDic = Singleton<UnionDataReader>.GetInstance().dicUnionPlayer;
			int cout = 0;
			foreach(var item in tmpDic)
			{
				GameObject line = null;
				
				if(cout + 1 + tmpLeaderList.Count < homeGrid.transform.childCount)
				{
					line = homeGrid.transform.GetChild(cout + 1 + tmpLeaderList.Count).gameObject;
				}
				else
				{
					line = ResourcesManager.GetInstance().Load ("UI/Union/UnionMemberItem") as GameObject;
					line = NGUITools.AddChild(homeGrid.gameObject, line);
				}
				line.name = item.Key.ToString();
				FillHomeSingleLine(line, item.Value); 
				cout++;
			}
			
			{
				// Children past 1 + L + members are left from a larger list and are destroyed;
				// with L = 2 and 5 members, children 8 and up go.
				for(int i = 1 + tmpLeaderList.Count + tmpDic.Count, imax = homeGrid.transform.childCount ; i < imax ; ++i)
				{
					UnityEngine.Object.Destroy(homeGrid.transform.GetChild(i).gameObject);
				}
				homeGrid.repositionNow = true;
			}
		}
		
		/// <summary>
		/// Fills a non-leader row and chooses which of Up/Out show, and their labels and handlers,
		/// from the viewer's position compared with the row's.
		/// </summary>
		private void FillHomeSingleLine(GameObject line, UnionPlayerData data)
		{
			UIEventListener.Get(line).onClick = ShowInsideItemSelect;
			// The viewer's data is read per row because every button decision below depends on the
			// viewer's position.
			UnionPlayerData sPlayer = Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData ();
			line.transform.Find("Name").GetComponent<UILabel>().text = data.name;
			line.transform.Find("Level").GetComponent<UILabel>().text = "LV." + data.nLevel.ToString();
			line.transform.Find("DevotePoint").GetComponent<UILabel>().text = data.devotePoint.ToString();
			line.transform.Find("Fight").GetComponent<UILabel>().text = data.fight.ToString();
			if(data.guid == Game.GetInstance().mainShape.ID)
			{
				line.transform.Find("Fight").GetComponent<UILabel>().text = Game.GetInstance().mainShape.GetTotalFight().ToString();
			}
			line.transform.Find("Vip").GetComponent<UISprite>().spriteName = data.vipLv.ToString();
			line.transform.Find("Vip").gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
			string headStr = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(data.wMilitaryRank,data.cSex);
			line.transform.Find("Head").GetComponent<UISprite>().spriteName = headStr;
			// Position text is looked up as 904 + position, so position 2 reads text 906 and
			// position 3 reads text 907.
			string position = StringUtil.GetInstance().GetString(14, 904 + data.position);
			line.transform.Find("Position").GetComponent<UILabel>().text = position;
			
			line.transform.Find ("Hawk").gameObject.SetActive (false);
			
			// The viewer's own row uses the BG_Self background instead of BG.
			if(sPlayer.guid == data.guid)
			{
				line.transform.Find("BG").gameObject.SetActive(false);
				line.transform.Find("BG_Self").gameObject.SetActive(true);
			}
			else
			{
				line.transform.Find("BG").gameObject.SetActive(true);
				line.transform.Find("BG_Self").gameObject.SetActive(false);
			}
			
			GameObject up = line.transform.Find("Up").gameObject;
			GameObject outUnion = line.transform.Find("Out").gameObject;
			// Both buttons are reset visible before the switch because rows are reused and may
			// have been hidden in an earlier fill.
			up.SetActive(true);
			outUnion.SetActive(true);
			
			switch(sPlayer.position)
			{
			case 1:
				//团长情况下本人找除了团长之外的人员
				if(data.position == 2)
				{
					string label0 = StringUtil.GetInstance().GetString(14, 909);
					string label1 = StringUtil.GetInstance().GetString(14, 910);
					
					up.transform.Find("Label").GetComponent<UILabel>().text = label1;
					outUnion.transform.Find("Label").GetComponent<UILabel>().text = label0;
					
					UIEventListener.Get(up).onClick = InheritPosition;
					UIEventListener.Get(outUnion).onClick = ChangePlayerPosition;
				}
				else
				{
					string label0 = StringUtil.GetInstance().GetString(14, 912);
					outUnion.transform.Find("Label").GetComponent<UILabel>().text = label0;
					UIEventListener.Get(outUnion).onClick = OnOutUionClick;
					// Promotion is offered only while the leader list holds fewer than 2 entries;
					// at 2 or more the Up button is hidden and its handler removed.
					if(Singleton<UnionDataReader>.GetInstance().asUnionLeaderList.Count >= 2)
					{
						up.SetActive(false);
						UIEventListener.Get(up).onClick = null;
					}
					else
					{
						string label1 = StringUtil.GetInstance().GetString(14, 908);
						up.transform.Find("Label").GetComponent<UILabel>().text = label1;
						UIEventListener.Get(up).onClick = ChangePlayerPosition;
					}
				}
				break;
				
			// Viewer is position 2: Up is never shown; on position 2 rows Out appears only on the
			// viewer's own row, as leave; on any other row Out is kick.
			case 2:
				up.SetActive(false);
				UIEventListener.Get(up).onClick = null;
				if(data.position == 2)
				{
					if(data.guid == sPlayer.guid)
					{
						string label0 = StringUtil.GetInstance().GetString(14, 911);
						outUnion.transform.Find("Label").GetComponent<UILabel>().text = label0;
						UIEventListener.Get(outUnion).onClick = OnOutUionClick;
					}
					else
					{
						outUnion.SetActive(false);
						UIEventListener.Get(outUnion).onClick = null;
					}
				}
				else
				{
					string label1 = StringUtil.GetInstance().GetString(14, 912);
					outUnion.transform.Find("Label").GetComponent<UILabel>().text = label1;
					UIEventListener.Get(outUnion).onClick = OnOutUionClick;
				}
				break;
				
			// Viewer is position 3: only the own row keeps Out, as leave; all other rows show no
			// buttons.
			case 3:
				up.SetActive(false);
				UIEventListener.Get(up).onClick = null;
				if(data.guid == sPlayer.guid)
				{
					string label0 = StringUtil.GetInstance().GetString(14, 911);
					outUnion.transform.Find("Label").GetComponent<UILabel>().text = label0;
					UIEventListener.Get(outUnion).onClick = OnOutUionClick;
				}
				else
				{
					outUnion.SetActive(false);
					UIEventListener.Get(outUnion).onClick = null;
				}
				break;
			}
		}
		
		/// <summary>
		/// Sends a position change for the member whose GUID is the clicked button's parent row
		/// name; the request carries only that GUID.
		/// </summary>
		private void ChangePlayerPosition(GameObject go)
		{
			UnionPlayerData sPlayer = Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData ();
			
			Guid idTagPlayer = new Guid(go.transform.parent.name);
			UnionPlayerData tPlayer = Singleton<UnionDataReader>.GetInstance().GetTagUnionPlayerData(idTagPlayer);
			
			// The row may outlive its member if the list changed after drawing, so the lookup can
			// fail.
			if(tPlayer == null)
			{
				Debug.LogError("在列表里面的GUID为" + idTagPlayer + "的玩家没有在军团成员信息中查找到！");
				return;
			}
			
			// Only the player who is both position 1 or lower and the recorded unionLeader may
			// change positions; other callers are logged and stopped.
			if(sPlayer.position > 1 || sPlayer.guid != Singleton<UnionDataReader>.GetInstance().unionLeader.guid)
			{
				Debug.LogError("出错了！职位编号为" + sPlayer.position + "的玩家居然可以任命或者降职其他成员！");
				Debug.LogError("越权操作的玩家的GUID为:" + sPlayer.guid);
				return;
			}
			
			// Members of the same position cannot act on each other.
			if(sPlayer.position == tPlayer.position)
			{
				Debug.LogError("同级之间不可以进行任命或者降职！");
				Debug.LogError("操作者GUID：" + sPlayer.guid + "\n操作者职位编号：" + sPlayer.position);
				Debug.LogError("被操作者GUID：" + tPlayer.guid + "\n被操作者职位编号：" + tPlayer.position);
				return;
			}
			
			Debug.Log("操作成功！");
			NetManager.getInstance().ChangePlayerPosition(idTagPlayer);
		}
		
		/* @brief:此方法点击传位
	 */
		private void InheritPosition(GameObject go)
		{
			UnionPlayerData sPlayer = Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData ();
			
			Guid idTagPlayer = new Guid(go.transform.parent.name);
			UnionPlayerData tPlayer = Singleton<UnionDataReader>.GetInstance().GetTagUnionPlayerData(idTagPlayer);
			
			if(tPlayer == null)
			{
				Debug.LogError("在列表里面的GUID为" + idTagPlayer + "的玩家没有在军团成员信息中查找到！");
				return;
			}
			
			if(sPlayer.position > 1 || sPlayer.guid != Singleton<UnionDataReader>.GetInstance().unionLeader.guid)
			{
				Debug.LogError("出错了！职位编号为" + sPlayer.position + "的玩家居然要传位给其他成员！");
				Debug.LogError("越权操作的玩家的GUID为:" + sPlayer.guid);
				return;
			}
			
			if(sPlayer.guid == tPlayer.guid)
			{
				Debug.LogError("不可以传位给自己！");
				Debug.LogError("操作者GUID：" + sPlayer.guid + "\n操作者职位编号：" + sPlayer.position);
				Debug.LogError("被操作者GUID：" + tPlayer.guid + "\n被操作者职位编号：" + tPlayer.position);
				return;
			}
			
			// A target at the leader's own position would mean two leaders, so it is refused.
			if(sPlayer.position == tPlayer.position)
			{
				Debug.LogError("怎么可以有两个团长？");
				return;
			}
			
			Debug.Log("操作成功！");
			string content = StringUtil.GetInstance().GetString(14, 934);
			content = string.Format(content, tPlayer.name);
			// The target GUID string goes through the message box as its argument and returns to
			// ImSure2Inherit when confirmed.
			CloverUtils.OpenMsgBox(content, tPlayer.guid.ToString(), ImSure2Inherit);
			
		}

		/// <summary>
		/// Called with the GUID string from the confirmation box; parses it and sends the handover
		/// request.
		/// </summary>
		private void ImSure2Inherit(string guidStr)
		{
			Guid guid = new Guid(guidStr);
			NetManager.getInstance().InheritLeader2Player(guid);
		}
		
		/// <summary>
		/// Handles Out on a member row: refuses when the target is unionLeader, asks to leave when
		/// the target is the viewer, else asks to kick.
		/// </summary>
		private void OnOutUionClick(GameObject go)
		{
			UnionPlayerData sPlayer = Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData ();
			
			Guid idTagPlayer = new Guid(go.transform.parent.name);
			UnionPlayerData tPlayer = Singleton<UnionDataReader>.GetInstance().GetTagUnionPlayerData(idTagPlayer);
			
			if(tPlayer == null)
			{
				Debug.LogError("在列表里面的GUID为" + idTagPlayer + "的玩家没有在军团成员信息中查找到！");
				return;
			}
			
			if(Singleton<UnionDataReader>.GetInstance().unionLeader.guid == idTagPlayer)
			{
				Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 241), null,0,true,0.8f);
				return;
			}
			
			string content ;
			
			if(tPlayer.guid == sPlayer.guid)
			{
				content = StringUtil.GetInstance().GetString(14, 913);
				content = string.Format(content, Singleton<UnionDataReader>.GetInstance().myUnion.unionName);
				
				CloverUtils.OpenMsgBox(content, idTagPlayer.ToString(), Confirm2Out);
				return;
			}
			
			// A lower position number outranks a higher one here, so a target with a number equal
			// to or below the viewer's cannot be kicked.
			if(tPlayer.position <= sPlayer.position)
			{
				Debug.LogError("此操作被禁止，越权操作了");
				Debug.LogError("操作者GUID：" + sPlayer.guid + "\n操作者职位编号：" + sPlayer.position);
				Debug.LogError("被操作者GUID：" + tPlayer.guid + "\n被操作者职位编号：" + tPlayer.position);
				return;
			}
			
			content = StringUtil.GetInstance().GetString(14, 914);
			content = string.Format(content, tPlayer.name);
			CloverUtils.OpenMsgBox(content, idTagPlayer.ToString(), Confirm2Out);
		}
		
		/// <summary>
		/// Confirmation callback for both leaving and kicking; the GUID decides which request goes
		/// out.
		/// </summary>
		private void Confirm2Out(string guid)
		{
			Guid idTagPlayer = new Guid(guid);
			
			UnionPlayerData sPlayer = Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData ();
			
			if(idTagPlayer == sPlayer.guid)
			{
				NetManager.getInstance().ExitUnion();
				// After leaving, canJoinUnion is set false in the reader, which other code may
				// read before letting the player join again.
				Singleton<UnionDataReader>.GetInstance().canJoinUnion = false;
			}
			else
			{
				NetManager.getInstance().KickOutUnion(idTagPlayer);
			}
		}

		//刷新建设界面
		private void RefreshBuildPage()
		{
			homePage.SetActive (false);
			buildPage.SetActive (true);
			shopPage.SetActive (false);
			notePage.SetActive (false);
			actPage.SetActive (false);
			// Defence data is requested once while its flag is unset, but boss info is requested
			// on every visit to this tab.
			if(!Singleton<UnionDataReader>.GetInstance().flag4DefendData)
			{
				NetManager.getInstance().Quest4UnionResDefData();
			}
			
			NetManager.getInstance().Quest4UnionSelfBossInfo();
			//更新界面
			//捐赠信息
			UpdateDonate();
			//防守信息
			UpdateDefend();
			//BossBOSS信息
			UpdateBoss();
			//福利信息
			InitWelfarePage();
		}
		
		//刷新升级面板
		/*
	 * 更新军团升级列表
	 * */
		private void UpdateUnionUpGragePreView()	
		{
			upGradeUnionPage.SetActive (true);
			
			UnionLvData sData = Singleton<UnionDataReader>.GetInstance ().GetSelfUnionLvlData ();
			UnionLvData tData = Singleton<UnionDataReader>.GetInstance ().GetTagUnionLvlData ((ushort)(sData.level + 1));
			
			UnityEngine.Transform grid = upGradeUnionPage.transform.Find("UnionUpGradePreView");
			grid.Find ("CurLevel").GetComponent<UILabel> ().text = sData.level.ToString ();		//自己军团的等级更新
			grid.Find ("CurM_Count").GetComponent<UILabel>().text = sData.memberLimit.ToString ();	//最大成员数更新
			// Substring(1) drops the first character of FormatShow's text before display.
			grid.Find ("CurDefend").GetComponent<UILabel>().text = CloverUtils.FormatShow(sData.defence).Substring(1);		//防守值更新
			
			// No config for level + 1 means no next level, so the next-level fields and the cost
			// are blanked.
			if (tData == null) 
			{
				grid.Find ("NextLevel").GetComponent<UILabel>().text = "";
				grid.Find ("NextM_Count").GetComponent<UILabel>().text = "";
				grid.Find ("NextDefend").GetComponent<UILabel>().text = "";
				grid.Find("UpGradeCost0").GetComponent<UISprite>().spriteName = "";
				grid.Find("UpGradeCost0/Count").GetComponent<UILabel>().text = "";
			}
			else 
			{
				grid.Find ("NextLevel").GetComponent<UILabel>().text = tData.level.ToString ();
				grid.Find ("NextM_Count").GetComponent<UILabel>().text = tData.memberLimit.ToString ();
				grid.Find ("NextDefend").GetComponent<UILabel>().text = CloverUtils.FormatShow(tData.defence).Substring(1);
				// The cost shown is the current level's upgradeCost, the price of moving up from
				// it.
				grid.Find("UpGradeCost0/Count").GetComponent<UILabel>().text 
					= CloverUtils.FormatShow(sData.upgradeCost);
			}
			
			// Listeners are reassigned on each open; onClick assignment replaces any earlier
			// handler.
			UIEventListener.Get (grid.transform.Find ("Yes").gameObject).onClick = OnClick4UpGarade;
			UIEventListener.Get (grid.transform.Find ("No").gameObject).onClick = OnClick4UpGarade;
			UIEventListener.Get (grid.transform.Find ("Back").gameObject).onClick = OnClick4UpGarade;
		}
		
		//刷新捐赠
		private void UpdateDonate()
		{
			UnityEngine.Transform grid = donate.transform.Find("DonateType");
			
			bool donateState = Singleton<UnionDataReader>.GetInstance().CanDonateOrNot();
			donate.transform.Find("Icon/Notice").gameObject.SetActive(donateState);
			float income = Singleton<UnionDataReader>.GetInstance().tdIncomeMulti;
			
			Dictionary<byte, UnionDonateData> tmpData = Singleton<UnionDataReader>.GetInstance().dicDonate;
			int cout = 0;
			foreach(var item in tmpData)
			{
				Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(item.Value.goodsID);
				if(goods == null)
				{
					Debug.LogError("捐赠配置中物品ID为" + item.Value.goodsID + "的物品不存在！");
					continue;
				}
				
				// The slot name is the donation type; OnClick4BuildPage parses it back as a byte
				// to find the donation data.
				grid.GetChild(cout).gameObject.name = item.Value.type.ToString();
				
				// The player's reward is scaled by tdIncomeMulti and truncated: selfPoint 100 at
				// 1.25 shows 125, at 0.8 shows 80.
				grid.GetChild(cout).Find ("GetMe").GetComponent<UILabel>().text = ((uint)(item.Value.selfPoint * income)).ToString();
				grid.GetChild(cout).Find ("GetUnion").GetComponent<UILabel>().text = item.Value.unionPoint.ToString();
				grid.GetChild(cout).Find ("GoodsIcon").GetComponent<UISprite>().spriteName = goods.strImage;
				grid.GetChild(cout).Find ("GoodsIcon/Count").GetComponent<UILabel>().text = item.Value.count.ToString();
				
				// Every slot shares one state: all donate buttons are enabled or all disabled,
				// with the matching sound and sprite.
				if (donateState) 
				{
					grid.GetChild(cout).Find ("Donate").GetComponent<UIPlaySound> ().audioClip = lingqu;
					grid.GetChild(cout).Find ("Donate/Background").GetComponent<UISprite>().spriteName = usable;
					UIEventListener.Get(grid.GetChild(cout).Find ("Donate").gameObject).onClick = OnClick4BuildPage;
				}
				else 
				{
					grid.GetChild(cout).Find ("Donate").GetComponent<UIPlaySound> ().audioClip = cuowuTS;
					grid.GetChild(cout).Find ("Donate/Background").GetComponent<UISprite>().spriteName = unUsable;
					UIEventListener.Get(grid.GetChild(cout).Find ("Donate").gameObject).onClick = null;
				}
				
				cout++;
			}
		}
		
		/// <summary>
		/// Redraws the defence section: state text, repair button, remaining repairs, defence bar
		/// and the next repair's cost and rewards.
		/// </summary>
		public void UpdateDefend()
		{
			UnionData sunion = Singleton<UnionDataReader>.GetInstance().myUnion;
			UnionLvData sldata = Singleton<UnionDataReader>.GetInstance().GetSelfUnionLvlData();
			ushort timelimit = Singleton<QuestManager>.GetInstance().GetUnionMendLimitTime();
			
			// Without level config there is no maximum defence to divide by, so the section is
			// left as it was.
			if(sldata == null)
			{
				Debug.LogError("自己军团等级错误，等级为" + Singleton<UnionDataReader>.GetInstance().myUnion.level + "的配置没有找到！");
				return;
			}
			
			// State text picks one of three strings by whether the multiplier is below, equal to
			// or above 1.
			if(Singleton<UnionDataReader>.GetInstance().tdIncomeMulti < 1)
			{
				defend.transform.Find("DefendState").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14,915);
			}
			else if(Singleton<UnionDataReader>.GetInstance().tdIncomeMulti == 1)
			{
				defend.transform.Find("DefendState").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14,916);
			}
			else
			{
				defend.transform.Find("DefendState").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14,917);
			}
			
			// The repair button is disabled first and enabled only while repairs used are below
			// the limit.
			defend.transform.Find("Mend/Background").GetComponent<UISprite>().spriteName = unUsable;
			UIEventListener.Get(defend.transform.Find("Mend").gameObject).onClick = null;
			
			if(timelimit > Singleton<UnionDataReader>.GetInstance().mendTime)
			{
				defend.transform.Find("Mend/Background").GetComponent<UISprite>().spriteName = usable;
				UIEventListener.Get(defend.transform.Find("Mend").gameObject).onClick = OnClick4BuildPage;
			}
			
			// Remaining repairs are clamped at zero: limit 3 with mendTime 5 gives -2, shown as 0.
			int rt = timelimit - Singleton<UnionDataReader>.GetInstance().mendTime;
			rt = rt >= 0? rt :0;
			
			defend.transform.Find("Slider/Value").GetComponent<UILabel>().text = sunion.unionDefence + "/" + sldata.defence;
			defend.transform.Find("Slider").GetComponent<UISlider>().value = (float)sunion.unionDefence/sldata.defence;
			defend.transform.Find("Times").GetComponent<UILabel>().text = rt.ToString();
			
			UnionDefMendData tmpData = Singleton<UnionDataReader>.GetInstance().GetNextMendTimeData();
			defend.transform.Find("MendCost").GetComponent<UILabel>().text = tmpData.cost.ToString();
			defend.transform.Find("DefUp").GetComponent<UILabel>().text = tmpData.defUpValue.ToString();
			// The reward is scaled by tdIncomeMulti and truncated: 40 points at 1.5 shows 60.
			int donatePoint = (int)((float)tmpData.getDonatePoint * Singleton<UnionDataReader>.GetInstance().tdIncomeMulti);
			defend.transform.Find("GetDonate").GetComponent<UILabel>().text = donatePoint.ToString();
		}
		
		//刷新Boss
		public void UpdateBoss()
		{
			UnityEngine.GameObject feed = boss.transform.Find("Feed").gameObject;
			UILabel feedCost = boss.transform.Find("FeedCost").GetComponent<UILabel>();
			UISlider hp = boss.transform.Find("BossHP").GetComponent<UISlider>();
			UILabel hpValue = hp.transform.Find("Value").GetComponent<UILabel>();
			Transform itemRoot = boss.transform.Find("Item");
			// All award slots are hidden first; only slots matched to an award are shown again.
			for (int i = 0, imax = itemRoot.childCount; i < imax; ++i) 
			{
				itemRoot.transform.GetChild(i).gameObject.SetActive(false);
			}

			ushort bossID = Singleton<UnionDataReader>.GetInstance().selfBossID;
			ArmyData sBoss = Singleton<ArmyDataReader>.GetInstance().GetArmyData(bossID);
			if(sBoss == null)
			{
				Debug.LogError("Boss数据获取错误！没有找到ID为" + bossID + "的Boss数据！");
				return;
			}

			// With no award list the method stops before the boss name, health bar and feed button
			// are updated.
			List<BaseDef.tagDropGoods> awards = Singleton<UnionDataReader>.GetInstance().GetTagBossIDAward(bossID);
			if(awards == null)
			{
				return;
			}

			for(int i =0,imax = awards.Count ; i < imax ; ++i)
			{
				Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(awards[i].nGoodsID);
				if(goods == null)
				{
					Debug.LogError("本地配置中出现了goodsID为" + awards[i].nGoodsID + "的物品找不到，对应的BossID是" + bossID);
					continue;
				}
				// Slots are found by name "Item" + award index, so award i always uses slot Itemi;
				// an award whose goods are missing leaves its slot hidden.
				itemRoot.Find("Item"+i).gameObject.SetActive(true);
				itemRoot.Find("Item"+i).GetComponent<UISprite>().spriteName = goods.strImage;
				itemRoot.Find("Item" + i).GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(awards[i].nCount);
				// The count label's name is the goods ID, which CloverUtils.OnClick4Item can read
				// from the clicked item.
				itemRoot.Find("Item"+i).GetChild(0).gameObject.name = awards[i].nGoodsID.ToString();
				UIEventListener.Get(itemRoot.Find("Item"+i).gameObject).onClick = CloverUtils.OnClick4Item;
			}

			boss.transform.Find("BossType").GetComponent<UILabel>().text = sBoss.strName;

			//如果状态不是在战斗中刷新Boss的自身状态
			if(Singleton<UnionDataReader>.GetInstance().sBossState != 0)
			{
				feed.SetActive(false);
				boss.transform.Find("FightSelfBoss").gameObject.SetActive(true);
				// Fill is current HP over base HP: 3000 of 12000 gives 0.25.
				hp.value = Singleton<UnionDataReader>.GetInstance().sBossHp / (float)sBoss.dwBaseHp;
				hpValue.text = CloverUtils.FormatShow(Singleton<UnionDataReader>.GetInstance().sBossHp).Substring(1) 
					+ "/" + CloverUtils.FormatShow(sBoss.dwBaseHp).Substring(1);

			}
			else
			{
				feed.SetActive(true);
				boss.transform.Find("FightSelfBoss").gameObject.SetActive(false);
				// In the feed view the bar is drawn full at base HP.
				hp.value = 1;
				hpValue.text = CloverUtils.FormatShow(sBoss.dwBaseHp).Substring(1) + "/" + CloverUtils.FormatShow(sBoss.dwBaseHp).Substring(1);
			}

			//刷新喂养面板
			{
				if(Singleton<UnionDataReader>.GetInstance().CanFeedSelfBoss())
				{
					// Feed cost text is updated only when feeding is possible; otherwise the label
					// keeps its last value and only the sprite changes.
					feedCost.text = CloverUtils.FormatShow(Singleton<UnionDataReader>.GetInstance().feedCost);
					
					feed.transform.Find("Background").GetComponent<UISprite>().spriteName = usable;
				}
				else
				{
					feed.transform.Find("Background").GetComponent<UISprite>().spriteName = unUsable;
				}
			}
		}
		
		//军团福利界面
		private void InitWelfarePage()
		{
			UnityEngine.Transform grid = welfarePage.transform.Find("Items");
			// Slots are cleared first so a shorter list or a missing item leaves blanks, not data
			// from a previous draw.
			for(int i = 0; i < 3; i++)
			{
				grid.GetChild(i).Find("Icon").GetComponent<UISprite>().spriteName = "";
				grid.GetChild(i).Find("Count").GetComponent<UILabel>().text = "";
			}
			
			List<BaseDef.tagDropGoods> welFareItem = Singleton<UnionDataReader>.GetInstance().GetMyUnionTdWelfare();
			if(welFareItem == null)
			{
				Debug.LogError("没有读取到等级为" + Singleton<UnionDataReader>.GetInstance().myUnion.level + "的福利配置！");
				return;
			}
			
			byte getState = Singleton<UnionDataReader>.GetInstance().welfareState;
			// States 1 and 3 mark welfare unavailable; GetWelfare click uses the same test to
			// refuse the claim.
			if(getState == 1 || getState == 3)
			{
				welfarePage.transform.Find("GetWelfare/Background").GetComponent<UISprite>().spriteName = unAvalible;
			}
			else
			{
				welfarePage.transform.Find("GetWelfare/Background").GetComponent<UISprite>().spriteName = avalible;
			}
			
			float income = Singleton<UnionDataReader>.GetInstance().tdIncomeMulti;
			
			for(int i = 0, imax = welFareItem.Count ; i < imax ; ++i)
			{
				// Only three slots exist, so items after the third are not drawn.
				if(i > 2)
					return;
				Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(welFareItem[i].nGoodsID);
				if(goods == null)
				{
					Debug.LogError("军团福利配置中等级为" + i + "的军团福利物品出现了一个ID为" + welFareItem[i].nGoodsID + "的物品找不到！");
					continue;
				}
				grid.GetChild(i).Find("Icon").GetComponent<UISprite>().spriteName = goods.strImage;
				uint count = welFareItem[i].nCount;
				// Only goods 50009 is scaled by the income multiplier: 200 at 1.1 shows 220.
				if(welFareItem[i].nGoodsID == 50009)
				{
					count = (uint)((float)count * income);
				}
				grid.GetChild(i).Find("Count").GetComponent<UILabel>().text = CloverUtils.FormatShow(count);
			}
		}
		
		/// <summary>
		/// Called every frame from Update on the build tab so the boss countdown keeps running.
		/// </summary>
		private void UpdateJoinLabelText()
		{
			//Button 是创建还是好进入
			string joinString = StringUtil.GetInstance ().GetString (14, 918);
			
			//如果守护军团状态不是结束的情况下更新按钮的状态、
			if(Singleton<UnionDataReader>.GetInstance().sBossState != 0)
			{
				UIEventListener.Get(boss.transform.Find("FightSelfBoss").gameObject).onClick = OnClick4SBoss;
				join.transform.parent.Find("Background").GetComponent<UISprite>().spriteName = usable;
				
				// While the boss is active and its revive time is still ahead of server time, the
				// label shows the remaining time: 1 h 2 min 3 s becomes "01:02:03"; otherwise the
				// fixed text is kept.
				System.TimeSpan left = Singleton<UnionDataReader>.GetInstance ().bossRelifeTime - Game.GetInstance ().GetServerTime ();
				if (left > new System.TimeSpan (0)) 
				{
					joinString = left.Hours.ToString ("D2") + ":" + left.Minutes.ToString ("D2") + ":" + left.Seconds.ToString ("D2");
				}
			}
			else
			{
				// When sBossState is 0 the fight button loses its handler and looks disabled.
				UIEventListener.Get(boss.transform.Find("FightSelfBoss").gameObject).onClick = null;
				join.transform.parent.Find("Background").GetComponent<UISprite>().spriteName = unUsable;
			}
			
			join.text = joinString;
		}
		
		/// <summary>
		/// Entry point for redrawing the rank panel, which also opens it.
		/// </summary>
		public void UpdateRankShow()
		{
			SetRankShow(true);
		}
		
		/// <summary>
		/// Shows or hides the boss rank panel; when shown, entry 0 of personSelfBRList fills the
		/// player's own rank and entries 1 onward fill the list.
		/// </summary>
		private void SetRankShow(bool isShow)
		{
			GameObject rankPanel = data.GetUIObject("RankShowPage");
			rankPanel.SetActive(isShow);
			
			if(isShow)
			{
				UIGrid grid = rankPanel.transform.Find("RankListView/Grid").GetComponent<UIGrid>();
				List<PersonRankData> tmpList = Singleton<UnionDataReader>.GetInstance().personSelfBRList;
				// An empty list leaves the panel open with old content, since entry 0 is needed
				// for the header.
				if(tmpList.Count < 1)
				{
					return;
				}
				
				rankPanel.transform.Find("MyRank").GetComponent<UILabel>().text = tmpList[0].rank.ToString();
				rankPanel.transform.Find("MyHurt").GetComponent<UILabel>().text = tmpList[0].hurt.ToString();
				// count ends as the number of rows in use, capped at 16: 21 entries stop at i =
				// 17, so count is 16 and rows 0 to 15 are filled.
				int count = tmpList.Count - 1;
				for(int i = 1, imax = tmpList.Count ; i < imax ; ++i)
				{
					if(i > 16)
					{
						count = 16;
						break;
					}
					GameObject line = null;
					// List entry i uses grid child i - 1 because entry 0 is the player's own
					// header, not a row.
					if(i - 1 < grid.transform.childCount)
					{
						line = grid.transform.GetChild(i - 1).gameObject;
					}
					else
					{
						line = ResourcesManager.GetInstance().Load ("UI/Union/SelfBossRankItem") as GameObject;
						textManager.InitText(line);
						line = NGUITools.AddChild(grid.gameObject, line);
					}
					line.name = tmpList[i].name;
					FillRankSingleItem(line, tmpList[i]);
				}
				
				// Rows from count upward are left from a longer list and are destroyed.
				for(int i = count ; i < grid.transform.childCount ; ++i)
				{
					UnityEngine.Object.Destroy(grid.transform.GetChild(i).gameObject);
				}
				grid.repositionNow = true;
			}
		}
		
		private void FillRankSingleItem(GameObject line, PersonRankData data)
		{
			line.transform.Find("Name").GetComponent<UILabel>().text = data.name;
			line.transform.Find("Vip").GetComponent<UISprite>().spriteName = data.vipLv.ToString();
			line.transform.Find("Vip").gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
			// Ranks 1 to 3 show a sprite named 32 + rank (33, 34, 35) and empty text; rank 4 and
			// up show "No." plus the number.
			if(data.rank < 4)
			{
				line.transform.Find("RankNum").GetComponent<UILabel>().text = "";
				line.transform.Find("RankNum/Top3").gameObject.SetActive(true);
				line.transform.Find("RankNum/Top3").GetComponent<UISprite>().spriteName = (32 + data.rank).ToString();
			}
			else
			{
				line.transform.Find("RankNum").GetComponent<UILabel>().text = "No." + data.rank.ToString();
				line.transform.Find("RankNum/Top3").gameObject.SetActive(false);
			}
			line.transform.Find("Hurt").GetComponent<UILabel>().text = data.hurt.ToString();
			string headStr = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(data.wMinlitaryRank,data.cSex);
			line.transform.Find("HeadIcon").GetComponent<UISprite>().spriteName = headStr;
			
			// The player's own row is found by name match, not by GUID, since rank data is
			// compared only by name here.
			if (data.name == Game.GetInstance().mainShape.name) 
			{
				line.transform.Find("SelfTexture").gameObject.SetActive(true);
			}
			else 
			{
				line.transform.Find("SelfTexture").gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Dispatches self-boss clicks by name: feeding, opening or closing the rank panel,
		/// starting the fight and the help pop-up.
		/// </summary>
		private void OnClick4SBoss(GameObject go)
		{
			if("Feed" == go.name)
			{
				// The count of goods 50003 is checked against feedCost before anything is sent;
				// too few opens the charge prompt.
				uint playerDiamond = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
				if(playerDiamond < Singleton<UnionDataReader>.GetInstance().feedCost)
				{
					CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11,7),this.gameObject.transform.parent.name, CloverUtils.Go2Charge);
					return;
				}
				
				if(!Singleton<UnionDataReader>.GetInstance().CanFeedSelfBoss())
				{
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,237)
					                            , null,0,true,0.8f);
					return;
				}
				
				NetManager.getInstance().UnionSBossFeed();
				// The spend is recorded through PurchasDiamond right after the feed request goes
				// out.
				CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Union_Feed,Singleton<UnionDataReader>.GetInstance().feedCost,1);
			}
			else if("SelfBossRank" == go.name)
			{
				// The rank panel opens at once with current data; the rank request goes out only
				// if not sent before, and UpdateRankShow can redraw later.
				if(!Singleton<UnionDataReader>.GetInstance().flag4PrivateRankData)
				{
					NetManager.getInstance().Quest4UnionSelfBossRank();
				}
				
				SetRankShow(true);
			}
			else if("CloseRSP" == go.name)
			{
				SetRankShow(false);
			}
			else if("FightSelfBoss" == go.name)
			{
				// Only state 1 can be fought; the parent UnionPage is locked (canOprate false) and
				// gets the new troop, and this page hides; Close on this page sets canOprate back
				// to true.
				if(Singleton<UnionDataReader>.GetInstance().sBossState == 1)
				{
					UnionPage unionPage = this.gameObject.transform.parent.GetComponent<UnionPage> ();
					unionPage.canOprate = false;
					unionPage.troop = Singleton<War3>.GetInstance().AddMainTroop();
					Singleton<War3>.GetInstance().Go2FightSelfBoss(unionPage.troop,3);		
					this.gameObject.SetActive(false);
				}
				else
				{
					Debug.Log("没有开始的Boss是不能打的");
				}
			}
			else if("tishi" == go.name)
			{
				buildPage.transform.Find("Other/BossDec").gameObject.SetActive(true);
			}
			else if("BDecCollider" == go.name)
			{
				buildPage.transform.Find("Other/BossDec").gameObject.SetActive(false);
			}
		}
		
		//点击升级面板按钮
		private void OnClick4UpGarade(GameObject go)
		{
			if("Yes" == go.name)
			{
				if(!Singleton<UnionDataReader>.GetInstance().CanMyUnionUpGrade())
				{
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,235),null,0,true,0.8f);
					return;
				}

				NetManager.getInstance().UpGradeUnion();
				upGradeUnionPage.SetActive(false);
			}
			else if("No" == go.name || "Back" == go.name)
			{
				upGradeUnionPage.SetActive(false);
			}
			
			
		}
		
		/// <summary>
		/// Build page clicks are ignored unless the build tab is the current one, since these
		/// buttons are wired once in InitPage regardless of tab.
		/// </summary>
		private void OnClick4BuildPage(GameObject go)
		{
			if(cUnionSelect != 2)
			{
				return;
			}
			
			if("Donate" == go.name)
			{
				// The parent slot was named with the donation type in UpdateDonate.
				byte type = byte.Parse(go.transform.parent.name);
				UnionDonateData donateData = Singleton<UnionDataReader>.GetInstance().GetTagUnionDonateData(type);
				if(donateData == null)
				{
					Debug.LogError("类型为" + type + "的捐赠类型没有在捐赠字典中找到！");
					return;
				}
				
				// Goods 50000 and 50003 are checked against the player's stock before sending;
				// other goods IDs are sent without a local check.
				if(donateData.goodsID == 50000)
				{
					uint family = Game.GetInstance().mainShape.FindGoodsINResPkg(50000);
					if(family < donateData.count)
					{
						Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,60)
						                            , null,0,true,0.8f);
						return;
					}
				}
				else if(donateData.goodsID == 50003)
				{
					uint diamond = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
					if(diamond < donateData.count)
					{
						CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11,7),this.gameObject.transform.parent.name, CloverUtils.Go2Charge);
						return;
					}
				}
				
				
				NetManager.getInstance().Donate2Union(type);
				// Only donations in goods 50003 are also recorded through PurchasDiamond, after
				// the request.
				if(donateData.goodsID == 50003)
				{
					CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Union_Donate,(int)donateData.count,1,type.ToString());
				}
			}
			else if("Mend" == go.name)
			{
				//补防需要数量
				uint diamond = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
				// Repair cost is the next repair's cost from GetNextMendTimeData; the spend is
				// recorded before the request goes out.
				if(diamond < Singleton<UnionDataReader>.GetInstance().GetNextMendTimeData().cost)
				{
					CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11,7),this.gameObject.transform.parent.name, CloverUtils.Go2Charge);
					return;
				}
				
				CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Union_Mend,(int)Singleton<UnionDataReader>.GetInstance().GetNextMendTimeData().cost);
				NetManager.getInstance().MendUnionDefend();
			}
			else if("UpGrade" == go.name)
			{
				// Only positions 1 and 2 may open the upgrade preview; higher numbers get a tip.
				if(Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData().position > 2)
				{
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,225)
					                            , null,0,true,0.8f);
					return;
				}
				UpdateUnionUpGragePreView ();
			}
			else if("Welfare" == go.name)
			{
				welfarePage.SetActive(true);
			}
			else if("GetWelfare" == go.name)
			{
				byte getstate = Singleton<UnionDataReader>.GetInstance().welfareState;
				// Same unavailable test as InitWelfarePage; the panel closes whether or not the
				// claim goes out.
				if(getstate == 1 || getstate == 3)
				{
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,228)
					                            , null,0,true,0.8f);
					welfarePage.SetActive(false);
					return;
				}
				
				NetManager.getInstance().GetUnionWelfare(1);
				welfarePage.SetActive(false);
			}
			else if("WFCollider" == go.name)
			{
				welfarePage.SetActive(false);
			}
			else if("DefendState" == go.name)
			{
				buildPage.transform.Find("Other/DefendDec").gameObject.SetActive(true);
			}
			else if("DDecCollider" == go.name)
			{
				buildPage.transform.Find("Other/DefendDec").gameObject.SetActive(false);
			}
			
		}
		
		//刷新商店窗口
		private void RefreshShopPage()
		{
			shopPage.SetActive (true);
			homePage.SetActive (false);
			buildPage.SetActive (false);
			notePage.SetActive (false);
			actPage.SetActive (false);

			RefreshRes();
			
			if(shopGrid.transform.childCount > 0)
			{
				return;
			}
			
			// Later stock changes reach the grid through UpdateShopItem, not by rebuilding.
			List<UnionShopData> shopList = Singleton<UnionDataReader>.GetInstance().shopList;
			if(shopList.Count < 1)
			{
				Debug.LogError("军团商店的数据没有读取到！");
				return;
			}
			
			
			for(int index = 0 , max = shopList.Count ; index < max ; ++index)
			{
				GameObject line = null;
				// Each row prefab holds four slots: index 0 creates row 0, index 1 to 3 reuse it,
				// index 4 creates row 1, and so on.
				if(index%4 == 0)
				{
					line = ResourcesManager.GetInstance ().Load ("UI/Union/UnionShopItem") as GameObject;
					textManager.InitText(line);
					line = NGUITools.AddChild(shopGrid.gameObject, line);
					// All slots of a new row start hidden, so a last row with fewer than four
					// items shows only the filled ones.
					for(int i = 0 ; i < line.transform.childCount ; ++i)
					{
						line.transform.GetChild(i).gameObject.SetActive(false);
					}
				}
				else
				{
					// The row added for index - index % 4 is found as child index / 4; this holds
					// only while rows are added in order.
					line = this.shopGrid.transform.GetChild(index / 4 ).gameObject;
				}
				
				FillShopSingleLine(line, shopList[index],index);	
			}
			
			shopGrid.repositionNow = true;
		}
		
	/* @brief: 刷新商店里面的每个条
	 */
		private void FillShopSingleLine(GameObject line, UnionShopData data, int index)
		{
			Goods goods = Singleton<GoodsReader>.GetInstance ().FindGoods (data.goodsID);
			if(goods == null)
			{
				Debug.LogError("军团商店配置中物品ID为" + data.goodsID + "的物品找不到！");
				
				return;
			}
			
			Transform tShow = line.transform.GetChild (index % 4);
			tShow.gameObject.SetActive (true);
			// The slot name is the 1-based item number, which OnClick4Shop parses as rowNum.
			tShow.gameObject.name = (index + 1).ToString ();
			
			tShow.Find ("Icon").GetComponent<UISprite>().spriteName = goods.strImage;
			tShow.Find ("Icon").GetChild (0).GetComponent<UILabel> ().text = data.count.ToString ();
			tShow.Find ("Icon").GetChild (0).gameObject.name = goods.dwIndex.ToString ();
			UIEventListener.Get (tShow.Find ("Icon").gameObject).onClick = CloverUtils.OnClick4Item;
			
			tShow.Find ("Name").GetComponent<UILabel>().text = goods.strName;
			tShow.Find ("Point").GetComponent<UILabel>().text = data.cost.ToString ();
			// The exchange button starts enabled; the level check and then the times check below
			// may disable it.
			tShow.Find ("Exchange/Background").GetComponent<UISprite>().spriteName = usable;
			UIEventListener.Get (tShow.Find ("Exchange").gameObject).onClick = OnClick4Shop;
			tShow.Find ("Exchange").GetComponent<UIPlaySound> ().audioClip = lingqu;
			
			// Below the required union level the slot shows the level needed instead of remaining
			// times.
			if (Singleton<UnionDataReader>.GetInstance ().myUnion.level < data.UnionLvLimit) 
			{
				tShow.Find ("Unable").gameObject.SetActive (true);
				tShow.Find ("NeedLv").gameObject.SetActive (true);
				tShow.Find ("Times").gameObject.SetActive (false);
				tShow.Find ("NeedLv").GetComponent<UILabel> ().text = data.UnionLvLimit.ToString ();
				tShow.Find ("Exchange/Background").GetComponent<UISprite>().spriteName = unUsable;
				tShow.Find ("Exchange").GetComponent<UIPlaySound> ().audioClip = cuowuTS;
				UIEventListener.Get (tShow.Find ("Exchange").gameObject).onClick = null;
			}
			else
			{
				tShow.Find ("Unable").gameObject.SetActive (false);
				tShow.Find ("NeedLv").gameObject.SetActive (false);
				tShow.Find ("Times").gameObject.SetActive (true);
				tShow.Find ("Times").GetComponent<UILabel> ().text = data.times.ToString ();
				// Description text is chosen as 502 - isRefresh, so the flag selects between two
				// adjacent strings.
				string dec = StringUtil.GetInstance().GetString(14,502 - data.isRefresh);
				tShow.Find ("Times/TimeDec").GetComponent<UILabel>().text = dec;
			}
			
			// Zero remaining times disables exchange even when the level is met.
			if (data.times < 1) 
			{
				tShow.Find ("Exchange/Background").GetComponent<UISprite>().spriteName = unUsable;
				tShow.Find ("Exchange").GetComponent<UIPlaySound> ().audioClip = cuowuTS;
				UIEventListener.Get (tShow.Find ("Exchange").gameObject).onClick = null;
			}
		}
		
	/* @breif: 此方法用于点击商店的物品
	 */
		public void OnClick4Shop(GameObject go)
		{
			// The parent slot name set in FillShopSingleLine is parsed as a byte and used as the
			// lookup key.
			byte rowNum = byte.Parse (go.transform.parent.name);
			UnionShopData usData = Singleton<UnionDataReader>.GetInstance ().GetTagShopItemData (rowNum);
			if(usData == null)
			{
				Debug.LogError("行号为" + rowNum + "的物品没有找到，查看是不是刷新错误了？");
				return;
			}
			
			if(Game.GetInstance().mainShape.FindGoodsINResPkg(50009) < usData.cost)
			{
				Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,226)
				                            , null,0,true,0.8f);
				return;
			}
			
			NetManager.getInstance().UnionShopping (usData.rowNum);
		}
		
		/// <summary>
		/// Updates one slot after a purchase: rowNum / 4 picks the row and rowNum % 4 the slot, so
		/// rowNum 5 is row 1, slot 1.
		/// </summary>
		public void UpdateShopItem(byte rowNum, ushort times)
		{
			Transform t = shopGrid.transform.GetChild (rowNum / 4).GetChild (rowNum % 4);
            
			t.Find ("Times").GetComponent<UILabel>().text = times.ToString();
			// At zero times the button is disabled; its sound is left unchanged.
			if (times < 1) 
			{
				t.Find ("Exchange/Background").GetComponent<UISprite>().spriteName = unUsable;
				UIEventListener.Get (t.Find ("Exchange").gameObject).onClick = null;
			}
			RefreshRes();
			
			return;
		}
		
		//刷新留言窗口
		private void RefreshNotePage()
		{
			homePage.SetActive (false);
			buildPage.SetActive (false);
			shopPage.SetActive (false);
			notePage.SetActive (true);
			actPage.SetActive (false);
			
			newsLabel.text = "";
			
			List<BaseDef.tagUnionNews> tmpData = Singleton<UnionDataReader>.GetInstance().newsList;
			
			for(int i = 0, imax = tmpData.Count ; i < imax ; ++i)
			{
				DateTime tmpTime = CloverUtils.CPlusTime2CSharp(tmpData[i].time);
				// NGUI color tags set the timestamp and body colors; the date shows as month/day
				// hour:minute with two digits each.
				string music = "[00fffe]["+tmpTime.Month.ToString("D2")+"/"+tmpTime.Day.ToString("D2")+" "+tmpTime.Hour.ToString("D2")+":"+tmpTime.Minute.ToString("D2")+"]" + "\n" + 
					           "[ffffff]" + tmpData[i].text + "\n\n";
				newsLabel.text += music;
			}
			
			// The collider is resized to the new text so the long label can still be dragged to
			// scroll.
			newsLabel.autoResizeBoxCollider = true;
			newsLabel.ResizeCollider();
		}
		
		//刷新重要事件窗口
		private void RefreshActPage()
		{
			homePage.SetActive (false);
			buildPage.SetActive (false);
			shopPage.SetActive (false);
			notePage.SetActive (false);
			actPage.SetActive (true);
		}
		
		//头像选择框
		private void OnIconClick(GameObject go)
		{
			
			if(oldIconGo != null)
			{
				oldIconGo.transform.Find("Selected").gameObject.SetActive(false);
			}
			
			go.transform.Find("Selected").gameObject.SetActive(true);
			go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
			
			oldIconGo = go;
		}
		
		/// <summary>
		/// Redraws the applicant list only while it is open, and always triggers the delayed update
		/// so notice dots follow.
		/// </summary>
		public void UpdateAppListView()
		{
			if(proListPage.activeSelf)
			{
				appPage.UpdateListView();
			}
			DelyUpdate();
		}
		
		/// <summary>
		/// Keeps one highlighted tab by switching the previous tab's background sprite back before
		/// marking the new one.
		/// </summary>
		private void ShowRightSelect(GameObject go)
		{
			if (oldGo != null) {
				oldGo.transform.Find ("Background").GetComponent<UISprite>().spriteName = "22";
			}
			
			go.transform.Find ("Background").GetComponent<UISprite>().spriteName = "21";
			
			oldGo = go;
		}
		
		//内容选择
		private void ShowInsideItemSelect (GameObject go)
		{
			if (oldItemGo != null) 
			{
				oldItemGo.transform.Find("Selected").gameObject.SetActive(false);
			}
			
			go.transform.Find("Selected").gameObject.SetActive(true);
			go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
			
			oldItemGo = go;
		}
		
		/// <summary>
		/// Lets other code click a named object on this page through the same OnClick path a real
		/// click takes.
		/// </summary>
		public void AutoClick(string objName)
		{
			GameObject go = data.GetUIObject (objName);
			if(go)
				OnClick(go);
			else
				Debug.LogError(this.gameObject.name+"没有名称为"+objName+"的物体!");
		}
		
		/// <summary>
		/// Handles tab buttons, closing, applicant list, dismissal and the icon chooser; after any
		/// of them, a changed tab is stored and redrawn.
		/// </summary>
		void OnClick(GameObject go)
		{
			if("Close" == go.name)
			{
				// Closing unlocks and refreshes the parent UnionPage before hiding this page.
				this.gameObject.transform.parent.GetComponent<UnionPage>().canOprate = true;
				this.gameObject.transform.parent.GetComponent<UnionPage>().Refresh();
				this.gameObject.SetActive(false);
			}
			else if("ApplyList" == go.name)
			{
				// Only positions 1 and 2 may open the applicant list.
				if(Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData().position > 2)
				{
					return;
				}
				
				if(!Singleton<UnionDataReader>.GetInstance().isSend4ProData)
				{
					NetManager.getInstance().Quest4UnionProData();
				}
				
				proListPage.SetActive(true);
				appPage.UpdateListView();
				
				// Opening the list clears short-info entries of type 1 held by Game.
				Game.GetInstance().DeleteTagTypeShortInfo(1);
			}
			else if("DisMiss" == go.name)//解散军团
			{
				// Only position 1 may dismiss; CanDismissUnion can still refuse, and then only an
				// OK box is shown.
				if(Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData().position > 1)
				{
					return;
				}
				
				if(!Singleton<UnionDataReader>.GetInstance().CanDismissUnion())
				{
					CloverUtils.OpenMessageBox(StringUtil.GetInstance().GetString(14, 935), BaseDef.MSGBOX_TYPE.MSG_OK, null, null);
					return;
				}
				
				string content = StringUtil.GetInstance().GetString(14, 904);
				content = string.Format(content, Singleton<UnionDataReader>.GetInstance().myUnion.unionName);
				CloverUtils.OpenMessageBox(content, BaseDef.MSGBOX_TYPE.NORMAL,Confirm2DisMissUnion, null);
			}
			else if("MyUnionIcon" == go.name)//头像
			{
				// Only position 1 may change the union icon; the chooser opens with the current
				// icon, found by its ID name, already marked.
				if(Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData().position != 1)
				{
					return;
				}
				
				chooseIcon.SetActive(true);
				//设置默认图片
				oldIconGo = chooseIcon.transform.Find("Icons/" + Singleton<UnionDataReader>.GetInstance().myUnion.unionIcon).gameObject;
				oldIconGo.transform.Find("Selected").gameObject.SetActive(true);
			}
			else if("ConcelChoose" == go.name)
			{
				// Cancel removes the highlight and closes the chooser without sending anything.
				if(oldIconGo != null)
				{
					oldIconGo.transform.Find("Selected").gameObject.SetActive(false);
				}
				
				chooseIcon.SetActive(false);
			}
			else if("ConfirmChoose" == go.name)
			{
				ushort iconID = ushort.Parse(oldIconGo.name);
				if(oldIconGo == null)
				{
					return;
				}
				
				// Choosing the current icon closes the chooser, but the change request is still
				// sent.
				if(iconID == Singleton<UnionDataReader>.GetInstance().myUnion.unionIcon)
				{
					chooseIcon.SetActive(false);
				}
				
				NetManager.getInstance().ChangeUnionIcon(iconID);
				chooseIcon.SetActive(false);
			}
			else if("Home" == go.name)
			{
				// Tab buttons only set cUnionSelect and the highlight; the redraw happens in the
				// shared check below.
				cUnionSelect = 1;
				ShowRightSelect(go);
			}
			else if("Build" == go.name)
			{
				cUnionSelect = 2;
				ShowRightSelect(go);
			}
			else if("Shop" == go.name)
			{
				cUnionSelect = 3;
				ShowRightSelect(go);
			}
			else if("Message" == go.name)
			{
				cUnionSelect = 4;
				ShowRightSelect(go);
			}
			
			// UIFactory.cUnionPage stores the last drawn tab, so clicking the open tab again (or a
			// non-tab button) causes no redraw.
			if(cUnionSelect != UIFactory.cUnionPage)
			{
				UIFactory.cUnionPage = cUnionSelect;
				if(oldItemGo != null)
				{
					oldItemGo.transform.Find("Selected").gameObject.SetActive(false);
					oldItemGo = null;
				}
				Refresh();
			}
		}
		
		/// <summary>
		/// Confirmation callback from the dismissal box; sends the dismissal request.
		/// </summary>
		private void Confirm2DisMissUnion()
		{
			NetManager.getInstance().Confirm2DismissUnion();
		}
		
		/// <summary>
		/// Calls the base Update first, then on the build tab refreshes the boss join label every
		/// frame to keep its countdown current.
		/// </summary>
		private void Update()
		{
			base.Update();
			
			if(this.cUnionSelect == 2)
			{
				UpdateJoinLabelText();
			}
		}
		
	}
}
