/*
 * Runs the leaderboard window, with one tab per ranking type and the active type kept in
 * UIFactory.cRankPage. InitPage binds widgets, wires the Back, Reward and tab buttons, sends a
 * rank request for the current type and calls Refresh. A tab click that selects a new type stores
 * it, requests that ranking and refreshes. Refresh copies the cached ranking from DBACostReader
 * into either the union grid or the normal grid, reusing rows. Clicking a row highlights it, and
 * clicking a head icon registers that player's info with PVPDataReader.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
	/// <summary>
	/// 排行榜相关界面
	/// </summary>
	public class RankPage : UIPage
	{
		/// <summary>
		/// Four column header labels, Row1 to Row4, whose text Refresh sets for each ranking type.
		/// </summary>
		UILabel[] row = new UILabel[4];
		private UIGrid normalGrid;
		private UIGrid unionGrid;
		private UIGrid typeGrid;
		public  UIScrollBar scroll;
		GameObject rewardBtn;
		private GameObject rankReward;
		private RankRewardPage rankRewardPage;
		/// <summary>
		/// Type last shown by Refresh, which the Reward button reads; the local of the same name in
		/// OnClick shadows it.
		/// </summary>
		private BaseDef.eRankType rankType;
		//存放每一排的名字
		private List<string> listSelect = new List<string>();
        /// <summary>
        /// When set, Back re-activates this object instead of the main UI.
        /// </summary>
        public GameObject parent;

		public override void InitPage()
		{
            data.InitDM(gameObject);
			data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);
            
            normalGrid = data.GetUIElem<UIGrid>("Grid0");
            unionGrid = data.GetUIElem<UIGrid>("Grid2");
            typeGrid = data.GetUIElem<UIGrid>("Grid1");
            scroll = data.GetUIElem<UIScrollBar>("ScrollBar1");
            UIEventListener listener = UIEventListener.Get(data.GetUIObject("Back"));
			listener.onClick = OnClick;

			rewardBtn = data.GetUIObject("Reward");
			UIEventListener listenerReward = UIEventListener.Get(data.GetUIObject("Reward"));
			listenerReward.onClick = OnClick;
			rankRewardPage = new RankRewardPage();
			// The reward panel is a child of this page, hidden until Reward is clicked, and is
			// driven by rankRewardPage.
			rankReward = gameObject.transform.Find("RankRewardPage").gameObject;
			rankReward.SetActive(false);

			// Each tab child's name must match an eRankType member name for OnClick to map it; the
			// names are also kept for ShowSelect.
			for(int i = 0; i < typeGrid.transform.childCount; i++)
			{
				UIEventListener ListenerType = UIEventListener.Get(typeGrid.transform.GetChild(i).gameObject);
				ListenerType.onClick = OnClick;
				listSelect.Add(typeGrid.transform.GetChild(i).gameObject.name);
			}

			for(int i = 0; i < 4; i++)
			{
				string s = "Row" + (i + 1);
				row[i] = data.GetUIElem<UILabel>(s);
			}

			// Refresh runs right after the request and shows whatever DBACostReader holds for the
			// type at that moment.
			NetManager.getInstance().SendRequestRankMsg(UIFactory.cRankPage);
			Refresh();
		}

		public override void DestroyPage()
		{
			DBAPage.shootFlag = true;
			Destroy(this.gameObject);
		}

		void OnClick(GameObject go)
		{
			// Starts at RT_NULL so that clicks on Back, Reward or unknown names skip the reload at
			// the end.
			BaseDef.eRankType rankType = BaseDef.eRankType.RT_NULL;

			if(go.name == "Back")
			{
				DestroyPage();

                if (parent != null)
                {
                    parent.SetActive(true);
                    PVPPage pp = parent.GetComponent<PVPPage>();
                }
                else
                {
                    Game.GetInstance().mainUI.gameObject.SetActive(true);
                }
			}
			else if (go.name == BaseDef.eRankType.RT_ADJUTANT.ToString())
			{
				rankType = BaseDef.eRankType.RT_ADJUTANT;
			}
			else if (go.name == BaseDef.eRankType.RT_FIGHT.ToString())
			{
				rankType = BaseDef.eRankType.RT_FIGHT;
			}
			else if (go.name == BaseDef.eRankType.RT_LEVEL.ToString())
			{
				rankType = BaseDef.eRankType.RT_LEVEL;
			}
			else if (go.name == BaseDef.eRankType.RT_SHOOT.ToString())
			{
				rankType = BaseDef.eRankType.RT_SHOOT;
			}
			else if (go.name == BaseDef.eRankType.RT_ASYNPK.ToString())
			{
				rankType = BaseDef.eRankType.RT_ASYNPK;
			}
			else if (go.name == BaseDef.eRankType.RT_GATE.ToString())
			{
				rankType = BaseDef.eRankType.RT_GATE;
			}
			else if (go.name == BaseDef.eRankType.RT_BOSS.ToString())
			{
				rankType = BaseDef.eRankType.RT_BOSS;
			}
			else if (go.name == BaseDef.eRankType.RT_BOARDLAND.ToString())
			{
				rankType = BaseDef.eRankType.RT_BOARDLAND;
			}
			else if (go.name == BaseDef.eRankType.RT_ACHIVEMENT.ToString())
			{
				rankType = BaseDef.eRankType.RT_ACHIVEMENT;
			}
			else if (go.name == BaseDef.eRankType.RT_UNION.ToString())
			{
				rankType = BaseDef.eRankType.RT_UNION;
			}
            else if (go.name == "Reward")
            {
				// Reads the field this.rankType, the type Refresh last displayed, not the local
				// variable.
				rankRewardPage.Init(rankReward, this.rankType, 0);
            }
			
			// Clicking the tab that is already shown sends no request.
			if(rankType != BaseDef.eRankType.RT_NULL && rankType != UIFactory.cRankPage)
			{
				UIFactory.cRankPage = rankType;
				NetManager.getInstance().SendRequestRankMsg(rankType);
				Refresh();
			}
		}

		/// <summary>
		/// Gives the tab named strSelect the wider 182-pixel background shifted 5 to the right;
		/// every other tab gets the 172-pixel background at the origin.
		/// </summary>
		private void ShowSelect(string strSelect)
		{
			for(int i = 0; i < listSelect.Count; i++)
			{
				string s = listSelect[i] + "/Background";

				if(listSelect[i] == strSelect)
				{
					typeGrid.transform.Find(s).GetComponent<UISprite>().spriteName = "02";
					typeGrid.transform.Find(s).GetComponent<UISprite>().width = 182;
					typeGrid.transform.Find(s).localPosition = new Vector3(5, 0, 0);
				}
				else
				{
					typeGrid.transform.Find(s).GetComponent<UISprite>().spriteName = "01";
					typeGrid.transform.Find(s).GetComponent<UISprite>().width = 172;
					typeGrid.transform.Find(s).localPosition = Vector3.zero;
				}
			}
		}

		/// <summary>
		/// Bound to a row's Head sprite, whose grandparent is the row named by the rank key; that
		/// key is parsed to fetch the player's rank info. Union rankings, missing entries and the
		/// local player's own row are ignored. Otherwise a tagPlayerInfo with sex, military rank
		/// and name, level 0 and the head sprite name is passed to PVPDataReader.
		/// </summary>
		private void OnPlayerClick(GameObject go)
		{

			if (UIFactory.cRankPage == BaseDef.eRankType.RT_UNION)
			{
				return;
			}
			ushort rank = ushort.Parse(go.transform.parent.parent.name);
			
			BaseDef.tagRankInfo tagRankInfo = Singleton<DBACostReader>.GetInstance().GetTagPlayerInfo(rank);
			if (tagRankInfo == null)
			{
				Debug.LogError("没有找到目标玩家数据！刚才他点了排名为" + rank + "的玩家");
				return;
			}
			string spriteName = go.GetComponent<UISprite>().spriteName;
			
			System.Guid dwPlayerGuid = tagRankInfo.guid;
			if (dwPlayerGuid == Game.GetInstance().mainShape.ID)
			{
				return;
			}


			uint  Level = 0;
			tagPlayerInfo tpi = new tagPlayerInfo();
			tpi.cSex = tagRankInfo.cSex;
			tpi.nMilitaryRank = tagRankInfo.wMilitaryRank;
			tpi.strName = tagRankInfo.strPlayerName;
			Singleton<PVPDataReader>.GetInstance().AddPlayerInfo(dwPlayerGuid, tpi, Level, spriteName);
		}

        /// <summary>
        /// Row currently showing its Selected highlight; Refresh resets it to null.
        /// </summary>
        GameObject oldGo = null;

		private void OnClick4Player(GameObject go)
		{
			if(oldGo != null)
			{
				oldGo.transform.Find("Selected").gameObject.SetActive(false);
			}

			go.transform.Find("Selected").gameObject.SetActive(true);
			go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);

			oldGo = go;
		}

		/// <summary>
		/// Union rankings use unionGrid and every other type uses normalGrid; the grid not in use
		/// is hidden.
		/// </summary>
		private UIGrid SetGrid()
		{
			if (UIFactory.cRankPage == BaseDef.eRankType.RT_UNION)
			{
				normalGrid.gameObject.SetActive(false);
				unionGrid.gameObject.SetActive(true);
				
				return unionGrid;
			}
			else
			{
				normalGrid.gameObject.SetActive(true);
				unionGrid.gameObject.SetActive(false);

				return normalGrid;
			}
		}

		//设置类型名称
		public void Refresh()
		{
			// Reused rows have their highlight cleared below, so the selection tracker starts
			// empty.
			oldGo = null;
			string dir = "UI/Rank/";
			rankType = UIFactory.cRankPage;
			RankTypeData rankTypeData = Singleton<RankRewardDataReader>.GetInstance().GetTarRankTypeData(UIFactory.cRankPage.ToString());

			ShowSelect(rankTypeData.type);
			row[0].text = rankTypeData.row0Text;
		    row[1].text = rankTypeData.row1Text;
		    row[2].text = rankTypeData.row2Text;
		    row[3].text = rankTypeData.row3Text;
			
		    data.GetUIElem<UILabel>("Refresh").text = rankTypeData.refreshTime;

		    rewardBtn.SetActive(rankTypeData.isRewardShow);
		    
		    // index is the number of rows the grid already has. Entries below it reuse existing
		    // rows, and the rest are instantiated from UnionItemLine or ItemLine.
		    UIGrid grid = SetGrid();
		    int index = grid.transform.childCount;
		    string rank = StringUtil.GetInstance().GetString(14, 515);
            Dictionary<ushort, BaseDef.tagRankInfo> rankMap = Singleton<DBACostReader>.GetInstance().FindRankData(UIFactory.cRankPage);
		    
		    int i = 0;
		    foreach (KeyValuePair<ushort, BaseDef.tagRankInfo> itor in rankMap)
		    {
		        GameObject line = null;
		        if (i < index)
		        {
		            line = grid.transform.GetChild(i).gameObject;
		            line.transform.Find("Selected").gameObject.SetActive(false);
		            line.SetActive(true);
		        }
		        else
		        {
		            if (rankType == BaseDef.eRankType.RT_UNION)
		            {
		                line = ResourcesManager.GetInstance().Load(dir + "UnionItemLine") as GameObject;
		            }
		            else
		            {
		                line = ResourcesManager.GetInstance().Load(dir + "ItemLine") as GameObject;
		            }
		            line = NGUITools.AddChild(grid.transform.gameObject, line);
		        }
		        
		        i++;
		        line.name = itor.Key.ToString();
		        line.transform.Find("Information/FightIcon").gameObject.SetActive(false);
		        
		        // Union rows use the wMilitaryRank number itself as the head sprite name instead
		        // of the military-rank icon.
		        string iconName = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(itor.Value.wMilitaryRank, itor.Value.cSex);
		        if (rankType == BaseDef.eRankType.RT_UNION)
		        {
		            iconName = itor.Value.wMilitaryRank.ToString();
		        }
		        line.transform.Find("Information/Head").GetComponent<UISprite>().spriteName = iconName;
		        
		        // Ranks 1 to 3 get the medal sprites 04, 05 and 06 with no text, and higher ranks
		        // get text and no sprite. For example, nRank 2 shows sprite 05, and nRank 12 shows
		        // "No.12". A rank of 0 takes the rank-1 branch.
		        ushort rankNumber = itor.Value.nRank;
		        string rankNumberName = "No." + rankNumber.ToString();
		        string rankName = "04";
		        if ( rankNumber > 3 )
		        {
		            rankName = "";
		        }
		        else
		        {
		            rankNumberName = "";
		            if (rankNumber == 2)
		                rankName = "05";
		            else if (rankNumber == 3)
		                rankName = "06";
		        }
		        if (rankType == BaseDef.eRankType.RT_FIGHT)
		        {
		            line.transform.Find("Information/FightIcon").gameObject.SetActive(true);
		        }
		        line.transform.Find("Information/Rank").GetComponent<UILabel>().text = rankNumberName;
		        line.transform.Find("Information/RankIcon").GetComponent<UISprite>().spriteName = rankName;
		        line.transform.Find("Information/Name").GetComponent<UILabel>().text = itor.Value.strPlayerName;
		        line.transform.Find("Information/Level").GetComponent<UILabel>().text = itor.Value.nLevel.ToString();
		        line.transform.Find("Information/Param").GetComponent<UILabel>().text = itor.Value.nParam.ToString();
		        UIEventListener listener = UIEventListener.Get(line.transform.Find("Information/Head").gameObject);
		        listener.onClick = OnPlayerClick;
		        UIEventListener listenerPlayer = UIEventListener.Get(line);
		        listenerPlayer.onClick = OnClick4Player;

                // The self marker is matched on player name against mainShape.name, not on GUID.
                if (itor.Value.strPlayerName == Game.GetInstance().mainShape.name)
                {
                    line.transform.Find("Information/RankSelf").gameObject.SetActive(true);
                }
                else
                {
                    line.transform.Find("Information/RankSelf").gameObject.SetActive(false);
                }
		    }
		    
		    // Rows beyond the new entry count are destroyed rather than hidden; for example, 10
		    // old rows and 7 entries destroy rows 7 to 9.
		    for (; i < index; i++)
		    {
		        Destroy(grid.transform.GetChild(i).gameObject);
		    }
		    
		    {
		        // A GetSelfRank of 0 keeps the default text from string 515; a positive rank
		        // replaces it with string 516 followed by the number.
		        ushort localRank = Singleton<DBACostReader>.GetInstance().GetSelfRank(rankType);
		        if (localRank > 0)
		        {
		            rank = StringUtil.GetInstance().GetString(14, 516) + localRank.ToString();
		        }
		    }
            
            // The prefix is NGUI colour markup that applies to the whole label.
            data.GetUIObject("MyRank").GetComponent<UILabel>().text = "[ffa800]" + rank;
		    
		    grid.repositionNow = true;

		    // The scroll bar is reset to its start after each refresh.
		    scroll.value = 0;
		}
	}
}
