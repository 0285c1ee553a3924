/*
 * Shows the borderlands raid screen with two tabs chosen by robState: a list of players that can
 * be raided and a revenge list of players who raided this one. Both lists are read from the
 * BorderlandsReader singleton. UpdateView picks the tab, styles the tab buttons and refills the
 * matching grid. Each grid row is named with the target's Guid, so the click handlers and
 * OnPlayerClick can recover that Guid from the row. Every button routes to OnClick, which branches
 * on the clicked object's name. Update runs every frame on the raid tab to count down the refresh
 * cooldown and each target's protection time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using CalriVex;

namespace CalriVex
{
    public class BorderRobPage : UIPage
    {
        public UIGrid robGrid;

        private UIGrid revGrid;

        private GameObject robView;

        private GameObject revView;

        private GameObject brDetail;

        private UILabel times;

        /// <summary>
        /// Target of the last "Rob" click. It is kept in a field because BCQ runs later, after the
        /// player confirms the paid raid, and still needs it.
        /// </summary>
        private Guid guid;

        private UILabel nextQuestRobTime;

        /// <summary>
        /// Used to run InitText on each row prefab before NGUITools.AddChild copies it into a grid.
        /// </summary>
        private UIDataManager textManager = new UIDataManager();

        /// <summary>
        /// 1 selects the raid tab and 2 the revenge tab. UpdateView ignores any other value, so
        /// nothing is shown until a tab button sets it.
        /// </summary>
        public byte robState;

        public override void InitPage()
        {
            // Must run first: every GetUIElem/GetUIObject lookup below finds elements by name
            // through the data manager it sets up.
            data.InitDM(gameObject);

            gameObject.transform.localPosition = new Vector3(0, 0, -2);

            robGrid = data.GetUIElem<UIGrid>("RobGrid");
            revGrid = data.GetUIElem<UIGrid>("RevangeGrid");

            robView = data.GetUIObject("RobListView");
            revView = data.GetUIObject("RevangeListView");
            brDetail = data.GetUIObject("RobDetail");

            times = data.GetUIElem<UILabel>("RobTime");
            nextQuestRobTime = data.GetUIElem<UILabel>("Time");

            // All buttons share one handler that branches on GameObject.name, so these objects
            // must keep their names for the clicks to work.
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;

            UIEventListener.Get(data.GetUIObject("Refresh")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("RobList")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("RevangeList")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Detail")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("CollideHDetail")).onClick = OnClick;
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(gameObject);
        }

        #region 更新显示相关

        /// <summary>
        /// Tab styling is refreshed before the content. Only the raid tab shows the rob-count label
        /// and refills robGrid; the revenge tab refills revGrid instead.
        /// </summary>
        public void UpdateView()
        {
            ShowTypeSelect();
            if (robState == 1)
            {
                data.GetUIElem<UILabel>("Title").text = StringUtil.GetInstance().GetString(14, 612);
                robView.SetActive(true);
                revView.SetActive(false);
                times.gameObject.SetActive(true);
                UpdateView4RobGrid();
            }
            else if (robState == 2)
            {
                data.GetUIElem<UILabel>("Title").text = StringUtil.GetInstance().GetString(14, 613);
                robView.SetActive(false);
                revView.SetActive(true);
                times.gameObject.SetActive(false);
                UpdateView4RevGrid();
            }
        }

        /// <summary>
        /// Rebuilds robGrid from robList. It reuses existing child rows by index, instantiates the
        /// RobLine prefab for any extra entries and destroys rows left over beyond the list.
        /// </summary>
        private void UpdateView4RobGrid()
        {
            // Shows the remaining and maximum rob counts, for example 2 of 5 as "2/5".
            times.text = Singleton <BorderlandsReader>.GetInstance().wRobTimes + "/" + Singleton<BorderlandsReader>.GetInstance().nMaxRobTimes;
            data.GetUIElem<UILabel>("Cost").text = CloverUtils.FormatShow(Singleton<BorderlandsReader>.GetInstance().price4RefreshRob);
            // 仅当冷却时间存在时才显示出“刷新列表所需红钻”
            if (Singleton<BorderlandsReader>.GetInstance().nextQuestRobTime - Game.GetInstance().GetServerTime() > new System.TimeSpan(0))
            {
                data.GetUIObject("Cost").SetActive(true);
            }

            for (int tempCount = 0; tempCount < Singleton<BorderlandsReader>.GetInstance().robList.Count; ++tempCount)
            {
                BorderRobData temp = Singleton<BorderlandsReader>.GetInstance().robList[tempCount];
                GameObject go = null;
                // A row already present at this index is reused, so stale labels from an earlier
                // fill get overwritten below.
                if (robGrid.transform.childCount > tempCount)
                {
                    go = robGrid.transform.GetChild(tempCount).gameObject;
                }
                else
                {
                    go = ResourcesManager.GetInstance().Load("UI/Borderlands/RobLine") as GameObject;
                    textManager.InitText(go);
                    go = NGUITools.AddChild(robGrid.gameObject, go);
                }
                // The row name is the only link from a clicked child back to its target; OnClick
                // ("Rob") and OnPlayerClick parse it as a Guid.
                go.name = temp.guid.ToString();

                // 抢夺按钮部分
                if (!temp.isSuccessRob)
                {
                    // A target not yet raided gets the raid caption and a live button.
                    go.transform.Find("Rob/Label001").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 612);
                    UIEventListener.Get(go.transform.Find("Rob").gameObject).onClick = OnClick;
                }
                else
                {
                    // An already-raided target gets a dead button. Update later writes a
                    // protection countdown into the label and re-attaches OnClick once cdTime
                    // passes.
                    UIEventListener.Get(go.transform.Find("Rob").gameObject).onClick = null;
                }

                // 高利润标签部分
                if (0 == temp.manState)
                {
                    go.transform.Find("HighProfit").GetComponent<UISprite>().spriteName = "76";
                }
                else
                {
                    go.transform.Find("HighProfit").GetComponent<UISprite>().spriteName = "75";
                }
                go.transform.Find("Head/Icon").GetComponent<UISprite>().spriteName = temp.strHeadICon;
                go.transform.Find("Head/Level").GetComponent<UILabel>().text = temp.wLevel.ToString();
                go.transform.Find("Name").GetComponent<UILabel>().text = temp.strName;
                go.transform.Find("Fight/Number").GetComponent<UILabel>().text = temp.dwFight.ToString();
                UIEventListener.Get(go.transform.Find("Head").gameObject).onClick = OnPlayerClick;

                // 奖品部分
                {
                    // Reward entries fill slots I0, I1 and so on in dictionary order. The
                    // displayed count is a tenth of the stored value, truncated, so 250 shows as
                    // 25 and 9 shows as 0.
                    int tempCount1 = 0;
                    foreach(KeyValuePair<uint, int> goodsKvp in temp.goodsDic)
                    {
                        Goods thisGoods = Singleton<GoodsReader>.GetInstance().FindGoods(goodsKvp.Key);
                        go.transform.Find("Item/I" + tempCount1 + "/Icon").GetComponent<UISprite>().spriteName = thisGoods.strImage;
                        go.transform.Find("Item/I" + tempCount1 + "/Num").GetComponent<UILabel>().text = CloverUtils.FormatShow((uint)(goodsKvp.Value * 0.1f));
                        ++tempCount1;
                    }
                    // Slots the dictionary did not reach are blanked, up to three slots, so a
                    // reused row shows no rewards left over from its earlier target.
                    for (; tempCount1 < 3; ++tempCount1)
                    {
                        go.transform.Find("Item/I" + tempCount1 + "/Icon").GetComponent<UISprite>().spriteName = null;
                        go.transform.Find("Item/I" + tempCount1 + "/Num").GetComponent<UILabel>().text = "";
                    }
                }
            }

            //要删掉的部分
            {
                // Destroy only takes effect at the end of the frame, so childCount and the child
                // indices stay stable while the loop runs.
                for (int tempCount = Singleton<BorderlandsReader>.GetInstance().robList.Count; tempCount < robGrid.transform.childCount; ++tempCount)
                {
                    GameObject.Destroy(robGrid.transform.GetChild(tempCount).gameObject);
                }
                // Asks the grid to lay out its children again after rows were added, reused or
                // removed.
                robGrid.repositionNow = true;
            }
        }

        /// <summary>
        /// Fills revGrid in the same reuse-or-instantiate way. The red-diamond cost label is hidden
        /// because refreshing only applies to the raid tab.
        /// </summary>
        private void UpdateView4RevGrid()
        {
            data.GetUIObject("Cost").SetActive(false);
            List<RevangeData> listRD = Singleton<BorderlandsReader>.GetInstance().revangeList;
            // Sorts the reader's own list in place, so other users of revangeList also see the new
            // order.
            listRD.Sort(SortFunc4ListRevange);
            for (ushort tempCount = 0, childCount = (ushort)listRD.Count; tempCount < childCount; ++tempCount)
            {
                // dwRobTime is stored in the server's time format and is converted here before its
                // date parts are shown.
                DateTime robTime = CloverUtils.CPlusTime2CSharp(listRD[tempCount].dwRobTime);
                GameObject go = null;
                if (revGrid.transform.childCount > tempCount)
                {
                    go = revGrid.transform.GetChild(tempCount).gameObject;
                }
                else
                {
                    go = ResourcesManager.GetInstance().Load("UI/Borderlands/RevengeLine") as GameObject;
                    textManager.InitText(go);
                    go = NGUITools.AddChild(revGrid.gameObject, go);
                }
                go.name = listRD[tempCount].guid.ToString();
                go.transform.Find("Head/Icon").GetComponent<UISprite>().spriteName = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(listRD[tempCount].wMilitaryRank, listRD[tempCount].cSex);
                go.transform.Find("Name").GetComponent<UILabel>().text = listRD[tempCount].name;
                // Only the date is shown, without zero padding, joined by dashes.
                go.transform.Find("Time").GetComponent<UILabel>().text = robTime.Year + "-" + robTime.Month + "-" + robTime.Day;
                go.transform.Find("Head/Level").GetComponent<UILabel>().text = listRD[tempCount].level.ToString();
                go.transform.Find("Fight/Number").GetComponent<UILabel>().text = listRD[tempCount].fight.ToString();
                UIEventListener.Get(go.transform.Find("Revenge").gameObject).onClick = OnClick;
                UIEventListener.Get(go.transform.Find("Head").gameObject).onClick = OnPlayerClick;
                int tempCount1 = 0;
                for (int revSize = listRD[tempCount].goodsList.Count; tempCount1 < revSize; ++tempCount1)
                {
                    Goods thisGoods = Singleton<GoodsReader>.GetInstance().FindGoods(listRD[tempCount].goodsList[tempCount1].nGoodsID);
                    if (null != thisGoods)
                    {
                        go.transform.Find("Item/I" + tempCount1 + "/Icon").GetComponent<UISprite>().spriteName = thisGoods.strImage;
                        go.transform.Find("Item/I" + tempCount1 + "/Num").GetComponent<UILabel>().text = CloverUtils.FormatShow(listRD[tempCount].goodsList[tempCount1].nCount);
                    }
                }
                // Clears the remaining reward slots up to three, as in the raid grid.
                for (; tempCount1 < 3; ++tempCount1)
                {
                    go.transform.Find("Item/I" + tempCount1 + "/Icon").GetComponent<UISprite>().spriteName = null;
                    go.transform.Find("Item/I" + tempCount1 + "/Num").GetComponent<UILabel>().text = "";
                }
            }
            //要删掉的部分
            for (int tempCount = listRD.Count, childCount = revGrid.transform.childCount; tempCount < childCount; ++tempCount)
            {
                GameObject.Destroy(revGrid.transform.GetChild(tempCount).gameObject);
            }
            revGrid.repositionNow = true;
        }

        /// <summary>
        /// Orders later raids first. If dwRobTime is 200 for one entry and 100 for another, the 200
        /// entry goes first. On equal times the higher level goes first, so levels 40 and 30 order
        /// as 40, 30.
        /// </summary>
        int SortFunc4ListRevange(RevangeData rd1, RevangeData rd0)
        {
            int ret = 0;
            if (rd0.dwRobTime < rd1.dwRobTime)
            {
                ret = -1;
            }
            if (rd0.dwRobTime > rd1.dwRobTime)
            {
                ret = 1;
            }
            if (0 == ret)
            {
                if (rd0.level < rd1.level)
                {
                    ret = -1;
                }
                if (rd0.level > rd1.level)
                {
                    ret = 1;
                }
            }
            //排序的目的就是后进入的排在前面
            return ret;
        }

        /// <summary>
        /// Gives the current tab's button the selected colour, sprite and size, and the other tab's
        /// button the plain look. On the revenge tab the two buttons are swapped first, so the same
        /// code highlights RevangeList.
        /// </summary>
        private void ShowTypeSelect()
        {
            GameObject goRev = data.GetUIObject("RevangeList");
            GameObject goRob = data.GetUIObject("RobList");
            if (2 == robState)
            {
                GameObject Tmp = goRev;
                goRev = goRob;
                goRob = Tmp;
            }
            //反之亦然
            UISprite revBG = goRev.transform.Find("Background").GetComponent<UISprite>();
            goRev.transform.Find("Background").GetChild(0).GetComponent<UILabel>().color = Color.white;
            UISprite robBG = goRob.transform.Find("Background").GetComponent<UISprite>();
            goRob.transform.Find("Background").GetChild(0).GetComponent<UILabel>().color = CloverUtils.Selected;

            // The two styles differ in sprite, size and vertical offset so the selected tab stands
            // out from the other.
            revBG.spriteName = "77";
            revBG.height = 62;
            revBG.width = 187;
            revBG.transform.localPosition = new Vector3(0, 3.26f, 0);
            robBG.spriteName = "78";
            robBG.height = 73;
            robBG.width = 184;
            robBG.transform.localPosition = new Vector3(0, -4.57f, 0);
        }

        #endregion

        /// <summary>
        /// Lets other code trigger a button by name as if it were clicked. An unknown name only
        /// logs an error.
        /// </summary>
        public void AutoClick(string objName)
        {
            GameObject auto = data.GetUIObject(objName);
            if(auto)
            {
                OnClick(auto);
            }
            else
            {
                Debug.LogError(gameObject.name + "没有名称为" + objName + "的物体!");
            }
        }

        /// <summary>
        /// Handles every button on this page, chosen by the clicked object's name.
        /// </summary>
        private void OnClick(GameObject go)
        {
            #region 选择
            #region 抢夺榜
            if ("RobList" == go.name)
            {
                if (robState == 1)
                {
                    return;
                }
                else
                {
                    // 此按钮只有在抢夺页才显示
                    data.GetUIObject("Refresh").SetActive(true);
                }
                // The tab is changed only after the early return, so clicking the active tab does
                // not redraw the page.
                robState = 1;
                UpdateView();
            }
            #endregion
            #region 复仇榜
            else if ("RevangeList" == go.name)
            {
                if (robState == 2)
                {
                    return;
                }
                else
                {
                    // 进入这里，“刷新”按钮肯定不显示
                    data.GetUIObject("Refresh").SetActive(false);
                }
                robState = 2;
                UpdateView();
                // 玩家查看大页面的时候前端来清楚数据
                Game.GetInstance().DeleteTagTypeShortInfo(4);
            }
            #endregion
            #endregion
            #region 抢夺（决定抢夺什么人之前，还需要次数和花费）
            else if ("Rob" == go.name)
            {
                // Marks the coming battle as a raid rather than revenge; the Revenge branch sets
                // this to false.
                Singleton<BorderlandsReader>.GetInstance().isBorderRob = true;
                // The Rob button sits directly under its row, whose name is the target Guid.
                guid = new Guid(go.transform.parent.name);
                // Free raid counts are used first. When they run out, VIP counts are used, which
                // cost goods (dwRobCostID × nRobCostNum). With neither left, a tip is shown.
                if (Singleton<BorderlandsReader>.GetInstance().wRobTimes > 0)
                {
                    NetManager.getInstance().BattleReady4PVP(guid, 0);
                    Singleton<BorderlandsReader>.GetInstance().robGuid = guid;
                } 
                else if (0 < Singleton<BorderlandsReader>.GetInstance().wRobTimes4Vip)
                {
                    // The cost is only checked here. The battle request is sent from BCQ after the
                    // player confirms the message box.
                    if (Game.GetInstance().mainShape.FindGoodsINResPkg(Singleton<BorderlandsReader>.GetInstance().dwRobCostID) >= Singleton<BorderlandsReader>.GetInstance().nRobCostNum)
                    {
                        // The prompt joins the cost amount and goods name, for example "10" plus
                        // the item name. The remaining VIP count is passed along, and BCQ is the
                        // confirm callback.
                        CloverUtils.OpenMessageBox(string.Format(StringUtil.GetInstance().GetString(14, 610), Singleton<BorderlandsReader>.GetInstance().nRobCostNum + Singleton<GoodsReader>.GetInstance().FindGoods(Singleton<BorderlandsReader>.GetInstance().dwRobCostID).strName), BaseDef.MSGBOX_TYPE.NORMAL, Singleton<BorderlandsReader>.GetInstance().wRobTimes4Vip, BCQ);
                    }
                    else
                    {
                        if (Singleton<BorderlandsReader>.GetInstance().dwRobCostID == 50003)
                        { // 此物品ID是红钻
                            // When the missing cost item is this ID, the player is sent to the
                            // recharge prompt; any other item only gets a shortage tip.
                            CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.transform.parent.name, CloverUtils.Go2Charge);
                        }
                        else
                        {
                            Game.GetInstance().ShowTips(Singleton<GoodsReader>.GetInstance().FindGoods(Singleton<BorderlandsReader>.GetInstance().dwRobCostID).strName + StringUtil.GetInstance().GetString(11, 105), null, 0, true, 0.8f);
                        }
                    }
                } 
                else
                {
                    // Shown when both free and VIP raid counts are zero.
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 206), null, 0, true, 0.8f);
                }
            }
            #endregion
            #region 复仇
            else if ("Revenge" == go.name)
            {
                // A local Guid is used here. Revenge never goes through BCQ, so the guid field is
                // left unchanged.
                Guid guid = new Guid(go.transform.parent.name);
                NetManager.getInstance().BattleReady4PVP(guid, 0);
                Singleton<BorderlandsReader>.GetInstance().isBorderRob = false;
                Singleton<BorderlandsReader>.GetInstance().revangeTarget = guid;
                // Clears robGuid so the coming battle is not taken for a raid on the last raid
                // target.
                Singleton<BorderlandsReader>.GetInstance().robGuid = Guid.Empty;
            }
            #endregion
            #region 刷新
            else if ("Refresh" == go.name)
            {
                // The flag is sent as 1 only when the cooldown has not run out. An expired
                // cooldown sends 0.
                byte isServerRefresh = 0;
                //计算cd剩余时间，大于0则说明还在cd期间
                if ((Singleton<BorderlandsReader>.GetInstance().nextQuestRobTime - Game.GetInstance().GetServerTime()).TotalSeconds > 0)
                {
                    // 主动刷新列表，但是处在cd期间，不是协议上所描述的“服务端主动刷新”
                    isServerRefresh = 1;
                }
                {
                    // Refreshing is always paid in goods ID 50003, checked against
                    // price4RefreshRob whatever the cooldown state.
                    uint HaveGoodsNum = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
                    if (HaveGoodsNum < Singleton<BorderlandsReader>.GetInstance().price4RefreshRob)
                    {
                        CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.transform.parent.name, CloverUtils.Go2Charge);
                    }
                    else
                    {
                        // The refresh is requested first. A purchase is recorded only when a price
                        // is charged, so a free refresh (price 0) records nothing.
                        NetManager.getInstance().QuestBorderRobData(isServerRefresh);
                        //购买了之后才会触发这个请求
                        if (Singleton<BorderlandsReader>.GetInstance().price4RefreshRob > 0)
                        {
                            CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Border_RefreshTarget, Singleton<BorderlandsReader>.GetInstance().price4RefreshRob, 1);
                        }
                    }
                }
            }
            #endregion
            #region 返回
            else if ("Back" == go.name)
            {
                // The page is hidden, not destroyed, so it can be shown again. The borderlands
                // main page is then told to refresh its marks.
                gameObject.SetActive(false);
                GameObject borderPage = CloverUtils.GetUIObjByName("BorderlandsPage");
                if (borderPage)
                {
                    borderPage.GetComponent<BorderlandsPage>().isClick = true;
                    borderPage.GetComponent<BorderlandsPage>().RefreshMark();
                }
            }
            #endregion
            #region 掠夺详情
            else if ("Detail" == go.name)
            {
                // Detail opens the detail panel, and CollideHDetail closes it again.
                brDetail.SetActive(true);
            }
            #endregion
            #region 碰撞详情
            else if ("CollideHDetail" == go.name)
            {
                brDetail.SetActive(false);
            }
            #endregion
        }

        /// <summary>
        /// Confirm callback of the paid raid. It sends the battle request with the second argument
        /// 1, whereas free raids and revenge send 0. It records the target, and records a purchase
        /// only when the cost goods is ID 50003.
        /// </summary>
        private void BCQ()
        {
            NetManager.getInstance().BattleReady4PVP(guid, 1);
            Singleton<BorderlandsReader>.GetInstance().robGuid = guid;
            if (50003 == Singleton<BorderlandsReader>.GetInstance().dwRobCostID)
            {
                CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Border_BuyRobTime, Singleton<BorderlandsReader>.GetInstance().nRobCostNum, 1);
            }
        }

        /// <summary>
        /// Called on a row's Head object. It rebuilds the target's info from the row's own widgets:
        /// the Guid from the row name, plus the icon, level, name and fight labels. The level and
        /// fight labels were written with ToString by the update methods, so parsing them gives
        /// back the original numbers.
        /// </summary>
        private void OnPlayerClick(GameObject go)
        {
            System.Guid uuid = new Guid(go.transform.parent.name);
            string headIcon = go.transform.Find("Icon").GetComponent<UISprite>().spriteName;
            uint fight = uint.Parse(go.transform.parent.Find("Fight/Number").GetComponent<UILabel>().text);
            tagPlayerInfo info = new tagPlayerInfo
            {
                nLevel = ushort.Parse(go.transform.Find("Level").GetComponent<UILabel>().text),
                strName = go.transform.parent.Find("Name").GetComponent<UILabel>().text
            };
            Singleton<PVPDataReader>.GetInstance().AddPlayerInfo(uuid, info, fight, headIcon);
        }

        void Update()
        {
            if (robState == 1)
            {
                // All countdowns on the raid tab use server time, so they do not depend on the
                // device clock.
                DateTime now = Game.GetInstance().GetServerTime();
                //当前时间晚于下次抢夺信息的请求时间
                TimeSpan leftHoldTime = Singleton<BorderlandsReader>.GetInstance().nextQuestRobTime - now;
                if (leftHoldTime.TotalSeconds > 0)
                {
                    // 处在冷却期间
                    if (nextQuestRobTime.gameObject.activeSelf)
                    {
                        // Shows the cooldown as hh:mm:ss, for example 1 h 5 min 9 s as "01:05:09".
                        nextQuestRobTime.text = leftHoldTime.Hours.ToString("D2") + ":" + leftHoldTime.Minutes.ToString("D2") + ":" + leftHoldTime.Seconds.ToString("D2");
                    }
                }
                else
                {
                    // 不再冷却期间
                    data.GetUIObject("Cost").SetActive(false);
                    // Once the cooldown ends, the refresh cost label is hidden and the reader's
                    // isQuestRobData flag is cleared.
                    Singleton<BorderlandsReader>.GetInstance().isQuestRobData = false;
                }
                // 玩家未进行抢夺，则可以检查抢夺玩家是否还受保护，如仍受保护则更新时间，否则显示“战斗”
                for (int tempCount = 0; tempCount < robGrid.transform.childCount; ++tempCount)
                {
                    // The grid can hold more children than robList has entries, for example rows
                    // destroyed this frame that are not yet gone, so only indices inside the list
                    // are read.
                    if (Singleton<BorderlandsReader>.GetInstance().robList.Count > tempCount)
                    {
                        BorderRobData temp = Singleton<BorderlandsReader>.GetInstance().robList[tempCount];
                        // 玩家未进行抢夺，则可以检查抢夺玩家是否还受保护，如仍受保护则更新时间，否则显示“战斗”
                        if (temp.isSuccessRob)
                        {
                            Transform trans = robGrid.transform.GetChild(tempCount);
                            // 当前时间晚于玩家的保护时间
                            TimeSpan timeSpan = temp.cdTime - now;
                            // A target raided earlier stays locked while cdTime is still ahead,
                            // and its Rob button shows the protection time left.
                            if (timeSpan.TotalSeconds > 0)
                            {
                                //尚处于保护时间内
                                UILabel time = trans.Find("Rob/Label001").GetComponent<UILabel>();
                                // Same hh:mm:ss format as the cooldown, written into the Rob
                                // button's label.
                                time.text = timeSpan.Hours.ToString("D2") + ":" + timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
                            }
                            else
                            {
                                //已过保护时间
                                UILabel time = trans.Find("Rob/Label001").GetComponent<UILabel>();
                                time.text = StringUtil.GetInstance().GetString(14, 612);
                                // Clearing the flag on the shared BorderRobData means a later
                                // UpdateView4RobGrid also builds this row with a live button.
                                temp.isSuccessRob = false;
                                UIEventListener.Get(trans.Find("Rob").gameObject).onClick = OnClick;
                            }
                        }
                    }
                }
            }
        }
    }
}
