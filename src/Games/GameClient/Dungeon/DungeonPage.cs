/*
 * Lists up to 15 dungeons of one chapter for the mode given by the normal flag. It shows details
 * and chapter rewards for the selected dungeon and starts battles, sweeps, resets and reward
 * claims. InitPage caches widgets and binds buttons named "0" to "14", whose names are parsed back
 * into list positions. SetChapterID must then load a chapter: it sets the unlocked count, styles
 * each button and selects the last unlocked dungeon through SetDungeonInfo. currentPos, set only
 * by SetDungeonInfo, is the dungeonList index that Fight, SD and the reset confirmation act on.
 * Back0 routes to the page named in DungeonDataReader.dungeonParent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class DungeonPage : UIPage
    {
        /// <summary>
        /// Button count; a chapter's dungeon list must fit within it, since entries index
        /// dungeonBtn directly, and it also sets the scroll bar's range.
        /// </summary>
        const int maxDungeonCount = 15;

        // 副本名称
        public UILabel dungeonName;
        // 副本描述
        public UILabel dungeonDesc;
        // 体力数值
        public UILabel tili;
        // 金钱
        public UILabel money;
        // 指挥官经验
        public UILabel commanderExp;
        // 奖励部队经验
        public UILabel troopExp;
        // 物品奖励
        public GameObject[] items;
        public UIButton fight;
        public UIButton sd;
        public UIScrollBar scroll;
        public UITexture texture;
        public UIButton[] dungeonBtn;

        /// <summary>
        /// Replaced, not filled, by SetChapterID; its order is the button order.
        /// </summary>
        List<DungeonData> dungeonList;
        /// <summary>
        /// Selected index into dungeonList; while it is -1, Fight does nothing and SD shows a tip.
        /// </summary>
        int currentPos;

        // 历史章节ID
        int m_nChapterID = 0;
        // 历史奖励ID
        int m_nRewardID = 0;
        // 历史奖励星级
        ushort[] m_nRewardStar = new ushort[2];
        // 历史奖励领取状态
        bool[] m_bRewardState = new bool[2];

        /// <summary>
        /// How many leading buttons are unlocked; positions at or past it are styled locked and
        /// cannot be fought or swept.
        /// </summary>
        int validDungeonCount = 0;

        /// <summary>
        /// One-based button number read by SetScrollValue; SetChapterID sets it to the unlocked
        /// count, Go2TargetDungeon to the last two digits of a dungeon ID.
        /// </summary>
        int targetDungeonID = 0;

        // 正常副本
        bool normal = true;

        GameObject fightBtn_effect;

        /// <summary>
        /// May be null; when set, its isSelfFight decides whether Fight records the chapter marker.
        /// </summary>
        public GameObject m_goChapterPage;
        public GameObject fx001;
        public GameObject fx002;

        /// <summary>
        /// Chapter ID of the active main quest, or -1; divided by 1000 it is compared with the
        /// shown chapter, and it is compared directly with dungeon IDs for the quest highlight.
        /// </summary>
        int currentQuest = -1;

        // 任务指引，前往目标副本
        public void Go2TargetDungeon(int dungeonID)
        {
            DungeonData dungeon = Singleton<DungeonDataReader>.GetInstance().GetDungeonData(dungeonID);
            // Only the last two digits pick the button: dungeon 2107 gives 7, which selects button
            // index 6.
            targetDungeonID = dungeonID % 100;
            DungeonBtnOnClick(dungeonBtn[targetDungeonID - 1].gameObject);
            // The scroll position is applied 0.06 s later through Unity's Invoke, using the value
            // just stored.
            Invoke("SetScrollValue", 0.06f);
        }

        public DungeonPage()
        {
            // Only field defaults are set here; widgets are looked up later in InitPage.
            uiID = "DungeonPage";
            dungeonList = new List<DungeonData>();

            currentPos = -1;

            // 历史
            m_nChapterID = 0;
            m_nRewardID = 0;
            normal = true;
            m_goChapterPage = null;

            validDungeonCount = 0;
            currentQuest = -1;
        }

        public override void InitPage()
        {
            // Stays true until DestroyPage clears it.
            NetManager.getInstance().isBattleReadyPage = true;

            this.data.InitDM(gameObject);

            dungeonName = this.data.GetUIElem<UILabel>("DungeonName");
            dungeonDesc = this.data.GetUIElem<UILabel>("DungeonDesc");
            money = this.data.GetUIElem<UILabel>("Money_Value");
            commanderExp = this.data.GetUIElem<UILabel>("CommanderExp_Value");
            troopExp = this.data.GetUIElem<UILabel>("TroopExp_Value");
            tili = data.GetUIObject("Tili").transform.Find("Numb").GetComponent<UILabel>();

            items = new GameObject[3];
            for (int i = 0; i < items.Length; ++i)
            {
                // Exactly three item slots, found at Items/I0/kuang/Icon through I2, matching the
                // three slots SetDungeonInfo fills.
                items[i] = data.GetUIObject("Items").transform.Find("I" + i + "/kuang" + "/Icon").gameObject;
                UIEventListener.Get(items[i]).onClick = (UIEventListener.VoidDelegate)CloverUtils.OnClick4Item;
            }

            UIEventListener.Get(data.GetUIObject("Back0")).onClick = (UIEventListener.VoidDelegate)this.OnClick;

            fight = data.GetUIElem<UIButton>("Fight");
            UIEventListener.Get(fight.gameObject).onClick = (UIEventListener.VoidDelegate)this.OnClick;

            sd = data.GetUIElem<UIButton>("SD");
            UIEventListener.Get(sd.gameObject).onClick = (UIEventListener.VoidDelegate)this.OnClick;

            dungeonBtn = new UIButton[maxDungeonCount];
            for (int i = 0; i < maxDungeonCount; ++i)
            {
                // Buttons must be named 0 to 14, since DungeonBtnOnClick parses the name back into
                // this index.
                dungeonBtn[i] = data.GetUIObject(i.ToString()).GetComponent<UIButton>();
                UIEventListener.Get(dungeonBtn[i].gameObject).onClick = new UIEventListener.VoidDelegate(DungeonBtnOnClick);
            }

            int iQuestID = Game.GetInstance().mainShape.stMainQuest.nQuestID;	// 主线任务
            bool bComplete = Game.GetInstance().mainShape.stMainQuest.bComplete;
            // Only an active, unfinished main quest sets currentQuest; otherwise it stays -1.
            if (iQuestID > 0 && !bComplete)
            {
                CQuest quest = Singleton<QuestManager>.GetInstance().FindQuest(iQuestID);
                if (null != quest)
                {
                    currentQuest = quest.nChapterID;
                }
            }

            UIEventListener.Get(this.data.GetUIObject("Reward1")).onClick = (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(this.data.GetUIObject("Reward2")).onClick = (UIEventListener.VoidDelegate)this.OnClick;

            scroll = data.GetUIElem<UIScrollBar>("ScrollProgress");

            // 挑战按钮特效
            fightBtn_effect = data.GetUIObject("205");
            fightBtn_effect.SetActive(true);

            fx001 = this.data.GetUIObject("fx001");
            fx002 = this.data.GetUIObject("fx002");
            NetManager.getInstance().isHideTips = false;	//从战报页面返回时，防止重复显示错误消息
        }

        public override void DestroyPage()
        {
            NetManager.getInstance().isBattleReadyPage = false;
            GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// Redraws the current chapter from the stored ID and mode.
        /// </summary>
        public void UpdateView()
        {
            SetChapterID(m_nChapterID, normal);
        }

        /// <summary>
        /// Order matters here: rewards and strength are refreshed first, then dungeonList is
        /// rebuilt, and only then does SetDungeonInfo select a position, because it reads
        /// dungeonList.
        /// </summary>
        public void SetChapterID(int id, bool bNormal)
        {
            m_nChapterID = id;
            normal = bNormal;

            // 奖励读取
            UpdateReward();

            // 体力设置
            UpdateTili();

            ChapterData chapter = Singleton<ChapterDataReader>.GetInstance().GetChapterData(id);

            data.GetUIObject("ChapterName").GetComponent<UISprite>().spriteName = chapter.icon;
            data.GetUIObject("ChapterName").GetComponent<UISprite>().MakePixelPerfect();
            // With thereisnospoon set, all 15 buttons count as unlocked whatever the player's
            // progress.
            if (!Game.GetInstance().thereisnospoon)
            {
                validDungeonCount = Game.GetInstance().mainShape.GetDungeonCountByChapterID(id, normal);
            }
            else
            {
                validDungeonCount = maxDungeonCount;
            }
            // 读取副本数据
            dungeonList.Clear();
            dungeonList = Singleton<DungeonDataReader>.GetInstance().GetDungeonDataByChapterID(id, normal);

            // The dungeon with this ID gets the New marker, but only while its clear state is
            // still 0.
            int iLastDungeonID = Singleton<DungeonDataReader>.GetInstance().GetLastDungeonID(normal);
            bool bSetTarget = false;
            for (int i = 0; i < dungeonList.Count; ++i)
            {
                DungeonData dungeon = dungeonList[i];

                // Locked buttons get a blank count and hide State and New, but their name, cost
                // and grade are still filled below.
                if (i >= validDungeonCount)
                {
                    dungeonBtn[i].transform.Find("Background").GetComponent<UISprite>().spriteName = "43";
                    dungeonBtn[i].transform.Find("Times").GetComponent<UILabel>().text = "";
                    dungeonBtn[i].transform.Find("State").gameObject.SetActive(false);
                    dungeonBtn[i].transform.Find("New").gameObject.SetActive(false);
                }
                else
                {
                    dungeonBtn[i].transform.Find("Background").GetComponent<UISprite>().spriteName = dungeon.icon;
                    dungeonBtn[i].transform.Find("Times").GetComponent<UILabel>().text = dungeon.currentTimes + "/" + dungeon.times;
                    if (dungeon.cState > 0)
                    {
                        dungeonBtn[i].transform.Find("State").gameObject.SetActive(true);
                        dungeonBtn[i].transform.Find("New").gameObject.SetActive(false);
                    }
                    else if (iLastDungeonID == dungeon.ID)
                    {
                        dungeonBtn[i].transform.Find("State").gameObject.SetActive(false);
                        dungeonBtn[i].transform.Find("New").gameObject.SetActive(true);
                    }
                }

                dungeonBtn[i].transform.Find("Target").GetComponent<UILabel>().text = "";
                // The target tag goes on the first button, from the last unlocked one onward,
                // whose tag is non-empty, and only in normal mode for the quest's chapter.
                // Example: with 6 unlocked and currentQuest 3005 on chapter 3, index 5 is tried,
                // then 6, and so on until a tag is found.
                if (!bSetTarget && i >= validDungeonCount - 1 && this.normal && (currentQuest / 1000 == id))
                {
                    string tag = Singleton<DungeonDataReader>.GetInstance().GetTagDungeonTarget(dungeon.ID);
                    dungeonBtn[i].transform.Find("Target").GetComponent<UILabel>().text = tag;
                    if (tag != "")
                    {
                        bSetTarget = true;
                    }
                }

                dungeonBtn[i].transform.Find("Cost/Numb").GetComponent<UILabel>().text = CloverUtils.FormatShow(dungeon.tili);
                dungeonBtn[i].transform.Find("Label").GetComponent<UILabel>().text = dungeon.name;

                Transform grade = dungeonBtn[i].transform.Find("Grade");
                // Five grade sprites, G0 to G4, are filled up to cState: a cState of 3 gives G0 to
                // G2 sprite "30" and G3 to G4 sprite "31".
                for (byte iGrade = 0; iGrade < 5; ++iGrade)
                {
                    if (dungeon.cState >= (iGrade + 1))
                        grade.transform.Find("G" + iGrade).GetComponent<UISprite>().spriteName = "30";
                    else
                        grade.transform.Find("G" + iGrade).GetComponent<UISprite>().spriteName = "31";
                }

                if (dungeon.ID == currentQuest)
                {
                    dungeonBtn[i].transform.Find("FX_14").gameObject.SetActive(true);
                }
                else
                {
                    dungeonBtn[i].transform.Find("FX_14").gameObject.SetActive(false);
                }
            }
            // Both action buttons are reset here before SetDungeonInfo restyles them for the
            // chosen position.
            fight.transform.Find("Background").GetComponent<UISprite>().spriteName = "555";
            sd.transform.Find("Background").GetComponent<UISprite>().spriteName = "555";
            // Selects the last unlocked dungeon; with none unlocked, position 0 is selected, and
            // since 0 is not below 0 it is styled as locked.
            if (validDungeonCount > 0)
            {
                SetDungeonInfo(validDungeonCount - 1);
            }
            else
            {
                SetDungeonInfo(0);
            }

            // The scroll follows the unlocked count; for example, 9 unlocked scrolls to 0.6.
            targetDungeonID = validDungeonCount;
            Invoke("SetScrollValue", 0.05f);
        }

        void SetScrollValue()
        {
            // The position is (target - 3), clamped at 0, divided by the button count minus 5.
            // With 15 buttons, target 9 gives 6/10 = 0.6, and a target of 3 or less gives 0.
            scroll.value = (float)(targetDungeonID - 3 > 0 ? targetDungeonID - 3 : 0) / (float)(dungeonBtn.Length - 5);
        }
        public void UpdateTili()
        {
            // Shows current strength over the configured maximum for the commander.
            tili.text = Game.GetInstance().mainShape.tagPPty.dwStrength + "/" + Singleton<GlobalConfig>.GetInstance().maxStrength4Commander;
        }

        private void UpdateReward()
        {
            // The reward ID combines chapter and mode: chapter 4 gives 41 in normal mode and 42
            // otherwise. The same ID is sent when claiming.
            m_nRewardID = m_nChapterID * 10 + (normal ? 1 : 2);

            // 进度设置
            ushort star = Singleton<DungeonDataReader>.GetInstance().GetTotalStar(m_nChapterID, normal);
            ushort count = (ushort)Singleton<DungeonDataReader>.GetInstance().GetTotalDungeon(m_nChapterID, normal);

            // Progress is total stars over total dungeons, for example 6 and 10 give 0.6; a
            // chapter with no dungeons shows a full bar.
            if (count > 0)
                data.GetUIObject("Process").GetComponent<UISlider>().value = (float)star / (float)count;
            else
                data.GetUIObject("Process").GetComponent<UISlider>().value = 1.0f; // 默认进度条值是1

            data.GetUIObject("Process").transform.Find("Label").GetComponent<UILabel>().text = star.ToString() + "/" + count.ToString();

            // 奖励设置
            List<ChapterReward> rewardList = Singleton<ChapterDataReader>.GetInstance().GetReward(m_nRewardID);
            // With no reward data, both slots are blanked and their thresholds zeroed, so a reward
            // click fails the threshold > 0 check and shows tip 86.
            if (null == rewardList)
            {
                for (int i = 1; i <= 2; ++i)
                {
                    string name = "Reward" + i;

                    data.GetUIObject(name).transform.Find("Icon").GetComponent<UISprite>().spriteName = "";
                    data.GetUIObject(name).transform.Find("Stars/Number").GetComponent<UILabel>().text = "";
                    data.GetUIObject(name).transform.Find("number").GetComponent<UILabel>().text = "";

                    m_nRewardStar[i - 1] = 0;
                    m_bRewardState[i - 1] = false;
                }
                return;
            }

            // Both effects start hidden and are turned back on below only for claimable slots.
            fx001.SetActive(false);
            fx002.SetActive(false);

            // Entry i - 1 fills slot Reward{i}; the two-element threshold and state arrays allow
            // at most two entries. Entries whose goods are not found are skipped and keep that
            // slot's previous values.
            for (int i = 1; i <= rewardList.Count; ++i)
            {
                Goods good = Singleton<GoodsReader>.GetInstance().FindGoods(rewardList[i - 1].stGoods.nGoodsID);
                if (good == null)
                {
                    continue;
                }

                string name = "Reward" + i;

                data.GetUIObject(name).transform.Find("Icon").GetComponent<UISprite>().spriteName = good.strImage;
                data.GetUIObject(name).transform.Find("Stars/Number").GetComponent<UILabel>().text = rewardList[i - 1].nStar.ToString();
                data.GetUIObject(name).transform.Find("number").GetComponent<UILabel>().text = CloverUtils.FormatShow(rewardList[i - 1].stGoods.nCount);
                m_nRewardStar[i - 1] = rewardList[i - 1].nStar;
                m_bRewardState[i - 1] = rewardList[i - 1].bState;

                data.GetUIObject(name).transform.Find("Get").gameObject.SetActive(false);
                if (m_bRewardState[i - 1])
                {
                    data.GetUIObject(name).transform.Find("Get").gameObject.SetActive(true);
                }
                else
                {
                    // A slot is claimable when it is unclaimed, its threshold is above 0 and the
                    // chapter's total stars reach it, e.g. 15 stars against a threshold of 12.
                    // OnClick uses the same test before claiming.
                    if (Singleton<DungeonDataReader>.GetInstance().GetTotalStar(m_nChapterID, normal) >= m_nRewardStar[i - 1] && m_nRewardStar[i - 1] > 0)
                    {
                        if (i == 1)
                        {
                            fx001.SetActive(true);
                            fx001.GetComponent<UISpriteAnimation>().Reset();
                        }
                        else if (i == 2)
                        {
                            fx002.SetActive(true);
                            fx002.GetComponent<UISpriteAnimation>().Reset();
                        }
                    }
                }
            }
        }

        void DungeonBtnOnClick(GameObject go)
        {
            // The button's name is its position, so only buttons named 0 to 14 work here.
            int pos = int.Parse(go.name);

            SetDungeonInfo(pos);
        }

        private void OnClick(GameObject go)
        {
            if ("Fight" == go.name)
            {
                // Ignored while a battle-ready request is flagged as pending.
                if (NetManager.getInstance().isSendBattleReadyFlag)
                {
                    return;
                }

                // Nothing happens when no dungeon is selected or the selected one is locked.
                if (currentPos == -1 || currentPos >= validDungeonCount)
                {
                    return;
                }

                Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_FIGHT, BaseDef.TROOP_TYPE.TYPE_ALL);

                DungeonData dungeon = dungeonList[currentPos];

                // With no attempts left, the player is asked to confirm a reset priced for the
                // next reset number; after one reset, for example, the cost of reset 2 is shown.
                // The currency check and the request happen in IWantResetThisDungeon.
                if (dungeon.currentTimes <= 0)
                {
                    ushort cost = Singleton<DungeonDataReader>.GetInstance().GetResetCost((ushort)(dungeon.resetedTimes + 1));
                    string strGoodsName = StringUtil.GetInstance().GetString(14, 1100);
                    string strMsg = string.Format(strGoodsName, cost);
                    CloverUtils.OpenMessageBox(strMsg, BaseDef.MSGBOX_TYPE.NORMAL, IWantResetThisDungeon, null);
                    return;
                }

                // Too little strength sends a request for strength purchase data instead of
                // starting the fight.
                if (dungeon.tili > Game.GetInstance().mainShape.tagPPty.dwStrength)
                {
                    NetManager.getInstance().QuestData4BuyStrength();
                    return;
                }
                if (NetManager.getInstance().isSendBattleReadyFlag)
                {
                    return;
                }

                Battlefield.GetInstance().SetSceneID(dungeon.sceneID);
                Battlefield.GetInstance().SetDungeonID(dungeon.ID);
                // First blood is set when the dungeon's clear state is still 0.
                Battlefield.GetInstance().SetFirstBlood(dungeon.cState == 0 ? true : false);
                Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NORMAL;

                // 章节标记
                if (null == m_goChapterPage || m_goChapterPage.GetComponent<ChapterSelectPage>().isSelfFight)
                {
                    //标识当前位置用于下次进入读取
                    if (!dungeon.normal)
                    {
                        // Only for dungeons that are not normal: slot 0 stores the chapter, and
                        // the chapter's own slot stores the dungeon ID.
                        Game.GetInstance().mainShape.lcdList[0] = dungeonList[currentPos].chapterID;
                        Game.GetInstance().mainShape.lcdList[dungeon.chapterID] = dungeonList[currentPos].ID;
                    }
                }
                // The pending flag is cleared right after the request is sent.
                NetManager.getInstance().ReadyForBattle(dungeon.ID);
                NetManager.getInstance().isSendBattleReadyFlag = false;

                Battlefield.GetInstance().InitTroop(null);
                if (PlatformType.PT_RK == Platform.GetInstance().pType)
                {
                    // Reports the start of a mission, under the dungeon's name, on that platform
                    // only.
                    TDGAMission.OnBegin(dungeon.name);
                }
            }
            else if ("SD" == go.name)
            {
                // Same selection rule as Fight, but here a tip is shown instead of doing nothing.
                if (currentPos == -1 || currentPos >= validDungeonCount)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 83));
                    return;
                }

                DungeonData dungeon = dungeonList[currentPos];

                if (dungeon.currentTimes <= 0)
                {
                    ushort cost = Singleton<DungeonDataReader>.GetInstance().GetResetCost((ushort)(dungeon.resetedTimes + 1));

                    // Unlike Fight, the currency under 50003 is checked before the confirmation;
                    // too little opens the charge prompt.
                    uint count = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
                    if (count < cost)
                    {
                        CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.name, CloverUtils.Go2Charge);
                        return;
                    }

                    string strGoodsName = StringUtil.GetInstance().GetString(14, 1100);
                    string strMsg = string.Format(strGoodsName, cost);
                    CloverUtils.OpenMessageBox(strMsg, BaseDef.MSGBOX_TYPE.NORMAL, IWantResetThisDungeon, null);
                    return;
                }

                // A dungeon whose clear state is 0 cannot be swept.
                if (dungeon.cState == 0)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 83));
                    return;
                }

                // 增加扫荡页面
                SDPage sdPage = UIFactory.Creator<SDPage>("UI/Dungeon/", "RaidsPage");
                // The sweep page is parented under this page and given this object and the dungeon
                // data before SetSDTimes runs.
                sdPage.transform.parent = gameObject.transform;
                sdPage.dungeonPage = gameObject;
                sdPage.dungeonData = dungeon;

                sdPage.SetSDTimes();
            }
            else if ("Back0" == go.name)
            {
                // Each named branch clears dungeonParent, so a later exit does not route back to
                // the same page.
                if ("QuestPage" == Singleton<DungeonDataReader>.GetInstance().dungeonParent)
                {
                    Singleton<DungeonDataReader>.GetInstance().dungeonParent = "";
                    this.DestroyPage();

                    // In battle state the page leaves through ChangeRgn, with flagBattleFail
                    // naming where to go; otherwise the scene is restored and the quest page is
                    // reactivated or created.
                    if (GameState.BATTLE == Game.GetInstance().GetGameState())
                    {
                        Game.GetInstance().flagBattleFail = "QuestPage";
                        Game.GetInstance().ChangeRgn(BaseDef.ENUM_PUBLIC_TIP.PUBLIC_TIP_BATTLEFAILD);
                    }
                    else
                    {
                        Game.GetInstance().Return2Scene();

                        GameObject goQuest = CloverUtils.GetUIObjUnderCameraByName("QuestPage");
                        if (goQuest)
                        {
                            goQuest.SetActive(true);
                        }
                        else
                        {
                            UIFactory.Creator<QuestPage>("UI/Quest/", "QuestPage");
                        }
                    }
                }
                else if ("GameAtlasPage" == Singleton<DungeonDataReader>.GetInstance().dungeonParent)
                {
                    Singleton<DungeonDataReader>.GetInstance().dungeonParent = "";
                    this.DestroyPage();

                    if (GameState.BATTLE == Game.GetInstance().GetGameState())
                    {
                        Game.GetInstance().flagBattleFail = "GameAtlasPage";
                        Game.GetInstance().ChangeRgn(BaseDef.ENUM_PUBLIC_TIP.PUBLIC_TIP_BATTLEFAILD);
                    }
                    else
                    {
                        Game.GetInstance().Return2Scene();

                        GameObject goGameAtlas = CloverUtils.GetUIObjUnderCameraByName("GameAtlasPage");
                        if (goGameAtlas)
                        {
                            goGameAtlas.SetActive(true);
                        }
                        else
                        {
                            goGameAtlas = UIFactory.Creator<GameAtlasPage>("UI", "GameAtlasPage").gameObject;
                        }
                        // Whether found or created, the atlas page opens its equipment view.
                        goGameAtlas.GetComponent<GameAtlasPage>().OpenEquipPage();
                    }
                }
                else if ("ChapterSelectPage" == Singleton<DungeonDataReader>.GetInstance().dungeonParent)
                {
                    Singleton<DungeonDataReader>.GetInstance().dungeonParent = "";
                    // This branch only hides the page; the other branches destroy it.
                    gameObject.SetActive(false);

                    GameObject goChapter = CloverUtils.GetUIObjUnderCameraByName("ChapterSelectPage");
                    if (goChapter)
                    {
                        goChapter.SetActive(true);
                        goChapter.GetComponent<ChapterSelectPage>().UpdateAllRewardStates();
                    }
                    else
                    {
                        if (Game.GetInstance().GetGameState() == GameState.NORMAL)
                            UIFactory.Creator<ChapterSelectPage>("UI/Dungeon/", "ChapterSelectPage");
                        else
                        {
                            // The flag value written depends on the page's mode.
                            if (normal)
                            {
                                Game.GetInstance().flagBattleFail = "FuBen";
                            }
                            else
                            {
                                Game.GetInstance().flagBattleFail = "Fuben1";
                            }
                            Game.GetInstance().ChangeRgn(BaseDef.ENUM_PUBLIC_TIP.PUBLIC_TIP_BATTLEFAILD);
                        }
                    }
                }
                else
                {
                    // Default exit: the page is destroyed, and in normal state the chapter
                    // selection page is reactivated if found, otherwise the main UI page is
                    // created.
                    this.DestroyPage();
                    if (Game.GetInstance().GetGameState() == GameState.NORMAL)
                    {
                        GameObject goDungeon = CloverUtils.GetUIObjUnderCameraByName("ChapterSelectPage");

                        if (goDungeon)
                        {
                            goDungeon.SetActive(true);
                        }
                        else
                        {
                            UIFactory.Creator<MainUIPage>("UI/", "MainUIPage");
                        }
                    }
                    else
                    {
                        Game.GetInstance().ChangeRgn(BaseDef.ENUM_PUBLIC_TIP.PUBLIC_TIP_BATTLEFAILD);
                    }
                }
            }
            else if ("Reward1" == go.name || "Reward2" == go.name)
            {
                int iReward = 0;   // 0表示Reward1, 1表示Reward2
                if ("Reward2" == go.name)
                {
                    iReward = 1;
                }
                // Same test as the effect rule in UpdateReward. An already claimed slot shows tip
                // 85, and an unmet threshold shows tip 86.
                if (Singleton<DungeonDataReader>.GetInstance().GetTotalStar(m_nChapterID, normal) >= m_nRewardStar[iReward] && m_nRewardStar[iReward] > 0)
                {
                    if (!m_bRewardState[iReward])
                    {
                        NetManager.getInstance().SendChapterReward((ushort)m_nRewardID, m_nRewardStar[iReward]);
                        // After the claim is sent, DelyUpdate is called; this page's
                        // UpdateView4Dely rebuilds only the reward area.
                        DelyUpdate();
                    }
                    else
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 85));
                    }
                }
                else
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 86));
                }

            }

        }

        private void IWantResetThisDungeon()
        {
            // Runs as the confirmation callback, so it acts on whatever currentPos holds when the
            // player confirms.
            DungeonData dungeon = dungeonList[currentPos];

            ushort cost = Singleton<DungeonDataReader>.GetInstance().GetResetCost((ushort)(dungeon.resetedTimes + 1));

            uint count = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
            // Too little of the currency under 50003 opens the charge prompt and sends nothing.
            if (count < cost)
            {
                CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.name, CloverUtils.Go2Charge);

                return;
            }

            NetManager.getInstance().ResetTagDungeonTimes(dungeonList[currentPos].ID);
            // The spend is recorded after the reset request, under the dungeon's name.
            CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Dungeon_Reset, cost, 1, dungeon.name);
        }

        /// <summary>
        /// Delayed updates refresh rewards only; dungeon buttons and strength keep their last
        /// values.
        /// </summary>
        protected override void UpdateView4Dely()
        {
            UpdateReward();
        }

        // current position in current chapter
        private void SetDungeonInfo(int pos)
        {
            // pos must be a valid dungeonList index; only the button at pos keeps its Select
            // marker, and currentPos takes its value.
            fightBtn_effect.SetActive(true);

            // 状态高亮显示
            for (int j = 0; j < dungeonBtn.Length; ++j)
            {
                if (j == pos)
                {
                    dungeonBtn[j].transform.Find("Select").gameObject.SetActive(true);
                }
                else
                {
                    dungeonBtn[j].transform.Find("Select").gameObject.SetActive(false);
                }
            }

            currentPos = pos;

            DungeonData dungeon = dungeonList[pos];

            dungeonName.text = dungeon.name;
            dungeonDesc.text = dungeon.desc;
            money.text = dungeon.money.ToString();
            commanderExp.text = dungeon.commanderExp.ToString();
            troopExp.text = dungeon.troopExp.ToString();

            // 物品设置
            int i = 0;
            // All three slots are hidden first, so slots past this dungeon's item count stay
            // hidden.
            for (i = 0; i < 3; ++i)
            {
                items[i].gameObject.SetActive(false);
            }

            i = 0;
            // One slot is shown per item entry, in order, so a dungeon may have at most three. The
            // goods ID is written into the name of the icon's first child.
            foreach (KeyValuePair<uint, byte> kv in dungeon.items)
            {
                items[i].gameObject.SetActive(true);
                items[i].GetComponent<UISprite>().spriteName = Singleton<GoodsReader>.GetInstance().FindGoods(kv.Key).strImage;
                items[i].transform.GetChild(0).gameObject.name = kv.Key.ToString();
                ++i;
            }

            // 按钮状态设置
            if (pos >= validDungeonCount)
            {
                fightBtn_effect.SetActive(false);
                fight.transform.Find("Background").GetComponent<UISprite>().spriteName = "556";
                sd.transform.Find("Background").GetComponent<UISprite>().spriteName = "556";
            }
            else
            {
                fight.transform.Find("Background").GetComponent<UISprite>().spriteName = "555";

                if (dungeon.cState > 0)
                {
                    sd.transform.Find("Background").GetComponent<UISprite>().spriteName = "555";
                }
                else
                {
                    sd.transform.Find("Background").GetComponent<UISprite>().spriteName = "556";
                }
            }
        }

        /// <summary>
        /// Unity calls this by name each frame; it only forwards to the base page's Update.
        /// </summary>
        private void Update()
        {
            base.Update();
        }
    }
}
