/*
 * Drives the PVP arena screen. InitPage looks up the widgets, fills six troop slots and the
 * win-count reward markers, and requests the top-10 list. Refresh then copies counts, rank, season
 * and opponent from the PVPDataReader singleton into the view and closes the waiting overlay.
 * Update ticks the target-refresh countdown, the opponent search poll and the season timer every
 * frame. Each troop slot stores its troop's guid in its GameObject name, and SpartanSelectPage
 * calls back into Fight and UnFight to change it. Click handlers either send NetManager requests
 * or open sub-pages parented to this page.
 */
namespace CalriVex
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class PVPPage : UIPage
    {
        /// <summary>
        /// Top-10 entry whose "Selected" highlight is on, so OnClickItem can turn it off when
        /// another entry is picked.
        /// </summary>
        private GameObject oldgo;
        private GameObject rankUpPage;
        /// <summary>
        /// Holds the top-10 entries; each child is named by its index into col.
        /// </summary>
        private UIGrid grid;
        private UILabel playerName;
        private Transform myRank;
        private UILabel times;
        private UILabel cdTime;
        private UILabel season;
        private UILabel seasonLeftTime;
        private GameObject clearCD;
        public GameObject exchangePage;
        private GameObject rewardPage;
        private GameObject winTRewards;
        private GameObject winTRewardPreView;
        /// <summary>
        /// Win count needed by the reward chosen in the preview, parsed in OnRewardClick and used
        /// again by the GetReward button.
        /// </summary>
        private byte curWTRType;
        private UILabel refreshCD;
        /// <summary>
        /// Opponent panel; RefreshTarget, SaveChData and OnPlayerClick read and write its named
        /// children (Head, Fight, Name, Vip, Rank, Level).
        /// </summary>
        private GameObject target;
        private GameObject rndFight;
        private GameObject find;
        /// <summary>
        /// Seconds gathered since the last opponent poll; reset to zero each time it reaches
        /// baseWaiting.
        /// </summary>
        private float timer;
        /// <summary>
        /// Poll interval in seconds for UpdateSearchingState, set to 2 in the constructor.
        /// </summary>
        private float baseWaiting;
        /// <summary>
        /// True from a new-target request until a polled check finds curEnemy non-null.
        /// </summary>
        private bool bSearching;
        /// <summary>
        /// When set, the next RefreshTarget that finds an opponent clears this flag and starts the
        /// challenge at once.
        /// </summary>
        public bool bAutoFight;
        private MainPlayer main;
        /// <summary>
        /// Copy of the player's remaining PVP count, taken in Refresh and shown in the times label.
        /// </summary>
        private ushort currentTimes;
        /// <summary>
        /// Remaining purchases and their price, copied in Refresh; OnRefreshTarget and LZYY read
        /// these copies, not the reader.
        /// </summary>
        private ushort wBuyTimes;
        private ushort wPrice4Buy;
        /// <summary>
        /// Troops allowed to fight, as returned by the player's fight filter; InitPage shows at
        /// most six of them, and no more than nMaxBringTroop.
        /// </summary>
        private List<TroopSelf> listTroop;
        /// <summary>
        /// The six slot objects in order; their names are guid strings, with Guid.Empty marking a
        /// free slot.
        /// </summary>
        private List<GameObject> listTroopBtn;
        /// <summary>
        /// Selection page opened by OnTroopClick; Fight and UnFight call its UpdateView, so they
        /// need it set.
        /// </summary>
        private SpartanSelectPage page;
        private RankRewardPage seasonRewardPage;
        /// <summary>
        /// Unit words loaded by LoadOtherStrings and placed after each number in the season
        /// countdown.
        /// </summary>
        private string day;
        private string hour;
        private string minute;
        private UIDataManager textManager;
        /// <summary>
        /// Same list object as PVPDataReader.top10List, taken in FillTop10Grid; OnPlayerClick
        /// indexes it with an entry's name.
        /// </summary>
        private List<EnemyData> col;
        private GameObject playRulesDetail;

        /// <summary>
        /// The main player is captured once here, so every later read of main uses the instance
        /// current at construction.
        /// </summary>
        public PVPPage()
        {
            this.main = Game.GetInstance().mainShape;
            this.listTroop = new List<TroopSelf>();
            this.listTroopBtn = new List<GameObject>();
            this.textManager = new UIDataManager();
            this.seasonRewardPage = new RankRewardPage();
            this.baseWaiting = 2f;
        }

        /// <summary>
        /// Unity's Destroy takes effect at frame end, so childCount does not shrink during this
        /// loop and every child at the start is marked for removal.
        /// </summary>
        private void ClearGrid()
        {
            for (int i = 0; i < this.grid.transform.childCount; i++)
            {
                UnityEngine.Object.Destroy(this.grid.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Empty handler; it reads nothing from the message.
        /// </summary>
        public void DecodeFormData(USocket.Messages.UMessage msg)
        {
        }

        /// <summary>
        /// Clears the battle-ready flag that InitPage set before removing the page object.
        /// </summary>
        public override void DestroyPage()
        {
            NetManager.getInstance().isBattleReadyPage = false;
            UnityEngine.Object.Destroy(base.gameObject);
        }

        /// <summary>
        /// Puts a troop into the first free slot: FindTroop(Guid.Empty) returns the first slot
        /// named with the empty guid, which is renamed to the troop's guid and given its icon and
        /// quality sprite. Needs a free slot and an open SpartanSelectPage; afterwards it refreshes
        /// that page and the fight-power labels.
        /// </summary>
        public void Fight(Guid guid)
        {
            GameObject gameObject = this.FindTroop(Guid.Empty);
            gameObject.name = guid.ToString();
            GameObject obj3 = gameObject.transform.Find("Sprite").gameObject;
            GameObject obj4 = gameObject.transform.Find("Quality").gameObject;
            UISprite component = obj3.GetComponent<UISprite>();
            UISprite sprite2 = obj4.GetComponent<UISprite>();
            component.spriteName = this.main.GetTroop(guid).armyData.strICon;
            component.MakePixelPerfect();
            // The quality sprite name is the troop's XD value plus 0x20, written in decimal.
            sprite2.spriteName = (this.main.GetTroop(guid).armyData.XD + 0x20).ToString();
            sprite2.MakePixelPerfect();
            this.page.UpdateView();
            this.UpdateFight();
        }

        /// <summary>
        /// Linear search by name; each slot name must parse as a Guid, which holds because InitPage
        /// renames all six slots to guid strings. Returns the first match, or null when none
        /// matches.
        /// </summary>
        private GameObject FindTroop(Guid guid)
        {
            for (int i = 0; i < this.listTroopBtn.Count; i++)
            {
                if (guid == new Guid(this.listTroopBtn[i].name))
                {
                    return this.listTroopBtn[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Must run before Refresh and the Update ticks, since it assigns the widget fields they
        /// use. The waiting overlay opened here is closed at the end of Refresh.
        /// </summary>
        public override void InitPage()
        {
            CloverUtils.OpenWaitingPage(0f, "");
            NetManager.getInstance().isBattleReadyPage = true;
            base.data.InitDM(base.gameObject);
            // Stretches the background texture to full screen, with 0x500 passed as the reference
            // size.
            base.data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(0x500);
            this.grid = base.data.GetUIElem<UIGrid>("Grid");
            this.playerName = base.data.GetUIElem<UILabel>("PlayerName");
            this.playerName.text = this.main.name;
            this.times = base.data.GetUIElem<UILabel>("Times");
            this.cdTime = base.gameObject.transform.Find("CD/Time").GetComponent<UILabel>();
            this.rankUpPage = base.data.GetUIObject("RankUpPage");
            this.rankUpPage.SetActive(false);
            this.clearCD = base.data.GetUIObject("Clear");
            this.winTRewards = base.data.GetUIObject("Rewards");
            this.winTRewardPreView = this.winTRewards.transform.Find("RewardPreView").gameObject;
            this.target = base.data.GetUIObject("Target");
            this.refreshCD = this.target.transform.Find("CDTime").GetComponent<UILabel>();
            this.rndFight = this.target.transform.Find("RndFight").gameObject;
            this.find = this.target.transform.Find("Find").gameObject;
            this.playRulesDetail = base.data.GetUIObject("PlayRules");
            this.rewardPage = base.data.GetUIObject("RankRewardPage");
            this.season = base.data.GetUIElem<UILabel>("Season");
            this.seasonLeftTime = base.data.GetUIElem<UILabel>("LeftTime");
            this.myRank = base.data.GetUIObject("MyRank").transform;
            UIEventListener.Get(base.data.GetUIObject("Close")).onClick =
                (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(base.data.GetUIObject("ExchangeBtn")).onClick =
                (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(base.data.GetUIObject("Top10Btn")).onClick =
                (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(base.data.GetUIObject("Info")).onClick =
                (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(this.clearCD).onClick =
                (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(base.data.GetUIObject("RulesInfo")).onClick =
                (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(base.data.GetUIObject("Collider4PlayRules")).onClick =
                (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(base.data.GetUIObject("WeekReward")).onClick =
                (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(base.data.GetUIObject("DayReward")).onClick =
                (UIEventListener.VoidDelegate)this.OnClick;
            base.data.GetUIElem<UILabel>("Cost").text =
                CloverUtils.FormatShow(Singleton<PVPDataReader>.GetInstance().Price4EraseCD);
            UISprite sprite = base.data.GetUIElem<UISprite>("PlaerVip");
            sprite.spriteName = this.main.tagPPty.wVIP.ToString();
            sprite.gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
            // Removes any grid children left in the prefab before the requested top-10 list fills
            // the grid.
            this.ClearGrid();
            NetManager.getInstance().QuesetTop10Info();
            this.listTroop =
                this.main.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_FIGHT, BaseDef.TROOP_TYPE.TYPE_ALL,
                                             0);
            Transform transform = base.data.GetUIObject("TroopList").transform;
            // Fills the six slots in three ways. Example with nMaxBringTroop 4 and two fighting
            // troops: slots 0–1 show their troops and keep their guids, slots 2–3 get the empty
            // guid, sprite "999" and a click handler, and slots 4–5 get the empty guid and sprite
            // "998" with no click handler.
            for (int i = 0; i < 6; i++)
            {
                Transform child = transform.Find(i.ToString());
                this.listTroopBtn.Add(child.gameObject);
                // A troop is shown only if it exists and the slot index is below the carry limit.
                if ((i < this.listTroop.Count) && (i < this.main.nMaxBringTroop))
                {
                    UISprite sprite2 =
                        child.Find("Sprite").GetComponent<UISprite>();
                    UISprite sprite3 =
                        child.Find("Quality").GetComponent<UISprite>();
                    sprite2.spriteName = this.listTroop[i].armyData.strICon;
                    sprite2.MakePixelPerfect();
                    sprite3.spriteName =
                        (this.listTroop[i].armyData.XD + 0x20).ToString();
                    sprite3.MakePixelPerfect();
                    child.name = this.listTroop[i].guid.ToString();
                    UIEventListener.Get(child.gameObject).onClick =
                        (UIEventListener.VoidDelegate)this.OnTroopClick;
                }
                else
                {
                    // Slots at or past the carry limit get no click handler, so they cannot open
                    // the selection page.
                    if (i >= this.main.nMaxBringTroop)
                    {
                        child.name = Guid.Empty.ToString();
                        child.Find("Sprite").GetComponent<UISprite>().spriteName =
                            "998";
                        child.Find("Quality").GetComponent<UISprite>().spriteName =
                            "08";
                        child.Find("Quality").GetComponent<UISprite>().MakePixelPerfect();
                    }
                    else
                    {
                        child.name = Guid.Empty.ToString();
                        child.Find("Sprite").GetComponent<UISprite>().spriteName =
                            "999";
                        child.Find("Quality").GetComponent<UISprite>().spriteName =
                            "08";
                        child.Find("Quality").GetComponent<UISprite>().MakePixelPerfect();
                        UIEventListener.Get(child.gameObject).onClick =
                            (UIEventListener.VoidDelegate)this.OnTroopClick;
                    }
                }
            }
            // The unit strings are loaded last; UpdateSeasonTime reads them.
            this.InitWinTimeReward();
            this.LoadOtherStrings();
        }

        /// <summary>
        /// Maps the reward table's values, in dictionary enumeration order, to markers WinTimes/0,
        /// WinTimes/1 and so on. Each marker's first child is renamed to its win count, and
        /// OnRewardClick later parses that name back as a byte, so win counts must fit 0–255.
        /// </summary>
        private void InitWinTimeReward()
        {
            Dictionary<ushort, PVPRewardInfo> dicWinTimeReward =
                Singleton<PVPDataReader>.GetInstance().dicWinTimeReward;
            int num = 0;
            foreach (PVPRewardInfo info in dicWinTimeReward.Values)
            {
                Transform transform =
                    this.winTRewards.transform.Find("WinTimes/" + num);
                transform.GetChild(0).gameObject.name = info.winTime.ToString();
                transform.GetChild(0).GetComponent<UILabel>().text =
                    string.Format(StringUtil.GetInstance().GetString(14, 0x205), info.winTime);
                // The click goes on the marker itself, whose name ("0", "1", ...) is what
                // OnRewardClick checks; only "0" to "2" are handled there.
                UIEventListener.Get(transform.gameObject).onClick =
                    (UIEventListener.VoidDelegate)this.OnRewardClick;
                num++;
            }
            this.RefreshWinTRewardState();
            UIEventListener.Get(base.data.GetUIObject("Collider4RewardPreView")).onClick =
                (UIEventListener.VoidDelegate)this.OnRewardClick;
            UIEventListener.Get(base.data.GetUIObject("GetReward")).onClick =
                (UIEventListener.VoidDelegate)this.OnRewardClick;
        }

        private void LoadOtherStrings()
        {
            this.day = StringUtil.GetInstance().GetString(14, 0x3a1);
            this.hour = StringUtil.GetInstance().GetString(14, 0x3a2);
            this.minute = StringUtil.GetInstance().GetString(14, 0x3a3);
        }

        /// <summary>
        /// Skipped while a battle-ready request is pending, so repeated clicks do not send more
        /// challenges. go must be a direct child of the opponent panel, since SaveChData reads its
        /// siblings.
        /// </summary>
        private void OnChallengeClick(GameObject go)
        {
            if (!NetManager.getInstance().isSendBattleReadyFlag)
            {
                this.SaveChData(go);
                // Battlefield setup (random scene, dungeon -1, PVP mode) happens before the
                // challenge request is sent for the current enemy's guid.
                Battlefield.GetInstance().SetSceneID(Singleton<SceneManager>.GetInstance().
                    GetRandomBattleScene());
                Battlefield.GetInstance().SetDungeonID(-1);
                Battlefield.GetInstance().pktype =
                    Battlefield.PK_TYPE.PK_PVP;
                NetManager.getInstance().PVPChallenge(
                    Singleton<PVPDataReader>.GetInstance().curEnemy.
                               guid);
            }
        }

        /// <summary>
        /// Sends by the clicked object's name; AutoClick reuses this to press a button by name from
        /// outside.
        /// </summary>
        private void OnClick(GameObject go)
        {
            if ("Top10Btn" == go.name)
            {
                NetManager.getInstance().PVPGiveMeRank();
                // This page is hidden, not destroyed, and the rank page is parented to it.
                base.gameObject.SetActive(false);
                UIFactory.cRankPage = BaseDef.eRankType.RT_ASYNPK;
                UIFactory.Creator<RankPage>("UI/Rank/", "GameRankPage", true, true, false).parent =
                    base.gameObject;
            }
            else if ("ExchangeBtn" == go.name)
            {
                PVPExchangePage page =
                    UIFactory.Creator<PVPExchangePage>("UI/PVP/", "PVPExchangePage", true, true,
                                                       false);
                page.transform.parent = base.gameObject.transform;
                page.transform.localPosition = new Vector3(0f, 0f, -2f);
                page.parent = base.gameObject;
            }
            else if ("Info" == go.name)
            {
                // Marks only the newest entry (index 0) as read; RefreshMark uses the same entry
                // to decide whether the notice shows.
                if (Game.GetInstance().mainShape.pvpInfoList.Count > 0)
                {
                    Game.GetInstance().mainShape.pvpInfoList[0].bRead = true;
                }
                go.transform.Find("Notice").gameObject.SetActive(false);
                PVPInfoPage page2 =
                    UIFactory.Creator<PVPInfoPage>("UI/PVP/", "PVPInfoPage", true, true, false);
                page2.transform.localPosition = new Vector3(0f, 0f, -2f);
                page2.parent = base.gameObject;
            }
            else if ("Close" == go.name)
            {
                // The page is destroyed first. In the NORMAL state the main UI is shown again or
                // created, and in any other state the game changes region to 2.
                this.DestroyPage();
                if (Game.GetInstance().GetGameState() == GameState.NORMAL)
                {
                    if (Game.GetInstance().mainUI)
                    {
                        Game.GetInstance().mainUI.gameObject.SetActive(true);
                        this.UpdateMainUINotice();
                    }
                    else
                    {
                        Game.GetInstance().mainUI =
                            UIFactory.Creator<MainUIPage>("UI/", "MainUIPage", true, true, false);
                    }
                }
                else
                {
                    Game.GetInstance().ChangeRgn(2);
                }
            }
            else if ("Clear" == go.name)
            {
                // Erasing the cooldown costs Price4EraseCD of goods 50003; if the player holds
                // fewer, a box offers the recharge action, otherwise the server request is sent.
                uint num = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
                if (num < Singleton<PVPDataReader>.GetInstance().Price4EraseCD)
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7),
                                           base.gameObject.name,
                                           CloverUtils.Go2Charge, null);
                }
                else
                {
                    NetManager.getInstance().ErasePVPCD();
                }
            }
            else if ("RulesInfo" == go.name)
            {
                this.playRulesDetail.SetActive(true);
            }
            else if ("Collider4PlayRules" == go.name)
            {
                this.playRulesDetail.SetActive(false);
            }
            else if ("DayReward" == go.name)
            {
                // Day and week rewards use the same panel and rank type, picked by the last
                // argument: 0 for DayReward, 1 for WeekReward.
                this.seasonRewardPage.Init(this.rewardPage, BaseDef.eRankType.RT_ASYNPK, 0);
            }
            else if ("WeekReward" == go.name)
            {
                this.seasonRewardPage.Init(this.rewardPage, BaseDef.eRankType.RT_ASYNPK, 1);
            }
        }

        /// <summary>
        /// Moves the single "Selected" highlight from the previous entry to the clicked one.
        /// </summary>
        private void OnClickItem(GameObject go)
        {
            if (this.oldgo != null)
            {
                this.oldgo.transform.FindChild("Selected").transform.gameObject.SetActive(false);
            }
            go.transform.FindChild("Selected").transform.gameObject.SetActive(true);
            go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
            this.oldgo = go;
        }

        /// <summary>
        /// Records the clicked head's player info in PVPDataReader under the player's guid. The
        /// current opponent's data is read back from the panel labels; a top-10 entry's data comes
        /// from col at the index held in its parent's name.
        /// </summary>
        private void OnPlayerClick(GameObject go)
        {
            string spriteName = go.GetComponent<UISprite>().spriteName;
            tagPlayerInfo tagPPty = new tagPlayerInfo();
            uint power = 0;
            if (go.transform.parent.name == "Target")
            {
                // The labels are parsed as numbers, so they must hold the numeric values
                // RefreshTarget wrote, not its "?" placeholders.
                power =
                    uint.Parse(
                               go.transform.parent.Find("Fight")
                                  .GetComponent<UILabel>()
                                  .text);
                tagPPty.nVIP =
                    ushort.Parse(
                                 go.transform.parent.Find("Vip")
                                   .GetComponent<UISprite>()
                                   .spriteName);
                tagPPty.strName =
                    go.transform.parent.Find("Name")
                      .GetComponent<UILabel>()
                      .text;
                tagPPty.nLevel =
                    ushort.Parse(
                                 go.transform.parent.Find(
                                    "Level")
                                   .GetComponent
                                   <UILabel>().
                                   text);
                Singleton<PVPDataReader>.GetInstance().AddPlayerInfo(
                    Singleton<PVPDataReader>.GetInstance().curEnemy.guid, tagPPty, power,
                    spriteName);
            }
            else
            {
                int index = int.Parse(go.transform.parent.name);
                Guid guid = this.col[index].guid;
                tagPPty.cSex = this.col[index].cSex;
                tagPPty.nLevel = this.col[index].wLevel;
                tagPPty.nMilitaryRank = this.col[index].wMilitaryRank;
                tagPPty.nVIP = this.col[index].wVip;
                tagPPty.strName = this.col[index].strName;
                power = this.col[index].dwFight;
                Singleton<PVPDataReader>.GetInstance().AddPlayerInfo(guid, tagPPty, power,
                                                                     spriteName);
            }
        }

        /// <summary>
        /// Acts only once the refresh cooldown has elapsed. Free refreshes left request a new
        /// target and start polling. With none left, a box either says no purchases remain or asks
        /// to buy one at wPrice4Buy, with LZYY as the confirm action.
        /// </summary>
        private void OnRefreshTarget(GameObject go)
        {
            if ("RndFight" == go.name)
            {
                if ((Singleton<PVPDataReader>.GetInstance().refreshCDTime -
                     Game.GetInstance().GetServerTime()).TotalSeconds <= 0.0)
                {
                    if (Singleton<PVPDataReader>.GetInstance().tdLeftTime > 0)
                    {
                        Battlefield.GetInstance().isFreePVP = true;
                        NetManager.getInstance().QuestNewTarget();
                        this.find.SetActive(true);
                        this.bSearching = true;
                    }
                    else
                    {
                        if (this.wBuyTimes <= 0)
                        {
                            CloverUtils.OpenMessageBox(
                                                       StringUtil.GetInstance().GetString(11,
                                                                                          0x78),
                                                       BaseDef.MSGBOX_TYPE.MSG_OK, (MessageBox.MessageBoxDo)null, (MessageBox.MessageBoxDo)null);
                            return;
                        }
                        string str =
                            StringUtil.GetInstance().GetString(14, 0x1f9);
                        str =
                            string.Format(str, this.wPrice4Buy);
                        CloverUtils.OpenMessageBox(str,
                                                   BaseDef.MSGBOX_TYPE.NORMAL,
                                                   this.wBuyTimes,
                                                   this.LZYY, null);
                    }
                }
            }
        }

        /// <summary>
        /// Marker clicks open the preview for that threshold. GetReward checks in order: reward
        /// data present (if missing, rebuild the markers and close), not yet claimed, enough wins
        /// today, and only then asks the server.
        /// </summary>
        private void OnRewardClick(GameObject go)
        {
            if (("0" == go.name) || ("1" == go.name) || ("2" == go.name))
            {
                // The marker's first child was renamed to its win count in InitWinTimeReward; that
                // count, not the marker index, identifies the reward.
                this.curWTRType = byte.Parse(go.transform.GetChild(0).name);
                this.UpdateWinTRewardPreView(this.curWTRType);
            }
            else if ("Collider4RewardPreView" == go.name)
            {
                this.winTRewardPreView.SetActive(false);
            }
            else if ("GetReward" == go.name)
            {
                PVPRewardInfo pVPWinTRewardData =
                    Singleton<PVPDataReader>.GetInstance().GetPVPWinTRewardData(this.curWTRType);
                if (pVPWinTRewardData != null)
                {
                    if (pVPWinTRewardData.hasGot)
                    {
                        Game.GetInstance().ShowTips(
                                                    StringUtil.GetInstance().GetString(11, 130),
                                                    null, 0, true, 0.8f);
                        return;
                    }
                }
                else if (pVPWinTRewardData == null)
                {
                    this.InitWinTimeReward();
                    this.winTRewardPreView.SetActive(false);
                    return;
                }
                // Example: with 3 wins today and a threshold of 5, this shows the not-enough tip
                // and the preview stays open.
                if (Singleton<PVPDataReader>.GetInstance().tdWonTime <
                    pVPWinTRewardData.winTime)
                {
                    Game.GetInstance().ShowTips(
                                                StringUtil.GetInstance().GetString(11, 0x83),
                                                null, 0, true, 0.8f);
                    return;
                }
                byte pVPRewardWinTimeIndex = Singleton<PVPDataReader>.GetInstance().GetPVPRewardWinTimeIndex(this.curWTRType);
                // The server is asked only when the lookup returns an index below 0xff; the
                // preview closes either way.
                if (pVPRewardWinTimeIndex < 0xff)
                {
                    NetManager.getInstance().GetPVPWinTimeReward(pVPRewardWinTimeIndex);
                }
                this.winTRewardPreView.SetActive(false);
            }
        }

        /// <summary>
        /// The slot's name is the troop guid, or Guid.Empty for a free slot, and it is passed to
        /// the selection page, which calls Fight or UnFight on this page. This page is hidden while
        /// that page is open.
        /// </summary>
        private void OnTroopClick(GameObject go)
        {
            Guid selectTroopIDInParentPage = new Guid(go.name);
            base.gameObject.SetActive(false);
            this.page =
                UIFactory.Creator<SpartanSelectPage>("UI/Commander/", "SpartanSelectPage",
                                                     true, true, false);
            this.page.pvpPage = this;
            this.page.selectTroopIDInParentPage = selectTroopIDInParentPage;
        }

        /// <summary>
        /// The notice dot shows only when the newest info entry exists and is unread.
        /// </summary>
        private void RefreshMark()
        {
            bool flag = false;
            GameObject go = null;
            go = this.data.GetUIObject("Info").transform.Find("Notice").gameObject;
            if ((Game.GetInstance().mainShape.pvpInfoList.Count > 0) &&
                !Game.GetInstance().mainShape.pvpInfoList[0].bRead)
            {
                flag = true;
            }
            go.SetActive(flag);
        }

        public void RefreshRes()
        {
            // Shows the player's count of goods 50005 in the SelfInfo/Point label.
            base.gameObject.transform.Find("SelfInfo/Point").GetComponent<UILabel>().text =
                Game.GetInstance().mainShape.FindGoodsINResPkg(50005).ToString();
        }

        /// <summary>
        /// With no opponent the panel shows "?" placeholders and hides the VIP badge. Otherwise it
        /// fills the panel, points the button label at the challenge text and wires the head and
        /// button. If bAutoFight is set, it starts the challenge at once.
        /// </summary>
        public void RefreshTarget()
        {
            EnemyData curEnemy = Singleton<PVPDataReader>.GetInstance().curEnemy;
            if (curEnemy == null)
            {
                this.target.transform.Find("Head").GetComponent<UISprite>().spriteName = "100";
                this.target.transform.Find("Fight").GetComponent<UILabel>().text = "???";
                this.target.transform.Find("Level").GetComponent<UILabel>().text = "?";
                this.target.transform.Find("Name").GetComponent<UILabel>().text = "???";
                this.target.transform.Find("FightMili").GetComponent<UILabel>().text = "???";
                this.target.transform.Find("Vip").gameObject.SetActive(false);
                this.target.transform.Find("Rank").GetComponent<UILabel>().text = "?";
            }
            else
            {
                string spriteName =
                    Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(
                                                                                        curEnemy
                                                                                            .
                                                                                            wMilitaryRank,
                                                                                        curEnemy
                                                                                            .
                                                                                            cSex);
                this.target.transform.Find("Head").GetComponent<UISprite>().spriteName = spriteName;
                this.target.transform.Find("Fight").GetComponent<UILabel>().text =
                    curEnemy.dwFight.ToString();
                this.target.transform.Find("FightMili").GetComponent<UILabel>().text =
                    curEnemy.fightMili.ToString();
                this.target.transform.Find("Level").GetComponent<UILabel>().text =
                    curEnemy.wLevel.ToString();
                this.target.transform.Find("Name").GetComponent<UILabel>().text =
                    curEnemy.strName;
                this.target.transform.Find("Vip").GetComponent<UISprite>().spriteName =
                    curEnemy.wVip.ToString();
                this.target.transform.Find("Vip").gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().
                    bVip);
                this.SetRankSprite(curEnemy.wRank, this.target.transform.Find("Rank").gameObject);
                this.rndFight.transform.Find("Label").GetComponent<UILabel>().text =
                    StringUtil.GetInstance().GetString(14, 0x207);
                UIEventListener.Get(
                                    this.target.transform.Find("Head").gameObject).onClick =
                    (UIEventListener.VoidDelegate)this.OnPlayerClick;
                UIEventListener.Get(this.rndFight).onClick =
                    (UIEventListener.VoidDelegate)this.OnChallengeClick;
                // The flag is cleared before the challenge so it fires once per request.
                if (this.bAutoFight)
                {
                    this.bAutoFight = false;
                    this.OnChallengeClick(this.rndFight);
                }
            }
        }

        /// <summary>
        /// The progress bar is today's wins over the largest needed win count; for example 3 wins
        /// against a top threshold of 10 gives 0.3. A reached threshold gets a white background and
        /// a notice while unclaimed; an unreached one is grey with no notice.
        /// </summary>
        public void RefreshWinTRewardState()
        {
            ushort tdWonTime = Singleton<PVPDataReader>.GetInstance().tdWonTime;
            this.winTRewards.transform.Find("Progress").GetComponent<UIProgressBar>().value =
                (float)tdWonTime/
                (float)Singleton<PVPDataReader>.GetInstance().
                    GetMaxNeedPVPWintTime();
            Dictionary<ushort, PVPRewardInfo> dicWinTimeReward =
                Singleton<PVPDataReader>.GetInstance().dicWinTimeReward;
            int num = 0;
            // Walks the dictionary in the same order as InitWinTimeReward, so WinTimes/n matches
            // the same reward.
            foreach (PVPRewardInfo info in dicWinTimeReward.Values)
            {
                Transform transform =
                    this.winTRewards.transform.Find("WinTimes/" + num);
                if (tdWonTime >= info.winTime)
                {
                    transform.GetChild(0).Find("Background").GetComponent<UISprite>().color =
                        Color.white;
                    if (info.hasGot)
                    {
                        transform.GetChild(0).Find("Notice").gameObject.SetActive(false);
                    }
                    else
                    {
                        transform.GetChild(0).Find("Notice").gameObject.SetActive(true);
                    }
                }
                else
                {
                    transform.GetChild(0).Find("Notice").gameObject.SetActive(false);
                    transform.GetChild(0).Find("Background").GetComponent<UISprite>().color =
                        Color.grey;
                }
                num++;
            }
        }

        /// <summary>
        /// Pulls state from the player and PVPDataReader into the view in one pass; the waiting
        /// overlay opened by InitPage is closed at the end.
        /// </summary>
        public void Refresh()
        {
            this.currentTimes = Game.GetInstance().mainShape.nPvPTimes;
            this.wBuyTimes = Singleton<PVPDataReader>.GetInstance().wBuyTimes;
            this.wPrice4Buy = Singleton<PVPDataReader>.GetInstance().wPrice4Buy;
            GameObject myRank = base.data.GetUIObject("SelfRank");
            this.SetMyRank(Singleton<PVPDataReader>.GetInstance().selfRank);
            this.times.text = this.currentTimes.ToString();
            this.season.text = string.Format(StringUtil.GetInstance().GetString(14, 0x20a), Singleton<PVPDataReader>
                                                                                                 .GetInstance()
                                                                                                 .seasonCount);
            this.FillTop10Grid();
            this.RefreshTarget();
            this.RefreshRes();
            this.UpdateFight();
            CloverUtils.CloseWaitingPage();
        }

        /// <summary>
        /// Copies the display strings of go's siblings into PVPDataReader.enemyData as text; the
        /// values stay as shown, so the rank may be a number string.
        /// </summary>
        private void SaveChData(GameObject go)
        {
            Singleton<PVPDataReader>.GetInstance().enemyData.fight =
                go.transform.parent.Find("Fight").GetComponent<UILabel>().text;
            Singleton<PVPDataReader>.GetInstance().enemyData.head =
                go.transform.parent.Find("Head").GetComponent<UISprite>().
                   spriteName;
            Singleton<PVPDataReader>.GetInstance().enemyData.name =
                go.transform.parent.Find("Name").GetComponent<UILabel>().text;
            Singleton<PVPDataReader>.GetInstance().enemyData.vip =
                go.transform.parent.Find("Vip").GetComponent<UISprite>().
                   spriteName;
            Singleton<PVPDataReader>.GetInstance().enemyData.rank =
                go.transform.parent.Find("Rank").GetComponent<UILabel>().
                   text;
        }

        /// <summary>
        /// Runs OnClick on a named object found through the data manager; an unknown name only logs
        /// an error.
        /// </summary>
        public void AutoClick(string objName)
        {
            GameObject go = base.data.GetUIObject(objName);
            if (go)
            {
                this.OnClick(go);
            }
            else
            {
                Debug.LogError(base.gameObject.name + "没有名称为" + objName + "的物体!");
            }
        }

        /// <summary>
        /// Splits the rank into digits for four sprites, "1" being the units digit. For rank 57,
        /// i=1 gives 57%10/1=7, i=2 gives 57%100/10=5, and i=3 and i=4 give 0. The second loop then
        /// blanks zeros from sprite "4" downward, stopping at the first non-zero digit, so 57 shows
        /// as "57". Rank 0 blanks all four, and digits above the fourth are not shown.
        /// </summary>
        private void SetMyRank(ushort rank)
        {
            for (int i = 1; i < 5; i++)
            {
                int num2 =
                    rank%((int) Mathf.Pow(10f, (float) i))/((int) Mathf.Pow(10f, (float) (i - 1)));
                this.myRank.Find(i.ToString()).GetComponent<UISprite>().spriteName =
                    num2.ToString();
            }
            // Only leading zeros are blanked; a zero inside the number, as in 105, stays because
            // the loop stops at the first non-zero digit.
            for (int j = 4; j > 0; j--)
            {
                UISprite component =
                    this.myRank.Find(j.ToString()).GetComponent<UISprite>();
                if ("0" == component.spriteName)
                {
                    component.
                        spriteName =
                        string.Empty;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Ranks 1, 2 and 3 hide the number label and use their own sprite; any other rank shows
        /// the number over sprite "02".
        /// </summary>
        private void SetRankSprite(ushort rank, GameObject rankLabel)
        {
            UILabel component = rankLabel.GetComponent<UILabel>();
            component.text = rank.ToString();
            UISprite sprite2 =
                rankLabel.transform.GetChild(0).GetComponent<UISprite>();
            if (rank == 1)
            {
                component.enabled = false;
                sprite2.spriteName = "01";
            }
            else if (rank == 2)
            {
                component.enabled = false;
                sprite2.spriteName = "25";
            }
            else if (rank == 3)
            {
                component.enabled = false;
                sprite2.spriteName = "26";
            }
            else
            {
                component.enabled = true;
                sprite2.spriteName = "02";
            }
        }

        /// <summary>
        /// Resets the troop's slot to the empty guid and the empty sprites, then refreshes the
        /// selection page and the fight labels. The guid must name a current slot, and page must be
        /// set.
        /// </summary>
        public void UnFight(Guid guid)
        {
            GameObject gameObject = this.FindTroop(guid);
            GameObject obj3 = this.FindTroop(guid);
            gameObject.name = Guid.Empty.ToString();
            GameObject obj4 = obj3.transform.Find("Sprite").gameObject;
            GameObject obj5 = obj3.transform.Find("Quality").
                gameObject;
            UISprite component = obj4.GetComponent<UISprite>();
            UISprite sprite2 = obj5.GetComponent<UISprite>();
            component.spriteName = "999";
            component.MakePixelPerfect();
            sprite2.spriteName = "08";
            sprite2.MakePixelPerfect();
            this.page.UpdateView();
            this.UpdateFight();
        }

        /// <summary>
        /// Starts the label with an NGUI colour tag picked by chState, then adds the remaining
        /// cooldown as minutes and seconds. Hours are dropped, so 1h 05m 03s shows "05:03". Once
        /// the cooldown has passed it hides the clear button, resets chState to 0 and shows
        /// "00:00".
        /// </summary>
        private void UpdateCDTime()
        {
            TimeSpan span =
                Singleton<PVPDataReader>.GetInstance().pvpCDTime -
                Game.GetInstance().GetServerTime();
            if (Singleton<PVPDataReader>.GetInstance().chState == 1)
            {
                this.clearCD.SetActive(true);
                this.cdTime.text = "[ff0024]";
            }
            else
            {
                this.clearCD.SetActive(false);
                this.cdTime.text = "[52f901]";
            }
            // A zero or negative span counts as finished.
            if (span > new TimeSpan(0L))
            {
                UILabel label =
                    this.cdTime;
                label.text = label.text + span.Minutes.ToString("D2") + ":" +
                             span.Seconds.ToString("D2");
            }
            else
            {
                this.clearCD.SetActive(false);
                Singleton<PVPDataReader>.GetInstance().chState = 0;
                this.cdTime.text += "00:00";
            }
        }

        /// <summary>
        /// Shows total fight power from the player and the PVP fight value from the reader.
        /// </summary>
        private void UpdateFight()
        {
            base.gameObject.transform.Find("SelfInfo/FightMe").GetComponent<UILabel>().text =
                Game.GetInstance().mainShape.GetTotalFight().ToString();
            base.gameObject.transform.Find("SelfInfo/FightMili").GetComponent<UILabel>().text =
                Singleton<PVPDataReader>.GetInstance().selfFightMili.ToString();
        }

        /// <summary>
        /// Asks the main UI, if it exists, to refresh three of its notice marks after this page
        /// closes.
        /// </summary>
        private void UpdateMainUINotice()
        {
            if (Game.GetInstance().mainUI)
            {
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.TROOP_MARK);
            }
        }

        /// <summary>
        /// Runs every frame. While the cooldown lasts it shows mm:ss. After that it rewires the
        /// button each frame: refresh when no opponent is known, challenge when one is.
        /// </summary>
        private void UpdateRefreshTimeLable()
        {
            TimeSpan span =
                Singleton<PVPDataReader>.GetInstance().refreshCDTime -
                Game.GetInstance().GetServerTime();
            if (span.TotalSeconds > 0.0)
            {
                this.refreshCD.text = span.Minutes.ToString("D2") + ":" +
                                      span.Seconds.ToString("D2");
            }
            else
            {
                this.refreshCD.text = "00:00";
                if (Singleton<PVPDataReader>.GetInstance().curEnemy == null)
                {
                    this.rndFight.transform.Find("Label").GetComponent<UILabel>().text =
                        StringUtil.GetInstance().GetString(14, 0x206);
                    UIEventListener.Get(this.rndFight).onClick =
                        (UIEventListener.VoidDelegate)this.OnRefreshTarget;
                }
                else
                {
                    this.rndFight.transform.Find("Label").GetComponent<UILabel>().text =
                        StringUtil.GetInstance().GetString(14, 0x207);
                    UIEventListener.Get(this.rndFight).onClick =
                        (UIEventListener.VoidDelegate)this.OnChallengeClick;
                }
            }
        }

        /// <summary>
        /// Joins the remaining days, hours and minutes with the unit words. A zero day or hour
        /// count is left out, but its unit word is still added. The minutes count is always
        /// written, even when zero.
        /// </summary>
        private void UpdateSeasonTime()
        {
            TimeSpan span =
                Singleton<PVPDataReader>.GetInstance().seasonClose -
                Game.GetInstance().GetServerTime();
            if (span.TotalSeconds > 0.0)
            {
                this.seasonLeftTime.text = (span.Days > 0
                                                ? span.
                                                      Days.ToString()
                                                : string.Empty) + this.day +
                                           (span.Hours > 0
                                                ? span.
                                                      Hours.ToString()
                                                : string.Empty) + this.hour +
                                           span.Minutes.ToString() +
                                           this.minute;
            }
            else
            {
                UnityEngine.Debug.LogError("按道理不应该出现这句话的，本来就不会关闭的赛季活动是不会到关闭时间的");
            }
        }

        /// <summary>
        /// Polls once every baseWaiting seconds instead of every frame. Example: frames of about
        /// 0.5s reach 2s on the fourth frame, and the enemy is checked then; if it is still null,
        /// the timer restarts from zero.
        /// </summary>
        private void UpdateSearchingState()
        {
            if (this.bSearching)
            {
                this.timer += Time.deltaTime;
                if (this.timer >= this.baseWaiting)
                {
                    this.timer = 0f;
                    if (Singleton<PVPDataReader>.GetInstance().curEnemy != null)
                    {

                        this.bSearching = false;
                        this.find.SetActive(false);
                        this.RefreshTarget();
                    }
                }
            }
        }

        /// <summary>
        /// The argument is a win count threshold, not an index. The claim button sprite is "23"
        /// when the reward is claimed or not yet earned, and "47" when it can be claimed. Item
        /// slots I0, I1, ... are then filled from the reward's goods.
        /// </summary>
        private void UpdateWinTRewardPreView(byte winTime)
        {
            PVPRewardInfo pVPWinTRewardData =
                Singleton<PVPDataReader>.GetInstance().GetPVPWinTRewardData(winTime);
            if (pVPWinTRewardData == null)
            {
                Debug.LogError("没有胜利次数为" + winTime + "的奖励配置！");
            }
            else
            {
                this.winTRewardPreView.transform.Find("Title").GetComponent<UILabel>().text =
                    string.Format(StringUtil.GetInstance().GetString(14, 0x208), pVPWinTRewardData.winTime);
                if (pVPWinTRewardData.hasGot ||
                    (Singleton<PVPDataReader>.GetInstance().tdWonTime < pVPWinTRewardData.winTime))
                {
                    this.winTRewardPreView.transform.Find("GetReward/Background").GetComponent
                        <UISprite>().
                        spriteName = "23";
                }
                else
                {
                    this.winTRewardPreView.transform.Find("GetReward/Background").GetComponent
                        <UISprite>().
                        spriteName = "47";
                }
                Transform transform = this.winTRewardPreView.transform.Find("Items");
                int num = 0;
                int childCount = transform.childCount;
                // num is the next slot to fill and only moves forward when a good is found in the
                // goods table.
                for (int i = 0; i < childCount; i++)
                {
                    Transform child = transform.Find("I" + num);
                    if (i < pVPWinTRewardData.goodsList.Count)
                    {
                        Goods item =
                            Singleton<GoodsReader>.GetInstance().
                                                   FindGoods(
                                                             pVPWinTRewardData.goodsList[i].nGoodsID);
                        if (item == null)
                        {
                            Debug.LogError("竞技场胜场次数奖励：没有找到物品ID为" +
                                           pVPWinTRewardData.goodsList[i].nGoodsID + "的物品");
                            num--;
                        }
                        else
                        {
                            child.GetComponent<UISprite>().spriteName = item.strImage;
                            child.GetChild(0).GetComponent<UILabel>().text =
                                CloverUtils.FormatShow(
                                                       pVPWinTRewardData.goodsList[i].nCount);
                            child.GetChild(0).name =
                                pVPWinTRewardData.goodsList[i].nGoodsID.ToString();
                            UIEventListener.Get(child.gameObject).onClick = CloverUtils.OnClick4Item;
                            num++;
                        }
                    }
                }
                // Clears every slot from num upward and removes its click handler; with five slots
                // and two goods, I2 to I4 are emptied.
                int num4 = transform.childCount;
                while (num < num4)
                {
                    Transform transform3 = transform.Find("I" + num);
                    transform3.GetComponent<UISprite>().spriteName = "";
                    transform3.GetChild(0).GetComponent<UILabel>().text = "";
                    UIEventListener.Get(transform3.gameObject).onClick = (UIEventListener.VoidDelegate)null;
                    num++;
                }
                this.winTRewardPreView.SetActive(true);
            }
        }

        /// <summary>
        /// The delayed view refresh only updates the resource label.
        /// </summary>
        protected override void UpdateView4Dely()
        {
            this.RefreshRes();
        }

        /// <summary>
        /// The base Update runs first, then the three per-frame ticks; the cooldown tick in
        /// UpdateCDTime is not part of this loop.
        /// </summary>
        private void Update()
        {
            base.Update();
            this.UpdateRefreshTimeLable();
            this.UpdateSearchingState();
            this.UpdateSeasonTime();
        }

        /// <summary>
        /// Reuses existing grid children by position and creates PVPItem instances only for entries
        /// beyond them. Each entry is renamed to its list index, which OnPlayerClick uses to read
        /// col.
        /// </summary>
        private void FillTop10Grid()
        {
            col = Singleton<PVPDataReader>.GetInstance().top10List;
            for (int i = 0; i < this.col.Count; i++)
            {
                EnemyData data = this.col[i];
                GameObject gameObject = null;
                if (i < this.grid.transform.childCount)
                {
                    gameObject = this.grid.transform.GetChild(i).gameObject;
                }
                else
                {
                    gameObject =
                        ResourcesManager.GetInstance().Load("UI/PVP/PVPItem") as GameObject;
                    this.textManager.InitText(gameObject);
                    gameObject = NGUITools.AddChild(this.grid.gameObject, gameObject);
                }
                gameObject.name = i.ToString();
                UIEventListener.Get(gameObject).onClick =
                    (UIEventListener.VoidDelegate)this.OnClickItem;
                // A sex value other than 1 or 2 is set to 1 in the shared list entry, so the
                // dicDisplay lookup below and later reads of cSex use a valid key.
                if ((data.cSex != 1) && (data.cSex != 2))
                {
                    data.cSex = 1;
                }
                Militaryrank militaryrank =
                    Singleton<MilitaryrankReader>.GetInstance().
                                                  GetMilitaryrank(data.
                                                                      wMilitaryRank);
                gameObject.transform.Find("Head").GetComponent<UISprite>().spriteName =
                    (int.Parse(militaryrank.dicDisplay[data.cSex].strHeadIcon) + 6).ToString();
                gameObject.transform.Find("Name").GetComponent<UILabel>().text = data.strName;
                gameObject.transform.Find("Level").GetComponent<UILabel>().text =
                    data.wLevel.ToString();
                gameObject.transform.Find("FightMili").GetComponent<UILabel>().text =
                    data.fightMili.ToString();
                gameObject.transform.Find("Vip").GetComponent<UISprite>().spriteName =
                    data.wVip.ToString();
                gameObject.transform.Find("Vip").gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
                GameObject go = gameObject.transform.Find("Rank").gameObject;
                this.SetRankSprite(data.wRank, go);
                UIEventListener.Get(gameObject.transform.Find("Head").gameObject).onClick =
                    (UIEventListener.VoidDelegate)this.OnPlayerClick;
                // The challenge button on top-10 entries is always hidden; only the player's own
                // entry shows its marker.
                gameObject.transform.Find("Challenge").gameObject.SetActive(false);
                if (data.guid == this.main.ID)
                {
                    gameObject.transform.Find("Texture_Self").gameObject.SetActive(true);
                }
                else
                {
                    gameObject.transform.Find("Texture_Self").gameObject.SetActive(false);
                }
            }
            // Asks the grid to lay out its children again, as entries may have been added.
            this.grid.repositionNow = true;
        }

        /// <summary>
        /// Confirm action for buying an extra refresh. It checks the goods with ID 0xc353 (50003,
        /// the same one checked when clearing the cooldown) against wPrice4Buy. If there is enough,
        /// it requests a new target, starts polling and records the purchase; if not, it opens the
        /// recharge box.
        /// </summary>
        private void LZYY()
        {
            if (Game.GetInstance().mainShape.FindGoodsINResPkg(0xc353) >= this.wPrice4Buy)
            {
                NetManager.getInstance().QuestNewTarget();
                this.find.SetActive(true);
                this.bSearching = true;
                CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.AsynBuyTime, this.wPrice4Buy, 1, "");
            }
            else
            {
                CloverUtils.OpenMsgBox(
                                       StringUtil.GetInstance().GetString(
                                                                          11,
                                                                          7),
                                       base.gameObject.name,
                                       CloverUtils.Go2Charge, null);
            }
        }
    }
}
