/*
 * Runs the quest window, which switches between a main-quest detail tab and a daily-quest list tab
 * and records the active tab in UIFactory.cQuestPage (1 main, 2 daily). InitPage binds widgets and
 * click handlers, then Refresh picks the tab from whether the daily feature is open. The daily tab
 * buckets the player's quests in SortQuest, then AddGridChild fills dayGrid in three passes that
 * share the nGridPos cursor, so existing rows are reused before new ones are instantiated. Each
 * row is named with its quest ID, and the row's button handlers parse that name to claim a reward
 * or jump to the quest's target UI.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    /// <summary>
    /// 任务界面
    /// </summary>
    public class QuestPage : UIPage
    {
        /// <summary>
        /// Main-quest detail panel and daily-list panel; RefreshDes shows the first and hides the
        /// second, RefreshQuest does the reverse.
        /// </summary>
        GameObject mainpage;
        GameObject otherpage;

        UILabel questname;
        UILabel questDes;
        UILabel targetDes;
        UILabel goldlabel;
        UILabel diamondlabel;
        UISprite item;

        /// <summary>
        /// Daily quests bucketed by SortQuest into completed, progress reached but unclaimed, and
        /// still in progress; all three are cleared and rebuilt on each daily refresh.
        /// </summary>
        private List<CQuestEx> listDid = new List<CQuestEx>();
        private List<CQuestEx> listCando = new List<CQuestEx>();
        private List<CQuestEx> listUndo = new List<CQuestEx>();

        UIGrid daygrid;
        /// <summary>
        /// Claim sound assigned to the Get button of each claimable row.
        /// </summary>
        private AudioClip lingqu;
        /// <summary>
        /// Index of the next dayGrid child to fill; RefreshQuest resets it to 0 and it advances
        /// across all three AddGridChild calls, so each bucket starts where the previous one ended.
        /// </summary>
        private int nGridPos = 0;
        private UIDataManager textManager;

        /// <summary>
        /// Sprite names swapped between main_bkg and daily_bkg to mark which tab is active.
        /// </summary>
        string strSelect = "07";
        string strUnSelect = "06";

        public QuestPage() : base()
        {
            // Used to run InitText on each newly loaded row template.
            textManager = new UIDataManager();
        }

        public override void InitPage()
        {
            // Widgets are looked up by name through data, so InitDM must run before any
            // GetUIObject or GetUIElem call.
            data.InitDM(gameObject);
            mainpage = data.GetUIObject("BG_Main");
            otherpage = data.GetUIObject("BG_Other");

            questname = data.GetUIElem<UILabel>("Name");
            questDes = data.GetUIElem<UILabel>("Info1");
            targetDes = data.GetUIElem<UILabel>("Info2");
            goldlabel = data.GetUIElem<UILabel>("Nub1");
            diamondlabel = data.GetUIElem<UILabel>("Nub2");
            item = data.GetUIElem<UISprite>("Icon1");

            lingqu = ResourcesManager.GetInstance().Load("Audio/lingqu") as AudioClip;
            daygrid = data.GetUIElem<UIGrid>("dayGrid");

            // Back, Main and Daily share OnClick, which tells them apart by GameObject name, so
            // these objects must keep those names.
            UIEventListener listener = UIEventListener.Get(data.GetUIObject("Back"));
            listener.onClick = OnClick;

            UIEventListener listenerMainQuest = UIEventListener.Get(data.GetUIObject("Main"));
            listenerMainQuest.onClick = OnClick;

            UIEventListener listenerDailyQuestGO = UIEventListener.Get(data.GetUIObject("Daily"));
            listenerDailyQuestGO.onClick = OnClick;

            UIEventListener listenerFight = UIEventListener.Get(data.GetUIObject("Fight"));
            listenerFight.onClick = OnFight;

            Refresh();
        }

        public void Refresh()
        {
            // When daily quests are locked, the Daily button is hidden and Main takes its place so
            // the tab bar has no gap; when they are open, Main returns to a fixed position and the
            // daily tab is chosen.
            if (!CloverUtils.IsOpen("Daily",false))
            {
                UIFactory.cQuestPage = 1;
                data.GetUIObject("Daily").SetActive(false);
                data.GetUIObject("Main").transform.localPosition = data.GetUIObject("Daily").transform.localPosition;
            }
            else
            {
                UIFactory.cQuestPage = 2;
                data.GetUIObject("Daily").SetActive(true);
                data.GetUIObject("Main").transform.localPosition = new Vector3(-9f, -135.7f, 0f);
            }

            // Refresh always lands on the daily tab when that feature is open, whatever tab was
            // active before.
            switch (UIFactory.cQuestPage)
            {
                case 1:
                    RefreshDes();
                    break;

                case 2:
                    RefreshQuest(true);
                    break;
            }

            RefreshMark();
        }

        /// <summary>
        /// Shows the Notice badge on the Daily button when QuestManager reports a daily remark; it
        /// is recomputed on every Refresh but not on tab clicks.
        /// </summary>
        private void RefreshMark()
        {
            bool bShowRemark = false;
            if (Singleton<QuestManager>.GetInstance().QuestDailyRemark())
            {
                bShowRemark = true;
            }

            data.GetUIObject("Daily").transform.Find("Notice").gameObject.SetActive(bShowRemark);
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        //点击事件
        void OnClick(GameObject go)
        {
            // Unity defers Destroy until the end of the frame, so the main UI can still be
            // restored after DestroyPage returns.
            if (go.name == "Back")
            {
                DestroyPage();
                
                if (Game.GetInstance().mainUI)
                {
                    Game.GetInstance().mainUI.gameObject.SetActive(true);
                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.QUEST_MARK);
                }
            }
            else if (go.name == "Main")
            {
                // Tab clicks set cQuestPage themselves because Refresh is not rerun here.
                UIFactory.cQuestPage = 1;
                RefreshDes();
            }
            else if (go.name == "Daily")
            {
                UIFactory.cQuestPage = 2;
                RefreshQuest(true);
            }
        }

        /// <summary>
        /// Destroys the quest page, moves the game to the globe, creates the chapter select page
        /// and then asks it to go to the quest dungeon; Go2QuestDungeon needs the page that Creator
        /// returns.
        /// </summary>
        void OnFight(GameObject go)
        {
            DestroyPage();
            Game.GetInstance().Go2Globe();
            ChapterSelectPage chapterSelect = UIFactory.Creator<ChapterSelectPage>("UI/Dungeon/", "ChapterSelectPage", true, true, false);
            chapterSelect.Go2QuestDungeon();

        }

        /// <summary>
        /// Fills the main tab from the quest whose ID is stored in mainShape.stMainQuest; if
        /// QuestManager has no such quest, the labels keep their previous text. Only the first
        /// reward goods is shown on item.
        /// </summary>
        private void RefreshDes()
        {
            otherpage.SetActive(false);
            data.GetUIObject("Fight").SetActive(true);

            data.GetUIElem<UISprite>("main_bkg").spriteName = strSelect;
            data.GetUIElem<UISprite>("daily_bkg").spriteName = strUnSelect;
            mainpage.SetActive(true);
            CQuest quest = Singleton<QuestManager>.GetInstance().FindQuest(Game.GetInstance().mainShape.stMainQuest.nQuestID);
            if (quest != null)
            {
                questname.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.QUESTNAME, (uint)quest.nID);
                // The leading spaces indent the first line of the description.
                questDes.text = "       " + StringUtil.GetInstance().GetString(StringUtil.TYPEDID.QUESTDES, (uint)quest.nID);
                targetDes.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.QUESTTARGETDES, (uint)quest.nID);
                goldlabel.text = CloverUtils.FormatShow((uint)quest.nGoldCoin);
                diamondlabel.text = CloverUtils.FormatShow((uint)quest.nYuanBao);
                if (quest.listGoods.Count > 0)
                {
                    Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(quest.listGoods[0].nGoodsID);
                    item.spriteName = goods.strImage;
                    // The icon's first child shows the count, so a reward of 3 shows "X3"; that
                    // child is then renamed to the goods index before CloverUtils.OnClick4Item is
                    // attached to the icon.
                    item.transform.GetChild(0).GetComponent<UILabel>().text = "X" + quest.listGoods[0].nCount;
                    item.transform.GetChild(0).name = goods.dwIndex.ToString();
                    UIEventListener.Get(item.gameObject).onClick = CloverUtils.OnClick4Item;
                }
            }
        }

        /// <summary>
        /// 隐藏所有已创建的子任务项
        /// </summary>
        private void ClearGrid(bool bDaily)
        {
            UIGrid grid = daygrid;
            // Rows are deactivated rather than destroyed, so later fills can reuse them.
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                grid.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Buckets every quest in the player's mapQuest that has a daily config entry and drops
        /// entries FindDailyQuest cannot resolve. A quest flagged bComplete goes to listDid even if
        /// its progress is also full. Otherwise progress at or above nScale makes it claimable (5
        /// of 5 or 6 of 5), and anything less stays in listUndo.
        /// </summary>
        void SortQuest()
        {
            listDid.Clear();
            listCando.Clear();
            listUndo.Clear();
            Dictionary<int, BaseDef.tagQuest> mapQuest = Game.GetInstance().mainShape.mapQuest;
            foreach (KeyValuePair<int, BaseDef.tagQuest> itor in mapQuest)
            {
                CQuestEx quest = null;
                quest = Singleton<QuestManager>.GetInstance().FindDailyQuest(itor.Key);
                if (quest != null)
                {
                    if (itor.Value.bComplete)
                    {
                        listDid.Add(quest);
                    }
                    else if (quest.nCurScale >= quest.nScale)
                    {
                        listCando.Add(quest);
                    }
                    else
                    {
                        listUndo.Add(quest);
                    }
                }
            }
            // Only the in-progress bucket is ordered; the other two keep dictionary enumeration
            // order.
            listUndo.Sort(SortListUndo);
        }

        /// <summary>
        /// 如果两个都未开启，则不管，如果只有一个开启，则放前面，如果都开启了，那把它过
        /// </summary>
        /// <param name="quest2"></param>
        /// <param name="quest1"></param>
        /// <returns></returns>
        private int SortListUndo(CQuestEx quest2, CQuestEx quest1)
        {
            // Comparison puts open quests before unopened ones: first argument open and second not
            // gives -1, the reverse gives 1, and equal openness gives 0. List.Sort is unstable, so
            // quests that are equally open may come out in any order.
            bool b2 = Singleton<QuestManager>.GetInstance().IsTagDailyQuestOpen(quest2);
            bool b1 = Singleton<QuestManager>.GetInstance().IsTagDailyQuestOpen(quest1);

            if (b2)
            {
                if (b1)
                    return 0;
                else
                    return -1;
            }
            else
            {
                if (b1)
                    return 1;
                else
                    return 0;
            }

        }

        /// <summary>
        /// 添加Grid内容
        /// </summary>
        private void AddGridChild(int nGridOld, List<CQuestEx> listData, byte ctype)
        {
            // Writes listData into dayGrid starting at nGridPos. Children below nGridOld, the
            // count taken before any pass, are reactivated and reused, and a QuestItem prefab is
            // instantiated for each position past it. For example, with 4 existing rows and
            // buckets of 2, 3 and 1, the first pass reuses rows 0-1, the second reuses 2-3 and
            // creates one row, and the third creates one more.
            UIGrid grid = daygrid;

            for (int i = 0; i < listData.Count; ++i)
            {
                CQuestEx quest = listData[i];

                GameObject line = null;


                if (nGridPos < nGridOld)
                {
                    line = grid.transform.GetChild(nGridPos).gameObject;
                    line.SetActive(true);
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/Quest/QuestItem") as GameObject;
                    // InitText runs on the loaded template before AddChild clones it under the
                    // grid.
                    textManager.InitText(line);
                    line = NGUITools.AddChild(grid.transform.gameObject, line);
                }

                nGridPos++;

                // OnGetDaily and OnGoDailyClick parse the name of their button's parent back to
                // this quest ID, and OnSelected is bound to the row itself.
                line.name = quest.nID.ToString();
                UIEventListener listener = UIEventListener.Get(line);
                listener.onClick = OnSelected;

                // Only the first reward goods appears on the Diamod slot; if the list is empty or
                // the goods lookup fails, the slot keeps whatever a reused row showed before.
                var listDiamond = quest.listGoods;
                if (listDiamond.Count > 0)
                {
                    Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(listDiamond[0].nGoodsID);
                    if (goods != null)
                    {
                        line.transform.FindChild("Diamod").GetComponent<UISprite>().spriteName = goods.strImage;
                        line.transform.Find("Diamod").GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(listDiamond[0].nCount);
                        // The count label is renamed to the goods ID before
                        // CloverUtils.OnClick4Item is attached to the slot.
                        line.transform.Find("Diamod").GetChild(0).name = listDiamond[0].nGoodsID.ToString();
                        UIEventListener.Get(line.transform.Find("Diamod").gameObject).onClick = CloverUtils.OnClick4Item;
                    }
                }

                GameObject get = line.transform.Find("Get").gameObject;
                GameObject got = line.transform.Find("Got").gameObject;
                GameObject golabel = line.transform.Find("GO").gameObject;
                UILabel labelget = line.transform.Find("Get/Background/Label").GetComponent<UILabel>();

                // ctype picks the row state. 1 (completed) shows Got only. 2 (claimable) shows an
                // active Get wired to OnGetDaily with the claim sound. 3 (in progress) shows GO
                // when the quest is open, or a greyed Get with no background sprite and no sound
                // when it is not.
                if (ctype == 1)
                {
                    got.SetActive(true);
                    get.SetActive(false);
                    golabel.SetActive(false);
                }
                else if (ctype == 2)
                {
                    got.SetActive(false);
                    get.SetActive(true);
                    golabel.SetActive(false);

                    line.transform.Find("Get/Background").GetComponent<UISprite>().spriteName = "14";
                    get.GetComponent<UIPlaySound>().audioClip = lingqu;
                    labelget.text = StringUtil.GetInstance().GetString(14, 716);
                    UIEventListener get_click = UIEventListener.Get(get);
                    get_click.onClick = OnGetDaily;
                }
                else if (ctype == 3)
                {
                    bool b = Singleton<QuestManager>.GetInstance().IsTagDailyQuestOpen(quest);
                    get.SetActive(!b);
                    got.SetActive(false);
                    golabel.SetActive(b);
                    get.GetComponent<UIPlaySound>().audioClip = null;
                    if (!b)
                    {
                        line.transform.Find("Get/Background").GetComponent<UISprite>().spriteName = null;
                        labelget.text = StringUtil.GetInstance().GetString(14, 715);
                        labelget.color = Color.grey;
                    }

                    // GO gets OnGoDailyClick whether or not it is shown.
                    UIEventListener get_click = UIEventListener.Get(golabel);
                    get_click.onClick = OnGoDailyClick;
                }

                FillQuestData(line, quest);
            }
        }

        /// <summary>
        /// Switches to the daily tab and rebuilds dayGrid in display order: claimable first, then
        /// in progress, then completed. childCount is read once before filling, so rows added
        /// during the passes are not treated as reusable.
        /// </summary>
        private void RefreshQuest(bool bClick)
        {
            mainpage.SetActive(false);
            otherpage.SetActive(true);
            data.GetUIObject("Fight").SetActive(false);

            data.GetUIElem<UISprite>("main_bkg").spriteName = strUnSelect;
            data.GetUIElem<UISprite>("daily_bkg").spriteName = strSelect;
            data.GetUIObject("dayGrid").SetActive(true);

            SortQuest();
            nGridPos = 0;
            int childCount = daygrid.transform.childCount;
            AddGridChild(childCount, listCando, 2);
            AddGridChild(childCount, listUndo, 3);
            AddGridChild(childCount, listDid, 1);

            // Rows left over from a longer earlier list are hidden; for example, 6 existing rows
            // and 4 quests hide rows 4 and 5.
            while (nGridPos < childCount)
            {
                daygrid.transform.GetChild(nGridPos).gameObject.SetActive(false);
                nGridPos++;
            }
            // Asks UIGrid to lay out the active children again.
            daygrid.repositionNow = true;
        }

        /// <summary>
        /// Fills a row's icon, name, description and progress text. Progress is clamped to the
        /// target, so 7 of 5 shows "5/5" and 2 of 5 shows "2/5".
        /// </summary>
        private void FillQuestData(GameObject line, CQuestEx quest)
        {
            UISprite sprite = line.transform.Find("Icon").GetComponent<UISprite>();
            sprite.spriteName = quest.strIcon;

            UILabel label = line.transform.Find("Name").GetComponent<UILabel>();
            label.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.OTHERQUESTNAME, (uint)quest.nID);

            UILabel labelDes = line.transform.Find("Info").GetComponent<UILabel>();
            labelDes.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.OTHERQUESTDES, (uint)quest.nID);

            UILabel labelProgress = line.transform.Find("Progress").GetComponent<UILabel>();
            if (quest.nCurScale >= quest.nScale)
            {
                labelProgress.text = quest.nScale.ToString() + "/" + quest.nScale.ToString();
            }
            else
            {
                labelProgress.text = quest.nCurScale.ToString() + "/" + quest.nScale.ToString();
            }
        }

        /// <summary>
        /// Handles the GO button by parsing the quest ID from the row name. If the quest is open,
        /// the game is in NORMAL state and the main UI exists, it follows the quest's auto-open
        /// route for tagUIName. The page is hidden and the main UI shown before AutoOpenTagUI runs
        /// from step 0; on failure both are switched back, and on success the page is destroyed.
        /// For an unopened quest, the button is simply hidden.
        /// </summary>
        void OnGoDailyClick(GameObject go)
        {
            int nId = int.Parse(go.transform.parent.name);
            CQuestEx quest = Singleton<QuestManager>.GetInstance().FindDailyQuest(nId);
            if (quest == null)
            {
                Debug.LogError("没有在配置中找到此任务：" + nId);
                return;
            }

            if (Singleton<QuestManager>.GetInstance().IsTagDailyQuestOpen(quest))
            {
                if (Game.GetInstance().GetGameState() == GameState.NORMAL && Game.GetInstance().mainUI != null)
                {
                    List<AutoUIData> list = Singleton<AutoUIReader>.GetInstance().GetTagUIAutoWay(quest.tagUIName);
                    if (list != null)
                    {
                        this.gameObject.SetActive(false);
                        Game.GetInstance().mainUI.gameObject.SetActive(true);
                        bool bOk = CloverUtils.AutoOpenTagUI(list, 0);
                        if (!bOk)
                        {
                            gameObject.SetActive(true);
                            Game.GetInstance().mainUI.gameObject.SetActive(false);
                        }
                        else
                        {
                            DestroyPage();
                        }
                    }
                    
                }
            }
            else
            {
                go.SetActive(false);
            }
        }

        /// <summary>
        /// Claiming only sends the finish request to the server, and only once progress has reached
        /// the target; nothing on the page changes here.
        /// </summary>
        void OnGetDaily(GameObject go)
        {
            int nId = int.Parse(go.transform.parent.name);
            CQuestEx quest = Singleton<QuestManager>.GetInstance().FindDailyQuest(nId);
            if (quest != null)
            {
                if (quest.nCurScale >= quest.nScale)
                {
                    NetManager.getInstance().SendFinishQuestMsg(nId);
                }
            }
        }

        /// <summary>
        /// Clears the Selected highlight on every row in the grid and sets it on the clicked row.
        /// Every sibling must have a Selected child, because Transform.Find returns null otherwise.
        /// </summary>
        void OnSelected(GameObject go)
        {
            Transform tran = go.transform.parent;
            for (int i = 0; i < tran.transform.childCount; i++)
            {
                tran.transform.GetChild(i).Find("Selected").transform.gameObject.SetActive(false);
            }

            go.transform.Find("Selected").gameObject.SetActive(true);

            go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
        }
    }
}
