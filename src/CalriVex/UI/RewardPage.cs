/*
 * Runs a reward screen with five tabs: thirty-day login, daily sign-in, level, box and online
 * rewards. The open tab is held in UIFactory.cRewardPagePre. InitPage caches the UI objects, wires
 * every tab button to OnClick, then calls Refresh, which dispatches to that tab's refresh method
 * and then calls the base DelyUpdate; this page's UpdateView4Dely override redraws the notice
 * badges. The daily, thirty-day, level and box refresh methods build their grid rows from
 * QuestManager data on the first visit and afterwards only update the rows that already exist,
 * while the online tab reuses, adds or destroys rows each time. Claim handlers send requests
 * through NetManager and play a claim animation at once. Update counts down the online-reward
 * timer every frame and recycles the thirty-day rows as they scroll, with nBottomDay recording
 * which day sits in the lowest row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;





/// <summary>
/// 奖励界面
/// </summary>
/// 

namespace CalriVex
{
    public class RewardPage : UIPage
    {


        /// <summary>
        /// Root objects of the tab pages. Each refresh method shows its own page and hides the
        /// others; the level and box tabs reuse sevenpage and swap which grid is active inside it.
        /// </summary>
        UnityEngine.GameObject daypage;
        UnityEngine.GameObject sevenpage;    
        UnityEngine.GameObject onlinePage;   // 在线奖励
        UnityEngine.GameObject boxPrviewPage;

        /// <summary>
        /// Picture shown with the thirty-day grid and hidden by the level and box tabs.
        /// </summary>
        UnityEngine.GameObject jixuePic;
        /// <summary>
        /// Troop detail page created lazily by ShowClickTroop, reused on later clicks and destroyed
        /// together with this page.
        /// </summary>
        private TroopShowPage tsPage = null;
        UIGrid daygrid;
        UIGrid sevengrid;
        UIGrid levelgrid;

        UIGrid boxgrid;

        UIGrid onlineGrid;  //在线奖励页面
        /// <summary>
        /// Scroll bar whose value SetScrollValue sets from the quest index of the current tab.
        /// </summary>
        UIScrollBar scroll;
        /// <summary>
        /// Sound clips assigned to each button's UIPlaySound: lingqu when the reward can be
        /// claimed, cuowuTS when it cannot be claimed or was already claimed.
        /// </summary>
        AudioClip lingqu;
        AudioClip cuowuTS;
        /// <summary>
        /// Names of the tab buttons; ShowSelect walks this list to give the chosen tab its
        /// highlighted sprite. It must be filled before the first Refresh.
        /// </summary>
        List<String> listSelect = new List<String>();

        UIDataManager textManager = null;
        /// <summary>
        /// Day number shown in the lowest thirty-day row. It starts at 4 to match the four rows
        /// RefreshSeven builds, and Update keeps it between 4 and 30 as rows are recycled.
        /// </summary>
        int nBottomDay = 4;

        public float fTop = 1.0f;
        public float fOffset = -1.8f;
        /// <summary>
        /// Label colour for a claimable thirty-day button. UpdateSeven switches the label to gray
        /// when the day is not yet reached.
        /// </summary>
        public Color normal = new Color(0.2901961f, 0.12941177f, 0.09803922f);
       
        public RewardPage() : base()
        {
            // Used in RefreshOnlinePage to set up the text of the online row prefab before it is
            // instantiated.
            textManager = new UIDataManager();
        }

        public override void InitPage()
        {
            // InitDM must run first, because every later GetUIObject and GetUIElem lookup goes
            // through data.
            data.InitDM(this.gameObject);
            LoadAudioClip();
            daypage = data.GetUIObject("DaySign");
            sevenpage = data.GetUIObject("SevenSign");

            
            onlinePage = data.GetUIObject("OnLineReward");
            jixuePic = data.GetUIObject("Texture111");
            boxPrviewPage = data.GetUIObject("BoxPreView");
            // The box preview starts hidden; OnClick4Box opens it and a click on its collider
            // closes it.
            boxPrviewPage.SetActive(false);

            daygrid = data.GetUIElem<UIGrid>("DayGrid");
            sevengrid = data.GetUIElem<UIGrid>("SevenGrid");
            levelgrid = data.GetUIElem<UIGrid>("LevelGrid");
            boxgrid = data.GetUIElem<UIGrid>("BoxGrid");
            
            onlineGrid = data.GetUIElem<UIGrid>("OnLineGrid");
            scroll = data.GetUIElem<UIScrollBar>("ScrollBar");

            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Seven")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Day")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Level")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Box")).onClick = OnClick;
            UIEventListener.Get(boxPrviewPage.transform.Find("BoxPreViewCollider").gameObject).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("OnLine")).onClick = OnClick;

            // Filled before Refresh so that the ShowSelect call in the chosen tab's refresh can
            // mark the right button.
            listSelect.Add("Box");
            listSelect.Add("OnLine");
            listSelect.Add("Day");
            listSelect.Add("Level");
            listSelect.Add("Seven");
            Refresh();

            // Runs after Refresh, so the preview slots are filled whichever tab opened first.
            InitSevenShow();
        }
       
        public override void DestroyPage()
        {
            // tsPage is a separate UI object, not a child of this page, so it is destroyed
            // explicitly after this one.
            GameObject.Destroy(gameObject);
            if(null!=tsPage)
            {
                tsPage.DestroyPage();
            }
        }

        void LoadAudioClip()
        {
            // The `as` casts leave a clip null if the loaded asset is missing or is not an
            // AudioClip.
            lingqu = ResourcesManager.GetInstance().Load("Audio/lingqu") as AudioClip;
            cuowuTS = ResourcesManager.GetInstance().Load("Audio/cuowuTS") as AudioClip;

        }
        

        public void Refresh()
        {
            // The thirty-day tab runs as a coroutine because RefreshSeven yields between rows. The
            // other tabs finish synchronously, and a value that matches no case only reaches
            // DelyUpdate.
            switch(UIFactory.cRewardPagePre)
            {
                case BaseDef.REWARD_TYPE.TYPE_SEVEN:
                    StartCoroutine(RefreshSeven());
                    break;
                case BaseDef.REWARD_TYPE.TYPE_DAY:
                    RefreshDay();
                    break;
                case BaseDef.REWARD_TYPE.TYPE_LEVEL:
                    RefreshLevel();
                    break;
                case BaseDef.REWARD_TYPE.TYPE_BOX:
                    RefreshBox();
                    break;

                case BaseDef.REWARD_TYPE.TYPE_ONLINE:
                    RefreshOnlinePage();
                    break;

            }

            DelyUpdate();
        }

        protected override void UpdateView4Dely()
        {
            RefreshMark();
        }

        void InitSevenShow()
        {
            // Fills the numbered preview slots under ShowGroup, slot "1", "2" and so on, one per
            // thirty-day entry in dictionary enumeration order.
            Transform trans = gameObject.transform.Find("BG_Right/SevenSign/Texture111/ShowGroup");
            int nIndex = 1;

            Dictionary<uint, SevenLogin> map = QuestManager.GetInstance().m_mapSevenLogin;
            foreach (KeyValuePair<uint, SevenLogin> item in map)
            {
                // A missing slot is skipped, but nIndex still advances, so each entry keeps its
                // position.
                Transform child = trans.Find(nIndex.ToString());
                if (child)
                {
                    int i = 0;
                    // Takes the first goods in listGoods that GoodsReader knows. The list needs at
                    // least one entry, because index 0 is read before any count check.
                    Goods good = GoodsReader.GetInstance().FindGoods(item.Value.listGoods[i].nGoodsID);
                    while (null == good)
                    {
                        i++;
                        if (i >= item.Value.listGoods.Count)
                        {
                            break;
                        }
                        good = GoodsReader.GetInstance().FindGoods(item.Value.listGoods[i].nGoodsID);
                    }

                    if (null != good)
                    {
                        child.GetComponent<UISprite>().spriteName = good.strImage;
                        // The first child's name carries an ID for the click handler. For troop
                        // goods it is overwritten with the skill-ID attribute, which
                        // ShowClickTroop parses back as an army ID.
                        child.GetChild(0).name = good.dwIndex.ToString();
                        UIEventListener.Get(child.gameObject).onClick = CloverUtils.OnClick4Item;
                        if (good.bType == (byte)BaseDef.GOODS_TYPE.GT_TROOP)
                        {
                            child.GetChild(0).name = ((UInt16)good.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1).ToString();
                            UIEventListener.Get(child.gameObject).onClick = ShowClickTroop;
                        }
                       
                    }

                }
                nIndex++;
            }

        }
       

        void ShowClickTroop(GameObject go)
        {
            // Reads the army ID stored in the slot's child name by InitSevenShow. When no army
            // data matches, the click does nothing.
            UInt16 armyID = UInt16.Parse(go.transform.GetChild(0).name);
            ArmyData data = ArmyDataReader.GetInstance().GetArmyData(armyID);
            if (null == data)
            {
                return;
            }
            // Builds a display-only troop with an empty Guid, using the army's base level, type
            // and stats.
            TroopSelf self = new TroopSelf(Guid.Empty);
            self.tagTPty.XD = data.XD;
            self.tagTPty.wLevel = data.wLevel;
            self.tagTPty.wType = data.wType;
            self.tagTFPty.dwAtk = data.dwBaseAtk;
            self.tagTFPty.dwDef = data.dwBaseDef;
            self.tagTFPty.dwMaxHp = data.dwBaseHp;
            self.tagTPty.wArmyID = data.wArmyID;
            self.armyData = data;

            if (null == tsPage)
            {
                // Created once and kept in tsPage. HideButton and rewardPage are only set on
                // creation, since later clicks reuse the same page.
                tsPage = UIFactory.Creator<TroopShowPage>("UI/TroopPackage/", "TroopShowPage", true, true, false);
                tsPage.HideButton();
                tsPage.rewardPage = this.gameObject;
            }
            tsPage.UpdateView(self);
            tsPage.gameObject.SetActive(true);
            // This page is hidden while the troop page shows. The troop page receives this object
            // through rewardPage.
            this.gameObject.SetActive(false);
        }

        void RefreshCodePage()
        {
            // "Code" is not in listSelect, so every tab button gets the unselected sprite.
            ShowSelect("Code");
            sevenpage.SetActive(false);
            onlinePage.SetActive(false);
            daypage.SetActive(false);
        }

        void RefreshOnlinePage()
        {
            ShowSelect("OnLine");
            sevenpage.SetActive(false);
            daypage.SetActive(false);
            onlinePage.SetActive(true);

            // Called before olRewardList is read, so the rows are drawn from the state it leaves
            // behind.
            QuestManager.GetInstance().SetOnlineRewardState();

            List<tagOnlineReward> olRewardList = QuestManager.GetInstance().olRewardList;
            for (int i = 0; i < olRewardList.Count; ++i)
            {
                GameObject go = null;
                // Existing rows are reused by position. Only the rows beyond the current child
                // count are instantiated from the prefab.
                if (i < onlineGrid.transform.childCount)
                {
                    go = onlineGrid.transform.GetChild(i).gameObject;
                }
                else
                {
                    go = ResourcesManager.GetInstance().Load("UI/Rewards/OnLineItem") as GameObject;
                    textManager.InitText(go);
                    go = NGUITools.AddChild(onlineGrid.gameObject, go);
                }

                // Rows are named by olrID. UpdateOnlineItemTimeLabel later finds a row by its list
                // index used as a name, so the two only match when olrID equals the index.
                // OnGetOnlineReward sends the name plus one.
                go.name = olRewardList[i].olrID.ToString();
                FillOnlineSingleLine(go, olRewardList[i]);
            }

            // Removes surplus rows. Destroy takes effect at the end of the frame, so childCount
            // stays fixed during the loop. With 5 rewards and 7 rows, rows 5 and 6 are destroyed.
            for (int i = olRewardList.Count; i < onlineGrid.transform.childCount; ++i)
            {
                GameObject.Destroy(onlineGrid.transform.GetChild(i).gameObject);
            }

            onlineGrid.repositionNow = true;
            // Scrolling is delayed by 0.3 s instead of done now, so it reads the grid after this
            // frame's row changes.
            this.Invoke("SetScrollValue", 0.3f);
        }

       

        void SetScrollValue()
        {
            int index = QuestManager.GetInstance().GetTagRewardTypeIndex();
            // Defaults to the thirty-day grid and switches to the level or online grid when that
            // tab is active. Any other tab scrolls against the thirty-day grid's row count.
            UIGrid grid = sevengrid;
            if (UIFactory.cRewardPagePre == BaseDef.REWARD_TYPE.TYPE_LEVEL)
            {
                grid = levelgrid;
            }

            if (UIFactory.cRewardPagePre == BaseDef.REWARD_TYPE.TYPE_ONLINE)
            {
                grid = onlineGrid;
            }


            // Three rows are treated as the visible part of the grid, so only the rows beyond them
            // scroll. With 10 rows and index 4, the value is 4 / 7 ≈ 0.571. With 3 or fewer rows,
            // the bar is reset to 0.
            float fValue = grid.transform.childCount - 3.0f;
            if (fValue <= 0)
            {
                scroll.value = 0;
                return;
            }

            scroll.value = (float)index / fValue;
        }

        void FillOnlineSingleLine(GameObject line,tagOnlineReward data)
        {
            // Only the first goods of the reward is shown. If it is unknown, the row is logged and
            // left as it was, button state included.
            Goods good = GoodsReader.GetInstance().FindGoods(data.rwGoodsList[0].nGoodsID);
            if (good == null)
            {
                UnityEngine.Debug.LogError("配置中在线奖励第" + data.olrID + "行的物品ID为" + data.rwGoodsList[0].nGoodsID + "的物品找不到！");
                return;
            }
            line.transform.Find("Item").GetComponent<UISprite>().spriteName = good.strImage;
            line.transform.Find("Item/Count").GetComponent<UILabel>().text = CloverUtils.FormatShow(data.rwGoodsList[0].nCount);

            switch (data.gotState)
            {
                // Not yet claimable: the button shows with no click handler and the error clip,
                // and the time label gets a string-table text until the countdown takes over.
                case (int)tagOnlineReward.GotState.TAG_REWARD_CUONOT_GOT:
                    UIEventListener.Get(line.transform.Find("Get").gameObject).onClick = null;
                    line.transform.Find("Get").GetComponent<UIPlaySound>().audioClip = cuowuTS;
                    line.transform.Find("Got").gameObject.SetActive(false);
                    line.transform.Find("Get").gameObject.SetActive(true);
                    line.transform.Find("Get/Background").GetComponent<UISprite>().spriteName = "41";
                    line.transform.Find("Time").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 725);
                    line.transform.Find("Texture1").gameObject.SetActive(false);
                    break;
                // Claimable: the button gets OnGetOnlineReward and the claim clip, and the timer
                // reads zero.
                case (int)tagOnlineReward.GotState.TAG_REWARD_CAN_GET:
                    UIEventListener.Get(line.transform.Find("Get").gameObject).onClick = OnGetOnlineReward;
                    line.transform.Find("Get").GetComponent<UIPlaySound>().audioClip = lingqu;
                    line.transform.Find("Got").gameObject.SetActive(false);
                    line.transform.Find("Get").gameObject.SetActive(true);
                    line.transform.Find("Get/Background").GetComponent<UISprite>().spriteName = "38";
                    line.transform.Find("Time").GetComponent<UILabel>().text = "00:00:00";
                    line.transform.Find("Texture1").gameObject.SetActive(false);
                    break;
                // Claimed: the Got mark replaces the button and the timer is blank. Texture1 is
                // left as PlayGotEffect set it.
                case (int)tagOnlineReward.GotState.TAG_REWARD_GOT:
                    UIEventListener.Get(line.transform.Find("Get").gameObject).onClick = null;
                    line.transform.Find("Get").GetComponent<UIPlaySound>().audioClip = cuowuTS;
                    line.transform.Find("Get").gameObject.SetActive(false);
                    line.transform.Find("Get/Background").GetComponent<UISprite>().spriteName = "41";
                    line.transform.Find("Got").gameObject.SetActive(true);
                    line.transform.Find("Time").GetComponent<UILabel>().text = "";
                    break;
                // Any other state leaves the row unchanged.
                default:
                    break;
            }
        }

        public void UpdateOnlineRewardPage()
        {
            // Public entry point that rebuilds the online rows from the current quest data.
            RefreshOnlinePage();
        }

        void UpdateOnlineItemTimeLabel()
        {
            // 没有在线奖励的item时, 不用更新时间
            if (onlineGrid.transform.childCount <= 0)
            {
                return;
            }

            // Runs every frame from Update. It walks the rewards in order and stops at the first
            // claimable one, so rewards after it are not touched.
            int count = QuestManager.GetInstance().olRewardList.Count;
            for (int i = 0; i < count; ++i)
            {
                if (QuestManager.GetInstance().olRewardList[i].gotState == (int)tagOnlineReward.GotState.TAG_REWARD_CAN_GET)  // 减少循环次数
                {
                    break;
                }
                // Picks the first unclaimable reward whose bit in onlineRDState is clear; reward i
                // uses mask 1 << i, so i = 2 tests 4.
                if ((((int)QuestManager.GetInstance().onlineRDState) & (1 << i)) == 0 && QuestManager.GetInstance().olRewardList[i].gotState == (int)tagOnlineReward.GotState.TAG_REWARD_CUONOT_GOT)
                {
                    tagOnlineReward item = QuestManager.GetInstance().olRewardList[i];
                    if (null == item)
                    {
                        continue;
                    }

                    // Time left until the reward unlocks on the server clock. If getTime is 10 min
                    // 5 s ahead, the label reads "00:10:05".
                    TimeSpan ts = item.getTime - Game.GetInstance().GetServerTime();
                    if (ts > new TimeSpan(0))
                    {
                        UILabel timeLabel = onlineGrid.transform.Find(i.ToString() + "/Time").GetComponent<UILabel>();
                        timeLabel.text = ts.Hours.ToString("D2") + ":" +
                            ts.Minutes.ToString("D2") + ":" +
                            ts.Seconds.ToString("D2");
                        // Returns after one row, so only one countdown is updated per frame.
                        return;
                    }
                    else
                    {
                        // Once the time has passed, the reward is flipped to claimable locally.
                        // The badges are redrawn and the existing row's button is rewired, without
                        // rebuilding the row.
                        item.gotState = (int)tagOnlineReward.GotState.TAG_REWARD_CAN_GET;
                        RefreshMark();
                        UIEventListener.Get(onlineGrid.transform.Find(i.ToString() + "/Get").gameObject).onClick = OnGetOnlineReward;
                        onlineGrid.transform.Find(i.ToString() + "/Get/Background").GetComponent<UISprite>().spriteName = "38";
                        return;
                    }
                }
            }
        }


        public void RefreshMark()
        {
            // Each tab's Notice object shows when QuestManager reports something claimable for
            // that tab.
            bool bSign = false;

            if (QuestManager.GetInstance().RewardRemarkSeven())
            {
                bSign = true;
            }
            data.GetUIObject("Seven").transform.Find("Notice").gameObject.SetActive(bSign);

            bSign = false;
            if (QuestManager.GetInstance().RewardRemarkDaily())
            {
                bSign = true;
            }
            data.GetUIObject("Day").transform.Find("Notice").gameObject.SetActive(bSign);

            bSign = false;
            if (QuestManager.GetInstance().RewardRemarkLevel())
            {
                bSign = true;
            }
            data.GetUIObject("Level").transform.Find("Notice").gameObject.SetActive(bSign);

            bSign = false;
            // The box badge also shows the count. When the count is zero, the badge hides and its
            // number keeps its old text.
            int nOpenBoxMark = QuestManager.GetInstance().RewardRemarkBox();
            if (nOpenBoxMark > 0)
            {
                bSign = true;
                data.GetUIObject("Box").transform.Find("Notice/Number").GetComponent<UILabel>().text = nOpenBoxMark.ToString();
            }
            data.GetUIObject("Box").transform.Find("Notice").gameObject.SetActive(bSign);

            bSign = QuestManager.GetInstance().CanGetOnlineReward();
            data.GetUIObject("OnLine").transform.Find("Notice").gameObject.SetActive(bSign);
        }

        public void AutoClick(string objName)
        {
            // Lets other code press a tab by name, with the same effect as a click. An unknown
            // name only logs an error.
            GameObject go = data.GetUIObject(objName);
            if (go)
            {
                OnClick(go);
            }
            else
            {
                UnityEngine.Debug.LogError(gameObject.name + "没有名称为" + objName + "的物体!");
            }
        }

        void OnClick(GameObject go)
        {
            if ("Back" == go.name)
            {
                // The page is destroyed first. The main UI is then shown again and its reward,
                // package, troop and hire badges are redrawn.
                DestroyPage();

                if (Game.GetInstance().mainUI)
                {
                    Game.GetInstance().mainUI.gameObject.SetActive(true);
                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.REWARD_MARK);
                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PACKAGE_MARK);
                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.TROOP_MARK);
                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.HIRE_MARK);
                }
               
            }
            else if ("Seven" == go.name)
            {
                // The tab choice is stored on UIFactory rather than on this page, so it is still
                // there the next time the page opens and Refresh reads it.
                UIFactory.cRewardPagePre = BaseDef.REWARD_TYPE.TYPE_SEVEN;
                Refresh();
            }
            else if ("Day" == go.name)
            {
                UIFactory.cRewardPagePre = BaseDef.REWARD_TYPE.TYPE_DAY;
                Refresh();
            }
            else if ("Level" == go.name)
            {
                UIFactory.cRewardPagePre = BaseDef.REWARD_TYPE.TYPE_LEVEL;
                Refresh();
            }
            else if ("Box" == go.name)
            {
                UIFactory.cRewardPagePre = BaseDef.REWARD_TYPE.TYPE_BOX;
                Refresh();
            }
            else if ("OnLine" == go.name)
            {
                UIFactory.cRewardPagePre = BaseDef.REWARD_TYPE.TYPE_ONLINE;
                Refresh();
            }
            else if ("BoxPreViewCollider" == go.name)
            {
                // A click on the preview's collider closes the box preview if it is open.
                if (boxPrviewPage.activeSelf == true)
                {
                    boxPrviewPage.SetActive(false);
                }
            }

        }


        void ClearGrid(UIGrid grid)
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                // Destroy only takes effect at the end of the frame. Renaming first keeps
                // name-based lookups later in the same frame from matching the rows being removed.
                grid.transform.GetChild(i).name = "xxx";
                GameObject.Destroy(grid.transform.GetChild(i).gameObject);
            }
        }


        void  ShowSelect(string strSelect)
        {
            for (int i = 0; i < listSelect.Count; i++)
            {
                // Each tab button's Background sprite is swapped between the selected sprite and
                // the unselected one.
                string strCurrent = listSelect[i] + "/Background";
                if (listSelect[i] == strSelect)
                {
                    data.GetUIObject(strCurrent).GetComponent<UISprite>().spriteName = "24";
                }
                else
                {
                    data.GetUIObject(strCurrent).GetComponent<UISprite>().spriteName = "23";
                }

            }
        }


        void DayViewRefresh(bool isSign, bool isRsign, bool isHighLight, bool isGot, bool isYes, GameObject line)
        {
            // Button_1 is the first sign button and Button is the second one; both are wired to
            // OnSign by UpdateDay.
            GameObject goGot = line.transform.Find("Button_1").gameObject;
            GameObject goGotYet = line.transform.Find("Button").gameObject;

            goGot.SetActive(isSign);
            goGotYet.SetActive(isRsign);
            line.transform.Find("Sign").gameObject.SetActive(isHighLight);
            line.transform.Find("Get").gameObject.SetActive(isGot);

            line.transform.Find("Item/Sprite2").gameObject.SetActive(isYes);
        }


        void UpdateDay(GameObject line, ref int nTotalDay)
        {
            // Row names are day numbers, set when RefreshDay builds the rows. Missing data leaves
            // the row unchanged.
            uint uIndex = uint.Parse(line.name);

            DailyLogin data = QuestManager.GetInstance().FindDailyLogin(uIndex);
            if (null == data)
            {
                return;
            }


            // State 0: the first sign button is shown, highlighted and wired to OnSign.
            if (0 == data.cState)
            {
                DayViewRefresh(true, false, true, false, false, line);
                GameObject goGot = line.transform.Find("Button_1").gameObject;
                UIEventListener.Get(goGot).onClick = OnSign;

            }
            else if (1 == data.cState)
            {
                // State 1: counted as signed through the ref total, and the got marks are shown.
                ++nTotalDay;
                DayViewRefresh(false, false, false, true, true, line);
            }
            else if (2 == data.cState)
            {
                // State 2: the second button is shown and also goes to OnSign, which checks the
                // state before sending.
                DayViewRefresh(false, true, false, false, false, line);
                GameObject goGot = line.transform.Find("Button").gameObject;
                UIEventListener.Get(goGot).onClick = OnSign;
            }
            else if (3 == data.cState)
            {
                // State 3 hides every marker. Any other state leaves the row as it was.
                DayViewRefresh(false, false, false, false, false, line);
            }
        }


        /// <summary>
        /// 根据已经签到的次数显示已经获得的累积签到次数.
        /// </summary>
        /// <param name="nTotalDay"></param>
        void UpdateDayEx(int nTotalDay)
        {
            // Lights each milestone (1, 3, 5, 7) once the signed total reaches it; a total of 4
            // lights 1 and 3. Totals above 7 leave the milestones as they were.
            switch (nTotalDay)
            {
                case 0:
                    ShowTotalSign(1, false);
                    ShowTotalSign(3, false);
                    ShowTotalSign(5, false);
                    ShowTotalSign(7, false);
                    break;

                case 1:
                case 2:
                    ShowTotalSign(1, true);
                    ShowTotalSign(3, false);
                    ShowTotalSign(5, false);
                    ShowTotalSign(7, false);
                    break;
                case 3:
                case 4:
                    ShowTotalSign(1, true);
                    ShowTotalSign(3, true);
                    ShowTotalSign(5, false);
                    ShowTotalSign(7, false);
                    break;
                case 5:
                case 6:
                    ShowTotalSign(1, true);
                    ShowTotalSign(3, true);
                    ShowTotalSign(5, true);
                    ShowTotalSign(7, false);
                    break;
                case 7:
                    ShowTotalSign(1, true);
                    ShowTotalSign(3, true);
                    ShowTotalSign(5, true);
                    ShowTotalSign(7, true);
                    break;
                default:
                    break;
            }

            // The progress bar is the signed fraction of seven days; 3 days gives about 0.429.
            data.GetUIObject("Exp").GetComponent<UISlider>().value = nTotalDay / 7.0f;
        }



        /// <summary>
        /// 刷新签到
        /// </summary>
        void RefreshDay()
        {
            // Filled by reference as UpdateDay counts state-1 days.
            int nTotalDay = 0;
            ShowSelect("Day");
            sevenpage.SetActive(false);
            onlinePage.SetActive(false);
            daypage.SetActive(true);

            // Once rows exist, they are only updated from the current state and never rebuilt.
            if (daygrid.transform.childCount > 0)
            {
                for (int i = 0; i < daygrid.transform.childCount; i++)
                {
                    UpdateDay(daygrid.transform.GetChild(i).gameObject,ref nTotalDay);
                }
                UpdateDayEx(nTotalDay);
                return;
            }



            List<DailyLogin> listDL = QuestManager.GetInstance().m_listDailyLogin;

            for (int i = 0; i < listDL.Count; i++)
            {
                GameObject itemDay = ResourcesManager.GetInstance().Load("UI/Rewards/DayItem") as GameObject;
                itemDay = NGUITools.AddChild(daygrid.gameObject, itemDay);
                itemDay.name = listDL[i].nDay.ToString();
                // The day label comes from string table 14 at index nDay + 790, so day 3 reads
                // entry 793.
                itemDay.transform.Find("Day").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, listDL[i].nDay + 790);
                Goods good = GoodsReader.GetInstance().FindGoods(listDL[i].stGoods.nGoodsID);
                if (null != good)
                {
                    UISprite rUISprite = itemDay.transform.Find("Item/Sprite").GetComponent<UISprite>();
                    rUISprite.spriteName = good.strImage;
                    UILabel rUILabel = rUISprite.gameObject.transform.GetChild(0).GetComponent<UILabel>();
                    rUILabel.text = CloverUtils.FormatShow(listDL[i].stGoods.nCount);
                    // The count label's object is named with the goods index for the item click
                    // handler.
                    rUILabel.gameObject.name = good.dwIndex.ToString();
                    UIEventListener.Get(rUISprite.gameObject).onClick = CloverUtils.OnClick4Item;
                }

                UpdateDay(itemDay, ref nTotalDay); 
            }

            daygrid.repositionNow = true;
            UpdateDayEx(nTotalDay);
        }



        void ShowTotalSign(int nDay, bool bUse)
        {
            // Milestone buttons are named "btn" plus the day, for example "btn5".
            string szGroup = "btn" + nDay.ToString();
            GameObject go = data.GetUIObject(szGroup);

            go.transform.Find("Condition").gameObject.SetActive(bUse);

            if (!bUse)
            {
                go.transform.Find("Diamond").GetComponent<UISprite>().color = Color.gray;
                go.transform.Find("Number").GetComponent<UILabel>().color = Color.gray;
            }
            else
            {
                go.transform.Find("Diamond").GetComponent<UISprite>().color = Color.white;
                go.transform.Find("Number").GetComponent<UILabel>().color = Color.white;
            }
        }


        void UpdateSeven(GameObject line)
        {
            // Row names are thirty-day day numbers, set by RefreshSeven or by Update's recycling.
            int nIndex = (int.Parse(line.name));

            GameObject reward = line.transform.Find("Get").gameObject;

            // Days up to nSevenTotal are reached. Bit day − 1 of nSevenFlag marks a claim, so day
            // 3 tests mask 4.
            if(nIndex <= QuestManager.GetInstance().nSevenTotal)
            {
                UInt32 nFlag = QuestManager.GetInstance().nSevenFlag;
                if((1 << (nIndex -1) & nFlag)>0)
                {
                    reward.GetComponent<UIPlaySound>().audioClip = cuowuTS;
                    reward.SetActive(false);
                    line.transform.Find("Got").gameObject.SetActive(true);

                    // Turns off all five slot glows on a claimed row.
                    for(int i=0;i<5;i++)
                    {
                        line.transform.Find("Effect/fx/fx00"+(i+1)).gameObject.SetActive(false);
                    }
                }
                else
                {
                    reward.SetActive(true);
                    line.transform.Find("Got").gameObject.SetActive(false);
                    UIEventListener.Get(reward).onClick = OnGet;
                    reward.GetComponent<UIPlaySound>().audioClip = lingqu;
                    reward.transform.Find("Background").GetComponent<UISprite>().spriteName = "37";
                    reward.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 718);
                    reward.transform.Find("Label").GetComponent<UILabel>().color = normal;
                }              
            }
            else
            {
                // The day is not reached yet: the button shows in its disabled look with the error
                // clip and gray text.
                reward.SetActive(true);
                line.transform.Find("Got").gameObject.SetActive(false);
                reward.GetComponent<UIPlaySound>().audioClip = cuowuTS;
                reward.transform.Find("Background").GetComponent<UISprite>().spriteName = "39";
                reward.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 719);
                reward.transform.Find("Label").GetComponent<UILabel>().color = Color.gray;
            }
        }

        void Refresh30()
        {
            // Same display switch as RefreshSeven, but it only updates existing rows, builds none
            // and leaves jixuePic alone.
            ShowSelect("Seven");
            sevenpage.SetActive(true);
            daypage.SetActive(false);
            onlinePage.SetActive(false);
            sevengrid.gameObject.SetActive(true);
            boxgrid.gameObject.SetActive(false);
            levelgrid.gameObject.SetActive(false);

            for (int i = 0; i < sevengrid.transform.childCount; i++)
            {
                UpdateSeven(sevengrid.transform.GetChild(i).gameObject);
            }

        }
        void Fill30Line(GameObject line, KeyValuePair<UInt32, SevenLogin> item)
        {
            UILabel keyLabel = line.transform.Find("Daynum").GetComponent<UILabel>();
            // Formats the day label with the dictionary key.
            keyLabel.text = string.Format(StringUtil.GetInstance().GetString(14, 720), item.Key);
          
            // Each row has five goods slots, named "1" to "5", each with an fx00N glow.
            for (int i = 0; i < 5; i++)
            {
                string icon = "";
                string strNum = "";

                if (i < item.Value.listGoods.Count)
                {
                    Goods good = GoodsReader.GetInstance().FindGoods(item.Value.listGoods[i].nGoodsID);
                    if (null != good)
                    {
                        icon = good.strImage;
                        strNum = CloverUtils.FormatShow(item.Value.listGoods[i].nCount);

                        GameObject light = line.transform.Find("Effect/fx/fx00" + (i + 1)).gameObject;
                        // The glow shows only for goods above white quality.
                        if ((int)good.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1 > (int)BaseDef.GOOD_QUALITY.QUALITY_WHITE)
                        {
                            light.SetActive(true);
                        }
                        else
                        {
                            light.SetActive(false); 
                        }

                        // The icon's first child is named with the goods index for the item click
                        // handler.
                        line.transform.Find((i + 1).ToString() + "/Icon").GetChild(0).gameObject.name = good.dwIndex.ToString();
                        UIEventListener.Get(line.transform.Find((i + 1).ToString() + "/Icon").gameObject).onClick = CloverUtils.OnClick4Item;
                    }
                }
                else
                {                    
                    // Slots beyond the reward's goods lose their glow and, below, get an empty
                    // icon and count.
                    line.transform.Find("Effect/fx/fx00" + (i + 1)).gameObject.SetActive(false);
                }

                UISprite rUISprite = line.transform.Find((i + 1).ToString() + "/Icon").GetComponent<UISprite>();
                rUISprite.spriteName = icon;
               
                    UILabel rUILabel = line.transform.Find((i + 1).ToString() + "/Icon").GetChild(0).GetComponent<UILabel>();

                    rUILabel.text = strNum;        
            }

        }



        KeyValuePair<UInt32, SevenLogin> Get30Login(int day)
        {
            KeyValuePair<UInt32, SevenLogin> result;

            // Searches by the entry's nDay, not by its key.
            foreach (KeyValuePair<uint, SevenLogin> item in QuestManager.GetInstance().m_mapSevenLogin)
            {
                if (item.Value.nDay == day)
                {
                    result = item;
                    return result;
                }
            }

            // When no day matches, returns a placeholder with key 0 and nDay 0, so callers never
            // receive a null entry.
            SevenLogin temp = new SevenLogin();
            temp.nDay = 0;

            result = new KeyValuePair<UInt32, SevenLogin>(0, temp);

            return result;
        }

        IEnumerator RefreshSeven()
        {
            ShowSelect("Seven");
            sevenpage.SetActive(true);
            jixuePic.SetActive(true);
            daypage.SetActive(false);
            onlinePage.SetActive(false);
            sevengrid.gameObject.SetActive(true);
            boxgrid.gameObject.SetActive(false);
            levelgrid.gameObject.SetActive(false);

            // Once rows exist, their claim state is refreshed in place.
            if (sevengrid.transform.childCount > 0)
            {
                for (int i = 0; i < sevengrid.transform.childCount; i++)
                {
                    UpdateSeven(sevengrid.transform.GetChild(i).gameObject);
                }
            }
            else
            {
                Dictionary<UInt32, SevenLogin> map = QuestManager.GetInstance().m_mapSevenLogin;
                int nCount = 0;

                foreach (KeyValuePair<UInt32, SevenLogin> item in map)
                {
                    // Builds at most four rows, matching the initial nBottomDay of 4. Later days
                    // are supplied by Update as rows scroll. Which four entries appear depends on
                    // dictionary enumeration order.
                    if (nCount >= 4)
                    {
                        break;
                    }
                    nCount++;
                    GameObject itemSeven = ResourcesManager.GetInstance().Load("UI/Rewards/SevenItem") as GameObject;
                    itemSeven = NGUITools.AddChild(sevengrid.gameObject, itemSeven);
                    itemSeven.name = item.Key.ToString();
                    Fill30Line(itemSeven, item);
                    UpdateSeven(itemSeven);
                    // Waits 0.1 s between rows, so they appear one at a time.
                    yield return new WaitForSeconds(0.1f);
                    
                }

                sevengrid.repositionNow = true;               
            }  
        }

        void UpdateLevel(GameObject line)
        {
            // Row names are 1-based, so row "2" uses index 1 in m_listLevel.
            int nIndex = (int.Parse(line.name) - 1);

            List<SevenLogin> listLevelReward = QuestManager.GetInstance().m_listLevel;
            if (nIndex > listLevelReward.Count)
            {
                return;
            }

            GameObject reward = line.transform.Find("Get").gameObject;

            // For level rewards, nDay holds the required player level. Below it, the button shows
            // locked and no handler is set.
            if (Game.GetInstance().mainShape.tagPPty.wLevel < listLevelReward[nIndex].nDay)
            {
                line.transform.Find("Got").gameObject.SetActive(false);
                reward.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 719);
                reward.transform.Find("Label").GetComponent<UILabel>().color = Color.gray;               
                reward.transform.Find("Background").GetComponent<UISprite>().spriteName = "39";
                reward.GetComponent<UIPlaySound>().audioClip = cuowuTS;

                return;
            }


            UInt32 nFlag = QuestManager.GetInstance().nLevelFlag;

            int nIndex1 = nIndex +1;

            // nIndex1 − 1 equals nIndex, so row "2" tests bit 1 (mask 2) of nLevelFlag.
            if((1<<(nIndex1 -1)&nFlag) >0)
            {
               reward.SetActive(false);
               line.transform.Find("Got").gameObject.SetActive(true);
               reward.GetComponent<UIPlaySound>().audioClip = cuowuTS;
            }
            else
            {
                UIEventListener.Get(reward).onClick = OnGetLvl;
                reward.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 718);
                reward.GetComponent<UIPlaySound>().audioClip = lingqu;
                line.transform.Find("Got").gameObject.SetActive(false);
            }
        }

       
        /// <summary>
        /// 刷新等级及等级礼盒
        /// </summary>
        void RefreshLevel()
        {
            // Level rows live in sevenpage's level grid, so sevenpage is shown with the other
            // grids and the picture hidden.
            ShowSelect("Level");
            sevenpage.SetActive(true);
            daypage.SetActive(false);
            onlinePage.SetActive(false);
            sevengrid.gameObject.SetActive(false);
            jixuePic.SetActive(false);
            boxgrid.gameObject.SetActive(false);
            levelgrid.gameObject.SetActive(true);

            if (levelgrid.transform.childCount > 0)
            {
                for (int i = 0; i < levelgrid.transform.childCount; i++)
                {
                    UpdateLevel(levelgrid.transform.GetChild(i).gameObject);
                }
                // Scrolls to the current level reward on both the update path and the build path.
                this.Invoke("SetScrollValue", 0.3f);
                return;
            }

            List<SevenLogin> listLevel = QuestManager.GetInstance().m_listLevel;
            for (int i = 0; i < listLevel.Count; i++)
            {
                GameObject itemSeven = ResourcesManager.GetInstance().Load("UI/Rewards/SevenItem") as GameObject;
                itemSeven = NGUITools.AddChild(levelgrid.gameObject, itemSeven);
                // Names are 1-based list positions, which UpdateLevel and OnGetLvl parse back.
                itemSeven.name = (i+1).ToString();
                UILabel key = itemSeven.transform.Find("Daynum").GetComponent<UILabel>();
                // The label shows the required level followed by a string-table suffix.
                key.text = listLevel[i].nDay.ToString() + StringUtil.GetInstance().GetString(14, 721);

                // Fills the five slots the same way Fill30Line does for thirty-day rows.
                for (int j = 0; j < 5; j++)
                {
                    string icon = "";
                    string num = "";

                    if (j < listLevel[i].listGoods.Count)
                    {
                        Goods good = GoodsReader.GetInstance().FindGoods(listLevel[i].listGoods[j].nGoodsID);
                        if (null != good)
                        {
                            icon = good.strImage;
                            num = CloverUtils.FormatShow(listLevel[i].listGoods[j].nCount); 

                            GameObject light = itemSeven.transform.Find("Effect/fx/fx00" + (j + 1)).gameObject;
                            if ((int)good.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1 > (int)BaseDef.GOOD_QUALITY.QUALITY_WHITE)
                            {
                                light.SetActive(true);
                            }
                            else
                            {
                                light.SetActive(false);
                            }

                            UIEventListener.Get(itemSeven.transform.Find((j + 1).ToString() + "/Icon").gameObject).onClick = CloverUtils.OnClick4Item;
                            itemSeven.transform.Find((j + 1).ToString() + "/Icon").GetChild(0).gameObject.name = good.dwIndex.ToString();
                        }                        
                    }
                    else
                    {
                        itemSeven.transform.Find("Effect/fx/fx00" + (j + 1)).gameObject.SetActive(false);
                    }
                    UISprite rUISprite = itemSeven.transform.Find((j + 1).ToString() + "/Icon").GetComponent<UISprite>();
                    rUISprite.spriteName = icon;
                   
                    UILabel rUILabel = itemSeven.transform.Find((j + 1).ToString() + "/Icon").GetChild(0).GetComponent<UILabel>();
                    rUILabel.text = num;                   
                }
                UpdateLevel(itemSeven);
                
            }
            levelgrid.repositionNow = true;
            this.Invoke("SetScrollValue", 0.3f);
        }


        // 更新宝箱
        void UpdateBox(GameObject line)
        {
            // The glow is reset first, so it only stays on when both a box and a key are held.
            line.transform.Find("Effect/fx1/fx001").gameObject.SetActive(false);
            
            // Row names are box IDs. An unknown box leaves the row unchanged apart from the glow.
            OpenBox item = QuestManager.GetInstance().FindBox(uint.Parse(line.name));
            if(null == item)
            {
                return;
            }
            uint nBoxNum = 0;
            uint nKeyNum = 0;          
            //Item 
            Goods good = GoodsReader.GetInstance().FindGoods(item.nBoxID);
            if (null != good)
            {
                nBoxNum = Game.GetInstance().mainShape.GetGoodsTotalNum(item.nBoxID);
                //Item 
                String KeyPath  = "1/Icon/Label";
                UILabel rUILabel = line.transform.Find(KeyPath).GetComponent<UILabel>();
                rUILabel.text = "X" + nBoxNum.ToString();
            }

            //描述
            UInt16 dayUseTimes = QuestManager.GetInstance().GetBoxTimes(item.nBoxID);
            // The description is formatted with this box's daily use count.
            string szDesc = StringUtil.GetInstance().GetString(14, 821);
            // {0} 每日可领取次数
            szDesc = String.Format(szDesc, dayUseTimes);
            line.transform.Find("Label1").GetComponent<UILabel>().text = szDesc;

            //Item 
            Goods key = GoodsReader.GetInstance().FindGoods(item.nKeyID);
            if (null != key)
            {
                String KeyPath2 = "2/Icon/Label";
                UILabel rUILabel = line.transform.Find(KeyPath2).GetComponent<UILabel>();
                nKeyNum = Game.GetInstance().mainShape.GetGoodsTotalNum(item.nKeyID);
                rUILabel.text = CloverUtils.FormatShow(nKeyNum);
            }

            GameObject reward = line.transform.Find("Get").gameObject;

            // With at least one box and one key, the button opens a box; otherwise it starts a
            // purchase.
            if(nBoxNum >0 && nKeyNum>0)
            {
                UIEventListener.Get(reward).onClick = OnOpenBox;
                line.transform.Find("Effect/fx1/fx001").gameObject.SetActive(true);
            }
            else
           {
                UIEventListener.Get(reward).onClick = OnBuyBox;
           }
        }
        /// <summary>
        /// 刷新宝箱
        /// </summary>
        void RefreshBox()
        {
            ShowSelect("Box");
            sevenpage.SetActive(true);
            daypage.SetActive(false);
            onlinePage.SetActive(false);
            sevengrid.gameObject.SetActive(false);
            jixuePic.SetActive(false);
            boxgrid.gameObject.SetActive(true);
            levelgrid.gameObject.SetActive(false);

            // Once rows exist, counts and buttons are refreshed in place.
            if (boxgrid.transform.childCount > 0)
            {
                for (int i = 0; i < boxgrid.transform.childCount; i++)
                {
                    UpdateBox(boxgrid.transform.GetChild(i).gameObject);
                }
                return;
            }

            List<OpenBox> listBox = QuestManager.GetInstance().m_listOpenBox;
            for (int i = 0; i < listBox.Count; i++)
            {
                GameObject itemBox = ResourcesManager.GetInstance().Load("UI/Rewards/BoxItem") as GameObject;
                itemBox = NGUITools.AddChild(boxgrid.gameObject, itemBox);
                itemBox.name = listBox[i].nBoxID.ToString();

                uint nBoxNum = 0;
                uint nKeyNum = 0;
                //Item 
                Goods good = GoodsReader.GetInstance().FindGoods(listBox[i].nBoxID);
                if (null != good)
                {
                    String path = "1/Icon";
                    UISprite rUISprite = itemBox.transform.Find(path).GetComponent<UISprite>();
                    rUISprite.spriteName = listBox[i].strBoxIcon;
                    // A click on the box icon opens the reward preview for that row's box.
                    UIEventListener.Get(itemBox.transform.Find(path).gameObject).onClick = OnClick4Box;

                    path = "1/Icon/Label";
                    UILabel rUILabel = itemBox.transform.Find(path).GetComponent<UILabel>();
                    nBoxNum = Game.GetInstance().mainShape.GetGoodsTotalNum(listBox[i].nBoxID);
                    rUILabel.text = "X" + nBoxNum.ToString();

                    itemBox.transform.Find("Title/Name").GetComponent<UILabel>().text = good.strName;
                }

                //Desc
                UInt16 dayUsedTimes = QuestManager.GetInstance().GetBoxTimes(listBox[i].nBoxID);
                string szDesc = StringUtil.GetInstance().GetString(14, 821);
                // {0} 每日可捡拾宝箱次数
                szDesc = String.Format(szDesc, dayUsedTimes);
                itemBox.transform.Find("Label1").GetComponent<UILabel>().text = szDesc;

                //Item 
                Goods key = GoodsReader.GetInstance().FindGoods(listBox[i].nKeyID);
                if (null != key)
                {
                    String path = "2/Icon";
                    UISprite rUISprite = itemBox.transform.Find(path).GetComponent<UISprite>();
                    rUISprite.spriteName = listBox[i].strKeyIcon;

                    path = "2/Icon/Label";
                    UILabel rUILabel = itemBox.transform.Find(path).GetComponent<UILabel>();
                    nKeyNum = Game.GetInstance().mainShape.GetGoodsTotalNum(listBox[i].nKeyID);
                    rUILabel.text = CloverUtils.FormatShow(nKeyNum);
                }

                // Runs the shared update, which sets the counts again and picks the button handler
                // and glow.
                UpdateBox(itemBox);

              }

            boxgrid.repositionNow = true;
        }


        void OnClick4Box(GameObject go)
        {

            // The icon sits at "1/Icon", so its grandparent is the row, which is named by box ID.
            UInt32 itemID = uint.Parse(go.transform.parent.parent.name);
            Goods good = GoodsReader.GetInstance().FindGoods(itemID);
            if (null != good)
            {
                UpdateBoxPreview(itemID);
                boxPrviewPage.SetActive(true);               
            }

        }

        void UpdateBoxPreview(uint boxID)
        {
            List<uint> listRewardIDs = BoxRewardReader.GetInstance().GetTarBoxRewardList(boxID);

            // A null or empty reward list leaves the preview unchanged.
            if (null != listRewardIDs && listRewardIDs.Count > 0)
            {
                GameObject content = boxPrviewPage.transform.Find("Item").gameObject;
                // Every slot icon is cleared first, so slots beyond this box's rewards show
                // nothing. The preview needs at least as many slots as reward IDs.
                for (int i = 0; i < content.transform.childCount; i++)
                {
                    content.transform.GetChild(i).Find("Icon").GetComponent<UISprite>().spriteName = "";
                }
                for (int i = 0; i < listRewardIDs.Count; i++)
                {
                    Goods good = GoodsReader.GetInstance().FindGoods(listRewardIDs[i]);
                    if(null != good )
                    {
                        content.transform.GetChild(i).Find("Icon").GetComponent<UISprite>().spriteName = good.strImage;
                        content.transform.GetChild(i).Find("Icon").GetChild(0).gameObject.name = listRewardIDs[i].ToString();
                        UIEventListener.Get(content.transform.GetChild(i).Find("Icon").gameObject).onClick = CloverUtils.OnClick4Item;

                    }
                }

            }
        }

        #region 领取或者开箱子的动画
        void PlayGotEffect(Transform father)
        {
            // Swaps the claim button for the Got mark and plays the Got and Texture1 animations.
            father.Find("Get").gameObject.SetActive(false);

            GameObject got = father.Find("Got").gameObject;
            got.SetActive(true);
            got.animation.Play();

            GameObject text1 = father.Find("Texture1").gameObject;
            text1.SetActive(true);
            text1.animation.Play();
        }
        #endregion
        /// <summary>
        /// 领取30天登陆的
        /// </summary>
        /// <param name="go"></param>
        void OnGet(GameObject go)
        {
            // Row names are day numbers. The effect plays as soon as the request is sent, without
            // waiting for a reply.
            UInt16 day = UInt16.Parse((go.transform.parent.name));
            NetManager.getInstance().SendSevenSign(day);
            PlayGotEffect(go.transform.parent);
        }

        /// <summary>
        /// 领取在线礼包
        /// </summary>
        /// <param name="go"></param>
        void OnGetOnlineReward(GameObject go)
        {
            // Row names are zero-based, and the request sends them plus one; row "0" asks for
            // reward 1.
            byte index = byte.Parse(go.transform.parent.name);
            NetManager.getInstance().IwantTagOnlineReward((byte)(index+1));
            PlayGotEffect(go.transform.parent);
        }


        void OnSign(GameObject  go)
        {
            UInt16 day = UInt16.Parse((go.transform.parent.name));

            DailyLogin data = QuestManager.GetInstance().FindDailyLogin(day);
            // When the day is in the not-signed state, signing needs at least 50 of goods 50003 in
            // the resource package. Otherwise a message box offers the charge page and nothing is
            // sent.
            if(data.cState == (byte)BaseDef.DOUBLE_SIGN_STATE.DSS_NOT_SIGN)
            {
                UInt32 nSignExtraHas = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
                if(nSignExtraHas < 50)
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.name, CloverUtils.Go2Charge, null);                    
                    return;
                }
            }
            NetManager.getInstance().SendDaySign(day);
        }
        /// <summary>
        /// 领取等级奖励
        /// </summary>
        /// <param name="go"></param>
        public void OnGetLvl(GameObject go)
        {
            // Row names are the 1-based positions set by RefreshLevel.
            UInt16 index = UInt16.Parse((go.transform.parent.name));

            NetManager.getInstance().SendGetLevelSign(index);
            PlayGotEffect(go.transform.parent);
        }

        public void OnOpenBox(GameObject go)
        {
            // Only sends the request. The counts are redrawn when RefreshBox runs again.
            UInt32 itemID = uint.Parse(go.transform.parent.name);
            NetManager.getInstance().SendOpenBox(itemID);
        }

        void OnBuyBox(GameObject go)
        {

            UInt32 itemID = uint.Parse(go.transform.parent.name);

            OpenBox ob = QuestManager.GetInstance().FindBox(itemID);
            uint nBoxNum = Game.GetInstance().mainShape.GetGoodsTotalNum(itemID);
          
            // If the player already holds this box, the key is offered for sale instead of the
            // box.
            if (nBoxNum > 0)
            {
                itemID = ob.nKeyID;
            }

            // The message page is created before the shop lookup and destroyed again when the item
            // has no shop data.
            BoxMessagePage boxPage = UIFactory.Creator<BoxMessagePage>("UI/", "BoxMessagePage", true, true, false);

            ShopItemData data = ShopDataReader.GetInstance().GetTarSellItemData(itemID);
            if (null == data)
            {
                boxPage.DestroyPage();
                return;
            }
            bool bYe = false;
            // A negative shop limit is passed to SetBuyGoods as true.
            if (data.limit <0)
            {
                bYe = true;
            }
            boxPage.SetBuyGoods(itemID, data.price, data.leftTime, bYe);

            boxPage.parent = this.gameObject;

        }



        void Update()
        {
            base.Update();
            // The countdown runs every frame, whichever tab is open.
            UpdateOnlineItemTimeLabel();

            for (int i = 0; i < sevengrid.transform.childCount; i++)
            {
                Transform item = sevengrid.transform.GetChild(i);

                // A row scrolled to world y ≥ 1.0 moves down 1.8 and becomes the next day, up to
                // day 30. With nBottomDay 4, it becomes day 5 and nBottomDay becomes 5.
                if (item.position.y >= 1.0f && nBottomDay < 30)
                {
                    Vector3 position = item.position;
                    position.y -= 1.8f;
                    item.position = position;

                    Fill30Line(item.gameObject, Get30Login(++nBottomDay));
                    item.gameObject.name = nBottomDay.ToString();
                    UpdateSeven(item.gameObject);

                   // Only one row is recycled per frame.
                   break;
                }

                // A row scrolled to world y ≤ −1.0 moves up 1.8 and takes day nBottomDay − 4. With
                // nBottomDay 5, it becomes day 1 and nBottomDay drops back to 4.
                if (item.position.y <= -1.0f && nBottomDay > 4)
                {
                    Vector3 position = item.position;
                    position.y += 1.8f;
                    item.position = position;
                    Fill30Line(item.gameObject, Get30Login(nBottomDay - 4));
                    item.gameObject.name = (nBottomDay - 4).ToString();
                    nBottomDay--;
                    UpdateSeven(item.gameObject);

                   break;
                }
            }

           
        }

    }
}
