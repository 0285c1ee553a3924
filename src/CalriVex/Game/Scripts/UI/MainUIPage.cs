/*
 * Drives the game's main screen: it finds its widgets once, sends every menu button through one
 * click handler keyed by object name, and shows the main player's head, level, money and diamond
 * counts, strength, experience, fight value and main quest. OnClick first asks CloverUtils.IsOpen
 * whether the clicked feature is unlocked, then opens the matching page and in most cases
 * deactivates this page. ShowNotice sets each feature's notice dot: it maps a
 * BaseDef.MAIN_UI_REMARK through dicRemark to a button and reads several manager singletons, and
 * UpdateView4Dely sweeps every mark. The page also slides a collapsible button group with
 * TweenPosition, plays unlock effects, binds accounts through the platform login SDK and shows a
 * timed speech bubble above mainPlayer.beyonetta. InitPage must run before any other member,
 * because it fills the fields they all read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// Works through members of the UIPage base: data for widget lookup, uiID, Update, DelyUpdate
    /// and the UpdateView4Dely override below.
    /// </summary>
    public class MainUIPage : UIPage
    {
        public UIButton player;
        /// <summary>
        /// Holds the eleven collapsible menu buttons, keyed by object name and filled in InitPage.
        /// The YinChang branch of OnClick walks btnDic.Values with a running index, so the order of
        /// the Add calls decides which five buttons tween vertically and which six tween
        /// horizontally.
        /// </summary>
        public Dictionary<string, TweenPosition> btnDic = new Dictionary<string, TweenPosition>();
        /// <summary>
        /// Maps each notice kind to the name of the UI object whose "Notice" child ShowNotice
        /// switches; ShowNotice ignores a kind that has no entry.
        /// </summary>
        Dictionary<BaseDef.MAIN_UI_REMARK, string> dicRemark;
        public UILabel msg;
        /// <summary>
        /// Loaded once in InitPage. When a button's feature is locked, OnClick assigns this clip to
        /// that button's UIPlaySound.
        /// </summary>
        AudioClip cuowuTS;

        /// <summary>
        /// Update activates this button once Game.shortInfoList holds an entry; nothing in this
        /// class hides it again.
        /// </summary>
        public GameObject shortInfoBtn;

        //PM通知图标
        GameObject pmNotice;
        /// <summary>
        /// SetActive4DualShock4 always switches dualShock4 and ds4 together, and
        /// GetDualShock4Active reports only dualShock4.
        /// </summary>
        GameObject dualShock4;
        public GameObject ds4;

        /// <summary>
        /// After InitPage this button is visible only when GlobalConfig.bVip is set and
        /// firstChargeState is at most 1; see UpdateFirstCharge.
        /// </summary>
        GameObject firstCBtn;

        public UILabel questLabel;
        public UISprite head;
        public UILabel level;
        /// <summary>
        /// UpdateLevel shows its first child together with the label and hides it when the level
        /// tip string is empty.
        /// </summary>
        UILabel levelTips;
        public UILabel money;
        public UILabel diamond;
        public UISlider tiLi;
        public UISlider exp;
        public GameObject zhanLi;

        /// <summary>
        /// hiden is the collapsed state that the YinChang button toggles. flag marks a collapse
        /// whose buttons FixedUpdate has not yet deactivated, and timer measures that wait.
        /// </summary>
        bool hiden = false;
        float timer = 0;
        bool flag;
        /// <summary>
        /// HGirlSpeak fills this speech bubble and HideHwords hides it; while it is active, Update
        /// keeps it above mainPlayer.beyonetta.
        /// </summary>
        UILabel hWords;
        /// <summary>
        /// Seconds since the last speech bubble; Update compares it against a random threshold.
        /// </summary>
        float fTimer = 0;

        /// <summary>
        /// UpdateQuest shows this label only when QuestManager finds the current main quest.
        /// </summary>
        UILabel needPass;

        /// <summary>
        /// Holds whichever Game.mainShape existed when this page was constructed; several methods
        /// read Game.GetInstance().mainShape directly instead.
        /// </summary>
        MainPlayer mainPlayer;
        Platform platform;


        /// <summary>
        /// Account-binding buttons. Their object names must equal BaseDef.eLoginMode member names,
        /// because OnBandClick parses go.name into that enum.
        /// </summary>
        GameObject fb;
        GameObject google;

        /// <summary>
        /// Only sets the page id and captures singletons. Widget lookup waits for InitPage, so no
        /// UI field is usable yet.
        /// </summary>
        public MainUIPage()
        {
            uiID = "MainUIPage";

            mainPlayer = Game.GetInstance().mainShape;

            dicRemark = new Dictionary<BaseDef.MAIN_UI_REMARK, string>();

            platform = Platform.GetInstance();
        }

        /// <summary>
        /// data.InitDM(gameObject) is called before the first data lookup. UpdateView is left until
        /// last because it reads head, level, money, questLabel, needPass, pmNotice and the other
        /// widgets assigned above it; calling it earlier would reach unassigned fields.
        /// </summary>
        public override void InitPage() //只执行一次
        {
            data.InitDM(gameObject);

            // The clip is assigned before any click handler is attached, so it is set before any
            // handler can run.
            LoadAudioClip();

            // Each collapsible button is added to btnDic and then read back by key to attach
            // OnClick. Dictionary.Add throws on a repeated key, so these calls can run only once
            // per instance.
            btnDic.Add("YouJian", data.GetUIElem<TweenPosition>("YouJian"));
            UIEventListener.Get(btnDic["YouJian"].gameObject).onClick = OnClick;
            btnDic.Add("HaoYou", data.GetUIElem<TweenPosition>("HaoYou"));
            UIEventListener.Get(btnDic["HaoYou"].gameObject).onClick = OnClick;
            btnDic.Add("Union", data.GetUIElem<TweenPosition>("Union"));
            UIEventListener.Get(btnDic["Union"].gameObject).onClick = OnClick;
            btnDic.Add("LingDi", data.GetUIElem<TweenPosition>("LingDi"));
            UIEventListener.Get(btnDic["LingDi"].gameObject).onClick = OnClick;
            btnDic.Add("PaiHangBang", data.GetUIElem<TweenPosition>("PaiHangBang"));
            UIEventListener.Get(btnDic["PaiHangBang"].gameObject).onClick = OnClick;
            btnDic.Add("BingZhong", data.GetUIElem<TweenPosition>("BingZhong"));
            UIEventListener.Get(btnDic["BingZhong"].gameObject).onClick = OnClick;
            btnDic.Add("ZhuangBei", data.GetUIElem<TweenPosition>("ZhuangBei"));
            UIEventListener.Get(btnDic["ZhuangBei"].gameObject).onClick = OnClick;
            btnDic.Add("FuGuang", data.GetUIElem<TweenPosition>("FuGuang"));
            UIEventListener.Get(btnDic["FuGuang"].gameObject).onClick = OnClick;
            btnDic.Add("ZhiHuiGuang", data.GetUIElem<TweenPosition>("ZhiHuiGuang"));
            UIEventListener.Get(btnDic["ZhiHuiGuang"].gameObject).onClick = OnClick;
            btnDic.Add("GuYong", data.GetUIElem<TweenPosition>("GuYong"));
            UIEventListener.Get(btnDic["GuYong"].gameObject).onClick = OnClick;
            btnDic.Add("Technology", data.GetUIElem<TweenPosition>("Technology"));
            UIEventListener.Get(btnDic["Technology"].gameObject).onClick = OnClick;

            // A mark with no entry here, or an entry with no case in ShowNotice's switch
            // (FRIEND_MARK, for example), never changes any notice dot.
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.FRIEND_MARK, "HaoYou");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.QUEST_MARK, "RenWu");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.PVP_MARK, "JingJi");

            dicRemark.Add(BaseDef.MAIN_UI_REMARK.PLAYER_MARK, "ZhiHuiGuang");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.ADJUTANT_MARK, "FuGuang");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.PACKAGE_MARK, "ZhuangBei");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.TROOP_MARK, "BingZhong");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.HIRE_MARK, "GuYong");

            dicRemark.Add(BaseDef.MAIN_UI_REMARK.MAIL_MARK, "YouJian");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.REWARD_MARK, "JiangLi");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.FUBEN_MARK, "FuBen");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.ACTIVITY_MARK, "HuoDong");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.BORDERLANDS_MARK, "LingDi");

            dicRemark.Add(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK, "Achievement");
            dicRemark.Add(BaseDef.MAIN_UI_REMARK.UNION_MARK, "Union");


            dicRemark.Add(BaseDef.MAIN_UI_REMARK.TLACTIVITY_MARK, "LTAct");

            player = data.GetUIElem<UIButton>("TouXiang");

            shortInfoBtn = data.GetUIObject("Info");

            firstCBtn = data.GetUIObject("FirstChange");
            // The first-charge, JiangLi, HuoDong and LTAct buttons are shown only when
            // GlobalConfig.bVip is set, but their click handlers are attached either way.
            firstCBtn.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);

            UIEventListener.Get(firstCBtn).onClick = OnClick;

            UIEventListener.Get(player.gameObject).onClick = OnClick;

            UIEventListener.Get(shortInfoBtn).onClick = OnClick;

            UIEventListener.Get(data.GetUIObject("FuBen")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("YinChang")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("LiaoTian")).onClick = OnClick;

            GameObject jl = data.GetUIObject("JiangLi");
            jl.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
            UIEventListener.Get(jl).onClick = OnClick;

            GameObject hd = data.GetUIObject("HuoDong");
            hd.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
            UIEventListener.Get(hd).onClick = OnClick;

            UIEventListener.Get(data.GetUIObject("ChongZhi")).onClick = OnClick;

            UIEventListener.Get(data.GetUIObject("SheZhi")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Buy")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Achievement")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Shop")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("RenWu")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Album")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("JingJi").gameObject).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Fuben1")).onClick = OnClick;

            GameObject ltAct = data.GetUIObject("LTAct");

            ltAct.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
            UIEventListener.Get(ltAct).onClick = OnClick;

            // The two binding buttons get fixed local positions on the same row, 140 units apart;
            // their label texts come from StringUtil table 14.
            fb = data.GetUIObject("LM_FACEBOOK");
            fb.transform.localPosition = new Vector3(-400, 160, -1);
            fb.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 3904);
            google = data.GetUIObject("LM_GOOGLE");
            google.transform.localPosition = new Vector3(-260, 160, -1);
            google.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 3905);
            // The binding buttons are hidden when the platform is already bound or a non-default
            // login mode is active. Handlers are attached only in the other case, so hidden
            // buttons get no OnBandClick.
            if(platform.IsBand() || platform.eLoginMode != BaseDef.eLoginMode.LM_DEFAULT)
            {
                fb.SetActive(false);
                google.SetActive(false);
            }
            else
            {
                fb.SetActive(true);
                // The google button is switched on only on Android. On other platforms it keeps
                // whatever active state it already had, and its handler is still attached.
                if(Application.platform == RuntimePlatform.Android)
                {
                    google.SetActive(true);
                }
                UIEventListener.Get(fb).onClick = OnBandClick;
                UIEventListener.Get(google).onClick = OnBandClick;
            }

            //胜点
            needPass = data.GetUIElem<UILabel>("Label1");
            questLabel = data.GetUIElem<UILabel>("QuestLabel");
            msg = data.GetUIElem<UILabel>("Msg");
            hWords = data.GetUIElem<UILabel>("Hwords");
            // The bubble starts hidden; HGirlSpeak is the only method here that shows it.
            HideHwords();
            dualShock4 = data.GetUIObject("DualShock4");
            ds4 = data.GetUIObject("DS4");

            // Notice is a child of the LiaoTian button; SetPMNoticeShow switches it.
            pmNotice = data.GetUIObject("LiaoTian").transform.Find("Notice").gameObject;

            // Both pad objects start hidden and at the origin.
            SetActive4DualShock4(false, Vector3.zero);

            DelyUpdate();

            head = data.GetUIElem<UISprite>("Head");
            level = data.GetUIElem<UILabel>("Level");
            levelTips = data.GetUIElem<UILabel>("Tips");
            money = data.GetUIElem<UILabel>("MoneyLabel");
            diamond = data.GetUIElem<UILabel>("DiamondLabel");
            tiLi = data.GetUIElem<UISlider>("TiLi");
            exp = data.GetUIElem<UISlider>("Exp");
            zhanLi = data.GetUIObject("ZhanLi");

            // Fills every header value and icon from the current player state.
            UpdateView();

            UIFactory.Creator<Whosyourfather>("UI/", "Whosyourfather", true, true, false);
        }

        public override void DestroyPage() //只执行一次
        {
        }

        /// <summary>
        /// The as-cast leaves cuowuTS null if the loaded asset is missing or is not an AudioClip.
        /// </summary>
        void LoadAudioClip()
        {
            cuowuTS = ResourcesManager.GetInstance().Load("Audio/cuowuTS") as AudioClip;
        }

        public void Filter(string name)
        {
        }

        /// <summary>
        /// Steps through the numeric range of BaseDef.MAIN_UI_REMARK from FRIEND_MARK up to, but
        /// not including, MAX_MARK. Each value goes to ShowNotice, which ignores values that have
        /// no dicRemark entry or no switch case.
        /// </summary>
        protected override void UpdateView4Dely()
        {
            for (BaseDef.MAIN_UI_REMARK mark = BaseDef.MAIN_UI_REMARK.FRIEND_MARK; mark < BaseDef.MAIN_UI_REMARK.MAX_MARK; ++mark)
            {
                ShowNotice(mark);
            }
        }

        /// <summary>
        /// Refreshes every header part in turn. UpdateForceLevel only schedules its work, so the
        /// shown fight value changes 0.1 seconds later.
        /// </summary>
        public  void UpdateView()
        {
            UpdateHead();
            UpdateLevel();
            UpdateMoney();
            UpdateDiamond();
            UpdateTiLi();
            UpdateExp();
            UpdateForceLevel();
            UpdateQuest();
            UpdateIcon();

            UpdateChat();

            UpdateFirstCharge();
        }

        public void UpdateHead()
        {
            head.spriteName = mainPlayer.GetDisplayData().strHeadIcon;
        }

        public void UpdateLevel()
        {
            // The child is re-enabled first, so a level with a non-empty tip shows it even if an
            // earlier level had hidden it.
            levelTips.transform.GetChild(0).gameObject.SetActive(true);

            level.text = Game.GetInstance().mainShape.tagPPty.wLevel.ToString();
            levelTips.text = StringUtil.GetInstance().GetString(15, (uint)Game.GetInstance().mainShape.tagPPty.wLevel);

            // An empty string from table 15 for this level means there is no tip, so the child is
            // hidden.
            if(levelTips.text == "")
            {
                levelTips.transform.GetChild(0).gameObject.SetActive(false);
            }

            // The achievement dot is re-evaluated only while this page's object is active and
            // Game.mainUI is set. The call goes through Game.mainUI rather than through this
            // instance.
            if (gameObject.activeSelf && Game.GetInstance().mainUI != null)
            {
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
            }
        }

        public  void UpdateMoney()
        {
            // Both currency labels read the count of one fixed goods id from the resource package
            // and format it with CloverUtils.FormatShow.
            uint tmpMoneyNum = Game.GetInstance().mainShape.FindGoodsINResPkg(50000);
            money.text = CloverUtils.FormatShow(tmpMoneyNum);
        }

        public  void UpdateDiamond()
        {
            uint tmpNum = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
            diamond.text = CloverUtils.FormatShow(tmpNum);
        }

        public void UpdateTiLi()
        {
            // The slider value is strength divided by the configured maximum: 60 of 120 gives 0.5
            // and the label "60/120". A maximum of 0 gives an infinite or NaN value through float
            // division instead of throwing.
            tiLi.value = (float)((float)Game.GetInstance().mainShape.tagPPty.dwStrength / ((float)Singleton<GlobalConfig>.GetInstance().maxStrength4Commander + 0.0f));
            tiLi.transform.Find("Label").GetComponent<UILabel>().text = Game.GetInstance().mainShape.tagPPty.dwStrength + "/" + Singleton<GlobalConfig>.GetInstance().maxStrength4Commander;
        }

        public void UpdateExp()
        {
            // At or above the configured level cap, the bar is pinned full and the label comes
            // from the string table; nUpExp is not read.
            if (Game.GetInstance().mainShape.tagPPty.wLevel >= Singleton<GlobalConfig>.GetInstance().maxLevel4Commander)
            {
                exp.value = 1.0f;
                exp.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 99);
                return;
            }

            // Below the cap the ratio is plain: 450 experience against a requirement of 600 gives
            // 0.75 and the label "450/600".
            exp.value = (float)((float)Game.GetInstance().mainShape.tagPPty.dwExp / ((float)Game.GetInstance().mainShape.nUpExp + 0.0f));
            exp.transform.Find("Label").GetComponent<UILabel>().text = Game.GetInstance().mainShape.tagPPty.dwExp + "/" + Game.GetInstance().mainShape.nUpExp;
        }

        public void UpdateForceLevel()//就非动态执行 优化性能
        {
            // IsInvoking() with no name is true while any Invoke on this component is pending,
            // including HideHwords, ShowEffect and ChangeIconColor, so while one of those waits
            // this call schedules nothing. Repeated calls within 0.1 seconds collapse into a
            // single DelyUpdateForceLevel.
            if (!IsInvoking())
            {
                Invoke("DelyUpdateForceLevel", 0.1f);
            }
        }

        public void UpdateQuest()
        {
            // The FuBen notice is switched on first and switched off again only when the main
            // quest lies in a chapter above 3115. A missing or zero quest leaves it on.
            gameObject.transform.Find("Anchor5/Offset5/FuBen/Notice").gameObject.SetActive(true);

            int tmpID = Game.GetInstance().mainShape.stMainQuest.nQuestID;
            bool tmpState = Game.GetInstance().mainShape.stMainQuest.bComplete;
            // needPass starts hidden and is shown again only together with a found quest's target
            // text.
            needPass.gameObject.SetActive(false);
            if (tmpID > 0)
            {
                CQuest quest = Singleton<QuestManager>.GetInstance().FindQuest(tmpID);
                if (quest != null)
                {
                    questLabel.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.QUESTTARGETDES, (uint)quest.nID);
                    needPass.gameObject.SetActive(true);
                }
                else
                {
                    questLabel.text = "";
                }

                // A quest that is not found stops here, with the label cleared and the notice
                // still on.
                if (quest == null) return;
        
                Debug.Log(quest.nChapterID);
                // A chapter above 3115 turns the notice off; the FUBEN_MARK case in ShowNotice
                // uses the same bound.
                if (quest.nChapterID > 3115 )
                {
                    gameObject.transform.Find("Anchor5/Offset5/FuBen/Notice").gameObject.SetActive(false);
                }
           
            }
            else
            {
                questLabel.text = "";
            }
          
        }

        private void UpdateChat()
        {
            // The chat dot mirrors mainShape.isMainUINeedNotice; passing false also clears that
            // flag inside SetPMNoticeShow.
            SetPMNoticeShow(Game.GetInstance().mainShape.isMainUINeedNotice);
        }

        public void UpdateFirstCharge()
        {
            // A state above 1 always hides the button. Otherwise the button is shown only when
            // bVip is set, and left as it was when bVip is not set.
            if (mainPlayer.firstChargeState > 1)
            {
                firstCBtn.SetActive(false);
            }
            else
            {
                if (Singleton<GlobalConfig>.GetInstance().bVip)
                {
                    firstCBtn.SetActive(true);
                }
            }
        }

        void DelyUpdateForceLevel()
        {
            // Runs through Invoke from UpdateForceLevel; CloverUtils.ForceLevel2Obj draws the
            // player's total fight value into the zhanLi transform.
            CloverUtils.ForceLevel2Obj(mainPlayer.GetTotalFight(), zhanLi.transform);
        }

        public void UpdateIcon()
        {
            string _name = "";
            // When nCurrentPassDungeonID is -1, CheckNewOpen is skipped and _name stays empty.
            // Otherwise _name is the feature that CheckNewOpen reports for that dungeon.
            if (Battlefield.GetInstance().nCurrentPassDungeonID != -1)
            {
                _name = CloverUtils.CheckNewOpen(Battlefield.GetInstance().nCurrentPassDungeonID);
            }
            // Each unlocked feature gets its plain two-character background sprite, except the one
            // named in _name; that sprite is left for ChangeIconColor to set after the unlock
            // effect.
            if (CloverUtils.IsOpen("GuYong", false) && _name != "GuYong")
            {
                data.GetUIObject("GuYong").transform.Find("Background").GetComponent<UISprite>().spriteName = "14";
            }
            if (CloverUtils.IsOpen("BingZhong", false) && _name != "BingZhong")
            {
                data.GetUIObject("BingZhong").transform.Find("Background").GetComponent<UISprite>().spriteName = "10";
            }
            if (CloverUtils.IsOpen("ZhuangBei", false) && _name != "ZhuangBei")
            {
                data.GetUIObject("ZhuangBei").transform.Find("Background").GetComponent<UISprite>().spriteName = "12";
            }
            if (CloverUtils.IsOpen("FuGuang", false) && _name != "FuGuang")
            {
                data.GetUIObject("FuGuang").transform.Find("Background").GetComponent<UISprite>().spriteName = "13";
            }
            if (CloverUtils.IsOpen("ZhiHuiGuang", false) && _name != "ZhiHuiGuang")
            {
                data.GetUIObject("ZhiHuiGuang").transform.Find("Background").GetComponent<UISprite>().spriteName = "11";
            }
            if (CloverUtils.IsOpen("JingJi", false) && _name != "JingJi")
            {
                data.GetUIObject("JingJi").transform.Find("Background").GetComponent<UISprite>().spriteName = "04";
            }
            if (CloverUtils.IsOpen("LingDi", false) && _name != "LingDi")
            {
                data.GetUIObject("LingDi").transform.Find("Background").GetComponent<UISprite>().spriteName = "08";
            }
            if (CloverUtils.IsOpen("HaoYou", false) && _name != "HaoYou")
            {
                data.GetUIObject("HaoYou").transform.Find("Background").GetComponent<UISprite>().spriteName = "09";
            }
            if (CloverUtils.IsOpen("Union", false) && _name != "Union")
            {
                data.GetUIObject("Union").transform.Find("Background").GetComponent<UISprite>().spriteName = "35";
            }
            if (CloverUtils.IsOpen("Technology", false) && _name != "Technology")
            {
                data.GetUIObject("Technology").transform.Find("Background").GetComponent<UISprite>().spriteName = "38";
            }
        }

        /// <summary>
        /// ShowEffect runs at 0.1 seconds and ChangeIconColor at 0.6 seconds. The effect object
        /// that ShowEffect spawns is destroyed 0.6 seconds after it appears, which is 0.7 seconds
        /// after this call.
        /// </summary>
        public void PlayNewIconOpen()
        {
            Invoke("ShowEffect", 0.1f);
            Invoke("ChangeIconColor", 0.6f);
        }

        private void ShowEffect()
        {
            string _name = "";
            // With no current dungeon ID there is no unlock to show, so the method stops before
            // touching any button.
            if (Battlefield.GetInstance().nCurrentPassDungeonID != -1)
            {
                _name = CloverUtils.CheckNewOpen(Battlefield.GetInstance().nCurrentPassDungeonID);
            }
            else
            {
                return;
            }
            
            if (_name != "")
            {
                AudioContorller.GetInstance().Play("Audio/jiesuo");

                // Plays the unlock sound and the Anim_Mainui clip on the button background. It
                // then spawns the UI/Yanhua prefab as a child of that button at its local origin,
                // with depth 0 and its sprite animation restarted.
                data.GetUIObject(_name).transform.Find("Background").animation.Play("Anim_Mainui");

                var obj = ResourcesManager.GetInstance().Load("UI/Yanhua") as GameObject;
                obj = NGUITools.AddChild(data.GetUIObject(_name), obj);
                obj.transform.localPosition = Vector3.zero;
                obj.GetComponent<UISprite>().depth = 0;
                obj.GetComponent<UISpriteAnimation>().Reset();

                UnityEngine.Object.Destroy(obj, 0.6f);
            }
        }

        private void ChangeIconColor()
        {
            string _name = CloverUtils.CheckNewOpen(Battlefield.GetInstance().nCurrentPassDungeonID);
            if (_name != "")
            {
                string _spriteName = data.GetUIObject(_name).transform.Find("Background").GetComponent<UISprite>().spriteName;
                // Keeps only the first two characters of the current sprite name, so "16_1"
                // becomes "16". A name shorter than two characters makes Substring throw
                // ArgumentOutOfRangeException.
                _spriteName = _spriteName.Substring(0, 2);
                data.GetUIObject(_name).transform.Find("Background").GetComponent<UISprite>().spriteName = _spriteName;
            }
        }

        public void SetPMNoticeShow(bool isShow)
        {
            // Hiding also clears mainShape.isMainUINeedNotice, while showing leaves that flag
            // unchanged, so only a hide resets the pending chat state.
            pmNotice.SetActive(isShow);
            if (!isShow)
            {
                Game.GetInstance().mainShape.isMainUINeedNotice = isShow;
            }
        }

        //设置图标是否需要显示主界面的图标提示
        public void ShowNotice(BaseDef.MAIN_UI_REMARK eMark)
        {
            // The lookup can end early in three ways: no dicRemark entry, no UI object with that
            // name, or a mark that falls to the default case. In each of these the Notice child is
            // left unchanged.
            string key = null;
            if (dicRemark.ContainsKey(eMark)) key = dicRemark[eMark];
            if (key == null) return;

            var mainObj = data.GetUIObject(key);
            if (mainObj == null) return;

            bool isShow = false;

            // Each case computes isShow from the current game state. Where a case checks
            // CloverUtils.IsOpen, a locked feature never gets a dot.
            switch (eMark)
            {
                case BaseDef.MAIN_UI_REMARK.MAIL_MARK:
                    if (mainPlayer.GetUnReadMail() > 0)
                    {
                        isShow = true;
                    }
                    break;
                // The PVP dot is forced off regardless of state.
                case BaseDef.MAIN_UI_REMARK.PVP_MARK:
                    isShow = false;
                    break;
                case BaseDef.MAIN_UI_REMARK.REWARD_MARK:
                    if (Singleton<QuestManager>.GetInstance().RewardCanRemark())
                    {
                        isShow = true;
                    }
                    break;
                case BaseDef.MAIN_UI_REMARK.QUEST_MARK:
                    if (Singleton<QuestManager>.GetInstance().QuestDailyRemark()
                        && CloverUtils.IsOpen("Daily", false))
                    {
                        isShow = true;
                    }
                    break;
                case BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK:
                    if (Singleton<QuestManager>.GetInstance().QuestOtherRemark())
                    {
                        isShow = true;
                    }
                    break;
                // Shown when ZhiHuiGuang is open and either a military rank upgrade is possible
                // below the top rank or mainPlayer.HasTroopCanOn is true.
                case BaseDef.MAIN_UI_REMARK.PLAYER_MARK:
                    if (CloverUtils.IsOpen("ZhiHuiGuang", false)
                        && ((Singleton<MilitaryrankReader>.GetInstance().MilitaryCanUpdate()
                        && !Singleton<MilitaryrankReader>.GetInstance().IsMaxMilitary()) || mainPlayer.HasTroopCanOn()))
                    {
                        isShow = true;
                    }
                    break;
                case BaseDef.MAIN_UI_REMARK.PACKAGE_MARK:
                    if (CloverUtils.IsOpen("ZhuangBei", false) && Singleton<GoodsReader>.GetInstance().PackageHasNew())
                    {
                        isShow = true;
                    }
                    break;
                // Shown when BingZhong is open and any one of the four troop, equipment, formation
                // or partner checks holds.
                case BaseDef.MAIN_UI_REMARK.TROOP_MARK:
                    if (CloverUtils.IsOpen("BingZhong", false)
                        && (Singleton<TroopDataReader>.GetInstance().CanUpgrade()
                        || mainPlayer.AnyTroopHasBetterEquip()
                        || Singleton<ArmyDataReader>.GetInstance().HasAnyFormActive()
                        || Singleton<TroopDataReader>.GetInstance().HasAnyPartnerFree()))
                    {
                        isShow = true;
                    }
                    break;
                case BaseDef.MAIN_UI_REMARK.ADJUTANT_MARK:
                    if (CloverUtils.IsOpen("MeiNvFuGuan", false) && Singleton<RecruitReader>.GetInstance().CanGetAdjutant())
                    {
                        isShow = true;
                    }
                    break;
                case BaseDef.MAIN_UI_REMARK.FUBEN_MARK:
                    // An active, incomplete main quest starts the fx001 sprite animation and sets
                    // the dot. A found quest in a chapter above 3115 then turns the dot back off.
                    if (mainPlayer.stMainQuest.nQuestID > 0 && !mainPlayer.stMainQuest.bComplete)
                    {
                        data.GetUIObject("fx001").gameObject.SetActive(true);
                        data.GetUIObject("fx001").GetComponent<UISpriteAnimation>().Reset();
                        isShow = true;
                        CQuest mainQuest = Singleton<QuestManager>.GetInstance().FindQuest(Game.GetInstance().mainShape.stMainQuest.nQuestID);
                        if (mainQuest != null && mainQuest.nChapterID > 3115)
                        {
                            isShow = false;
                        }
                    } 
                    break;
                // The else-if chain shows the dot as soon as one open activity passes its check:
                // Gate reward or entry, a live boss, free DBA runs, a lottery count,
                // CanDoXBOrComPatch, any worship, or a positive GetSinewNum. The order only
                // decides which check runs first.
                case BaseDef.MAIN_UI_REMARK.ACTIVITY_MARK:
                    if (Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_Gate)
                        && CloverUtils.IsOpen("Gate", false)
                        && (Singleton<GateRewardReader>.GetInstance().CanGetReward() || Singleton<GateReviveReader>.GetInstance().CanJoinGate()))
                    {
                        isShow = true;
                    }
                    else if (Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_Boss)
                        && Singleton<QuestManager>.GetInstance().stBoss.isAlive)
                    {
                        isShow = true;
                    }
                    else if (Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_DBA)
                        && CloverUtils.IsOpen("Resource", false)
                        && (Singleton<DBA>.GetInstance().GetTotalFreeTimes() > 0))
                    {
                        isShow = true;
                    }
                    else if (Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_Lottery)
                        && mainPlayer.GetLottery() > 0)
                    {
                        isShow = true;
                    }
                    else if (Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_GetGold)
                        && Singleton<QuestManager>.GetInstance().CanDoXBOrComPatch())
                    {
                        isShow = true;
                    }
                    else if (Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_Worship)
                        && Singleton<Worship>.GetInstance().CandoAnyWorship())
                    {
                        isShow = true;
                    }
                    else if (Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_Vodka)
                        && Singleton<QuestManager>.GetInstance().GetSinewNum() > 0)
                    {
                         isShow = true;
                    }

                    break;
                // Time-limited activities follow the same pattern. The last branch checks charge
                // rewards without checking whether any activity is open.
                case BaseDef.MAIN_UI_REMARK.TLACTIVITY_MARK:
                    if (Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_yingcaishen)
                        && Game.GetInstance().mainShape.gamebleTimes > 0)
                    {
                        isShow = true;
                    }
                    else if (Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_LuckyRoll)
                        && Game.GetInstance().mainShape.furyTimes > 0)
                    {
                        isShow = true;
                    }
                    else if (Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_March)
                        && Singleton<QuestManager>.GetInstance().HasFreeMarchTimes())
                    {
                        isShow = true;
                    }
                    else if (Singleton<LTActivityData>.GetInstance().HadChargeReward2Get())
                    {
                        isShow = true;
                    }
                    break;
                case BaseDef.MAIN_UI_REMARK.BORDERLANDS_MARK:
                    if (CloverUtils.IsOpen("LingDi", false)
                        && (Singleton<BorderlandsReader>.GetInstance().wRobTimes > 0
                        || Singleton<BorderlandsReader>.GetInstance().GetUnWishedFriendCount() > 0))
                    {
                        isShow = true;
                    }
                    break;
                // Inside the GuYong check, either condition sets the dot: a count above zero of
                // goods 50011 with Get1 open, or a conscription quest with free conscription
                // times. Neither condition clears the dot.
                case BaseDef.MAIN_UI_REMARK.HIRE_MARK:
                    if (CloverUtils.IsOpen("GuYong", false))                                                 
                    {
                        if (Game.GetInstance().mainShape.FindGoodsINResPkg(50011) > 0 && CloverUtils.IsOpen("Get1", false)) isShow = true;//征兵符
                        if (Singleton<RecruitReader>.GetInstance().conscription.isQuestConscription 
                            && Singleton<RecruitReader>.GetInstance().HasFreeTimes4Conscription())
                        {
                            isShow = true;
                        }
                    }
                    break;
                case BaseDef.MAIN_UI_REMARK.UNION_MARK:
                    if (Singleton<UnionDataReader>.GetInstance().IsNotice())
                    {
                        isShow = true;
                    }
                    break;
                // Marks that have a dicRemark entry but no case, such as FRIEND_MARK, return here
                // without touching the dot.
                default:
                    return;
            }

            // Every mapped object needs a child named Notice; otherwise transform.Find returns
            // null and this line throws NullReferenceException.
            mainObj.transform.Find("Notice").gameObject.SetActive(isShow);
        }

        /// <summary>
        /// dualShock4 is placed at the given world position, while ds4 is reset to its parent's
        /// local origin.
        /// </summary>
        public void SetActive4DualShock4(bool value, Vector3 pos)
        {
            dualShock4.SetActive(value);
            ds4.SetActive(value);
            dualShock4.transform.position = pos;
            ds4.transform.localPosition = Vector3.zero;
        }

        public bool GetDualShock4Active()
        {
            return dualShock4.activeSelf;
        }

        /// <summary>
        /// Lets code press a main-screen button by object name. FuBen and Fuben1 bypass OnClick and
        /// its unlock check and open DungeonPage directly; every other name goes through OnClick.
        /// </summary>
        public void AutoClick(string objName)
        {
            if ("FuBen" == objName || "Fuben1" == objName)
            {
                gameObject.SetActive(false);
                Singleton<DungeonDataReader>.GetInstance().dungeonParent = "QuestPage";
                DungeonPage dp = UIFactory.Creator<DungeonPage>("UI/Dungeon/", "DungeonPage", true, true, false);
                if ("FuBen" == objName)
                {
                    int tmpID = Game.GetInstance().mainShape.stMainQuest.nQuestID;
                    bool tmpState = Game.GetInstance().mainShape.stMainQuest.bComplete;

                    // For an active, incomplete main quest, the chapter is nChapterID / 1000 by
                    // integer division, so 2003 gives 2. A completed quest or a zero ID leaves the
                    // chapter unset.
                    if (tmpID > 0 && !tmpState)
                    {
                        CQuest quest = Singleton<QuestManager>.GetInstance().FindQuest(tmpID);
                        // If the quest is not found, the main page is shown again and the
                        // DungeonPage just created stays open.
                        if (quest == null) { gameObject.SetActive(true); return; }
                        dp.SetChapterID(quest.nChapterID / 1000, true);
                    }
                }
                else
                {
                    // Fuben1 opens the first entry of lcdList, so the list must hold at least one
                    // element or the indexer throws.
                    dp.SetChapterID(Game.GetInstance().mainShape.lcdList[0], false);
                }
                return;
            }

            // A name with no matching object is logged as an error instead of throwing.
            GameObject obj = data.GetUIObject(objName);
            if (obj)
            {
                OnClick(obj);
            }
            else
            {
                Debug.LogError(this.gameObject.name + "没有名称为" + objName + "的物体!");
            }
        }

        /// <summary>
        /// One handler serves every main-screen button and picks its branch by go.name, so renaming
        /// a button object in the prefab breaks its branch here.
        /// </summary>
        void OnClick(GameObject go)
        {
            // For a locked feature, the button's UIPlaySound clip is replaced with cuowuTS and the
            // method returns. Nothing here restores the previous clip, and a button without a
            // UIPlaySound makes the assignment throw.
            if (!CloverUtils.IsOpen(go.name, true))
            {
                go.GetComponent<UIPlaySound>().audioClip = cuowuTS;
                return;
            }

            // FuBen and Fuben1 switch the scene through Go2Globe and open ChapterSelectPage
            // without hiding this page. They differ only in opening the quest dungeon or the last
            // challenged dungeon.
            if ("FuBen" == go.name)
            {
                Game.GetInstance().Go2Globe();
                ChapterSelectPage page = UIFactory.Creator<ChapterSelectPage>("UI/Dungeon/", "ChapterSelectPage", true, true, false);
                page.Go2QuestDungeon(); 
            }
            else if ("Fuben1" == go.name)
            {
                Game.GetInstance().Go2Globe();
                ChapterSelectPage page = UIFactory.Creator<ChapterSelectPage>("UI/Dungeon/", "ChapterSelectPage", true, true, false);
                page.Go2LastChallengeDungeon();
            }
            else if ("JingJi" == go.name)
            {
                PVPPage pp = UIFactory.Creator<PVPPage>("UI/PVP/", "PVPPage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("JiNeng" == go.name)
            {
                GameTable4Page gt4 = Game.GetInstance().Go2GT4();
            }
            else if ("BingZhong" == go.name)
            {
                TroopPackagePage troopPackagePage = UIFactory.Creator<TroopPackagePage>("UI/TroopPackage/", "TroopPackagePage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("ZhuangBei" == go.name)
            {
                GoodsPackagePage gpp = UIFactory.Creator<GoodsPackagePage>("UI/GoodsPackage/", "GoodsPackagePage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("HaoYou" == go.name)
            {
                FriendPage fp = UIFactory.Creator<FriendPage>("UI/Friend/", "FriendPage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("RenWu" == go.name)
            {
                UIFactory.Creator<QuestPage>("UI/Quest/", "QuestPage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("LiaoTian" == go.name)
            {
                // The Chat, Shop and Album pages receive this page's object as parent; the chat
                // branch also clears the private-message dot.
                ChatPage pp = UIFactory.Creator<ChatPage>("UI/Chat/", "ChatPage", true, true, false);
                pp.parent = gameObject;
                gameObject.SetActive(false);
                SetPMNoticeShow(false);
            }
            else if ("YouJian" == go.name)
            {
                MailPage pp = UIFactory.Creator<MailPage>("UI/Mail/", "Mail", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("TouXiang" == go.name)
            {
                UIFactory.Creator<CommanderInfoPage>("UI/Commander/", "CommanderInfoPage", true, true, false);
            }
            else if ("Info" == go.name)
            {
                UIFactory.Creator<ShortInfoPage>("UI/Chat/", "ShortInfoPage", true, true, false);
            }
            else if ("ZhiHuiGuang" == go.name)
            {
                CommanderPage pp = UIFactory.Creator<CommanderPage>("UI/Commander/", "CommanderPage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("FuGuang" == go.name)
            {
                // H_Page receives a reference to this page through mainPage.
                gameObject.SetActive(false);
                H_Page pp = UIFactory.Creator<H_Page>("UI/HGame/", "H_Page", true, true, false);
                pp.mainPage = this;
            }
            else if ("GuYong" == go.name)
            {
                // The GuYong, LingDi, TouXiang, Info and Buy branches leave this page active.
                // GuYong and LingDi also call a Game scene switch before creating their page.
                Game.GetInstance().Go2Hire();
                UIFactory.Creator<NewHirePage>("UI/Hire/", "NewHirePage", true, true, false);
            }
            else if ("HuoDong" == go.name)
            {
                gameObject.SetActive(false);
                UIFactory.Creator<ActivityPage>("UI/Activity", "ActivityPage", true, true, false);
            }
            else if ("LTAct" == go.name)
            {
                gameObject.SetActive(false);
                UIFactory.Creator<TimeLimitActPage>("UI/Activity", "TimeLimitActPage", true, true, false);
            }
            else if ("JiangLi" == go.name)
            {
                UIFactory.Creator<RewardPage>("UI/Rewards/", "GameRewardPage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("LingDi" == go.name)
            {
                Game.GetInstance().Go2Border();
                UIFactory.Creator<BorderlandsPage>("UI/Borderlands/", "BorderlandsPage", true, true, false);
            }
            else if ("ChongZhi" == go.name)
            {
                UIFactory.Creator<VIPPage>("UI/Vip", "VipPage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("PaiHangBang" == go.name)
            {
                UIFactory.Creator<RankPage>("UI/Rank/", "GameRankPage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("Achievement" == go.name)
            {
                UIFactory.Creator<AchievementsPage>("UI/Achievements", "AchievementsPage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("SheZhi" == go.name)
            {
                var dp = UIFactory.Creator<SettingsPage>("UI/", "SettingsPage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("Shop" == go.name)
            {
                var commerce = UIFactory.Creator<ShopPage>("UI/Shop/", "ShopPage", true, true, false);
                commerce.parent = gameObject;
                gameObject.SetActive(false);
            }
            else if ("Album" == go.name)
            {
                var atlas = UIFactory.Creator<GameAtlasPage>("UI", "GameAtlasPage", true, true, false);
                atlas.parent = gameObject;
                gameObject.SetActive(false);
            }
            else if ("FirstChange" == go.name)
            {
                UIFactory.Creator<FirstChargePage>("UI/Vip", "FirstChargePage", true, true, false);
                gameObject.SetActive(false);
            }
            else if ("Buy" == go.name)
            {
                // Buy only sends a strength purchase request through NetManager and opens no page.
                NetManager.getInstance().QuestData4BuyStrength();
            }
            else if ("Union" == go.name)
            {
                // Union hides this page and changes region through Game.ChangeRgn instead of
                // creating a page here.
                gameObject.SetActive(false);
                Game.GetInstance().ChangeRgn(BaseDef.RGN_KIND.RGN_UNION);
            }
            else if ("Technology" == go.name)
            {
                gameObject.SetActive(false);
                UIFactory.Creator<TroopTechnologyPage>("UI/TroopPackage/", "TroopTechnologyPage", true, true, false);
            }
            else if ("YinChang" == go.name)
            {
                // Each press flips hiden. Collapsing tweens every btnDic button toward (0, -32) or
                // (-32, -24) and leaves FixedUpdate to deactivate them after 0.3 seconds.
                // Expanding reactivates the buttons and tweens them back out.
                hiden = !hiden;
                if (hiden)
                {
                    data.GetUIObject("Anchor2/Offset2/Sprite").SetActive(false);
                    go.transform.Find("Background").GetComponent<UISprite>().spriteName = "16_1";
                    flag = true;
                    int i = 0;
                    float offx = 75, offy = 95, x = -135, y = -24;
                    float offx1 = 100, x1 = -32, x2 = -32;
                    // i counts buttons in btnDic order: the first five tween vertically and the
                    // rest horizontally.
                    foreach (TweenPosition v in btnDic.Values)
                    {
                        if (i < 5)
                        {
                            // Collapsing example: button i=2 moves from (0, 75+2*95=265) to (0,
                            // -32).
                            v.from = new Vector3(0, offx + i * offy, 0);
                            v.to = new Vector3(0, x2, 0);
                        }
                        else
                        {
                            // Collapsing example: button i=7 moves from (-135-2*100=-335, -24) to
                            // (-32, -24).
                            v.from = new Vector3(x - (i - 5) * offx1, y, 0);
                            v.to = new Vector3(x1, y, 0);
                        }
                        v.enabled = true;
                        // Enabling the tween and calling ResetToBeginning restarts it from the new
                        // from value, even if an earlier tween was still running.
                        v.ResetToBeginning();
                        i++;
                    }
                }
                else
                {
                    data.GetUIObject("Anchor2/Offset2/Sprite").SetActive(true);
                    go.transform.Find("Background").GetComponent<UISprite>().spriteName = "16";
                    flag = false;
                    int i = 0;
                    float offx = 95, offy = 100, x = -32, y = -24;
                    float offx1 = 100, x1 = -131, x2 = -32;
                    foreach (TweenPosition v in btnDic.Values)
                    {
                        // Buttons are reactivated before tweening because a finished collapse left
                        // them inactive.
                        v.gameObject.SetActive(true);
                        if (i < 5)
                        {
                            // Expanding example: button i=2 moves from (0, -32) to (0,
                            // 64+2*95=254).
                            v.from = new Vector3(0, x2, 0);
                            v.to = new Vector3(0, 64 + i * offx, 0);
                        }
                        else
                        {
                            // Expanding example: button i=7 moves from (-32, -24) to
                            // (-120-2*100=-320, -24).
                            v.from = new Vector3(x, y, 0);
                            v.to = new Vector3(-120 - (i - 5) * offx1, y, 0);
                        }
                        v.enabled = true;
                        v.ResetToBeginning();
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Enum.Parse needs go.name to be an exact BaseDef.eLoginMode member name and throws
        /// ArgumentException otherwise. The SDK is switched before login is attempted.
        /// </summary>
        void OnBandClick(GameObject go)
        {
            BaseDef.eLoginMode mode = (BaseDef.eLoginMode)Enum.Parse(typeof(BaseDef.eLoginMode), go.name);
            SwitchPlatform(mode);
            OnSdkLogin();
        }

        void OnSdkLogin()
        {
            // An initialized SDK without a session starts a login, whose result arrives in
            // OnLoginCallback. An SDK that is already logged in binds at once with its ID and
            // token. Any other state, including a null SDK, is only logged.
            if (platform.sdk != null && platform.sdk.IsInitialized() && !platform.sdk.IsLoggedIn())
            {
                DebugUtil.GetInstance().Log("platform.sdk.Login(OnLoginCallback)");
                platform.sdk.Login(OnLoginCallback);
            }
            else if(platform.sdk != null && platform.sdk.IsInitialized() && platform.sdk.IsLoggedIn())
            {
                NetManager.getInstance().BandAccount(platform.eLoginMode, platform.sdk.GetID(), platform.sdk.GetToken());
            }
            else
            {
                DebugUtil.GetInstance().Log("init is false");
            }
        }

        /// <summary>
        /// Only the success branch binds the account; an error or a cancelled login only logs.
        /// result is logged in every case.
        /// </summary>
        void OnLoginCallback(string error, string result)
        {
            if (error != null)
            {
                DebugUtil.GetInstance().Log("Error Response:\n" + error);
            }
            else if (!platform.sdk.IsLoggedIn())
            {
                DebugUtil.GetInstance().Log("Login cancelled by Player");
            }
            else
            {
                DebugUtil.GetInstance().Log("Login was successful!");
                NetManager.getInstance().BandAccount(platform.eLoginMode, platform.sdk.GetID(), platform.sdk.GetToken());
            }

            DebugUtil.GetInstance().Log(result);
        }

        private void SwitchPlatform(BaseDef.eLoginMode mode)
        {
            // A request for the current mode changes nothing, so repeated presses do not call
            // InitSdk again.
            if (platform.eLoginMode == mode) return;
            platform.InitSdk(mode);
            // If the SDK reports that it is not initialized after InitSdk, it is initialized with
            // a null callback. If IsInitialized is still false when OnSdkLogin runs right after,
            // that call only logs.
            if (platform.isSdk && platform.sdk != null && !platform.sdk.IsInitialized())
            {
                platform.sdk.InitSdk(null);
            }
        }

        /// <summary>
        /// Instantiates the UI/PlayerName prefab under this page, sets its label text and returns
        /// it so the caller can place or remove it.
        /// </summary>
        public GameObject AddPlayerName(string name)
        {
            var obj = ResourcesManager.GetInstance().Load("UI/PlayerName") as GameObject;
            obj = NGUITools.AddChild(this.gameObject, obj);
            obj.GetComponent<UILabel>().text = name;
            return obj;
        }

        /// <summary>
        /// Picks a tier from the GAP_INTIMATE value: below 50, encourage stays 2; from 50 up to 70
        /// it becomes 1; 70 and above gives 0. A null result from Death4Beyonetta ends the call.
        /// </summary>
        public void HGirlSpeak()
        {
            byte encourage = 2;
            var hGirl = mainPlayer.Death4Beyonetta();
            if(hGirl == null)
            {
                return;
            }
            float num = hGirl.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_INTIMATE).lValue2;
            if (num >= 50 && num < 70)
            {
                encourage = 1;
            }
            else if (num >= 70)
            {
                encourage = 0;
            }

            // Entry 1 + encourage*100 of string table 10 must hold the tier's line count as a
            // number, because ushort.Parse throws on anything else; tier 1 reads entry 101.
            ushort chatCount = ushort.Parse(StringUtil.GetInstance().GetString(10, (uint)(1 + encourage * 100)));

            // The integer Random.Range excludes its upper bound. With a count of 6 in tier 1 it
            // yields 2 to 5, so the entry read is 103 to 106.
            string chatStr = StringUtil.GetInstance().GetString(10, (uint)(UnityEngine.Random.Range(2, (int)chatCount) + encourage * 100 + 1));

            hWords.text = chatStr;

            // The background texture is sized to the printed text height plus 30, so the bubble
            // grows with the line.
            hWords.transform.Find("Texture").GetComponent<UITexture>().height = (int)hWords.printedSize.y + 30;

            hWords.gameObject.SetActive(true);
            
            hWords.gameObject.GetComponent<TweenAlpha>().ResetToBeginning();

            // Hides the bubble four seconds after it appears. A new line within that time adds
            // another pending HideHwords instead of replacing the first one.
            Invoke("HideHwords", 4.0f);
        }

        void HideHwords()
        {
            hWords.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unity calls this method, so the base page's Update runs only through the explicit
        /// base.Update call.
        /// </summary>
        void Update()
        {
            base.Update();
            fTimer += Time.deltaTime;
            // A new random threshold between 20 and 120 seconds is drawn every frame. Once fTimer
            // passes 20, each frame has a chance to trigger; past 120, the next frame always
            // triggers.
            if (fTimer > UnityEngine.Random.Range(20.0f, 120.0f))
            {
                fTimer = 0;

                HGirlSpeak();
            }

            if(hWords.gameObject.activeSelf)
            {
                // While the bubble is visible, it follows a point 3 units above
                // mainPlayer.beyonetta, converted to screen space each frame; beyonetta and its
                // obj must be set for this to run.
                hWords.transform.position = CloverUtils.World2Screen(mainPlayer.beyonetta.obj.transform.position + new Vector3(0, 3, 0));
            }

            // The short-info button is only ever switched on here, once Game.shortInfoList has an
            // entry.
            if(!shortInfoBtn.activeSelf && Game.GetInstance().shortInfoList.Count > 0) {
                shortInfoBtn.SetActive(true);
            }
        }

        void FixedUpdate()
        {
            // Only a collapse in progress counts. After more than 0.3 seconds of accumulated
            // deltaTime, the buttons are deactivated and the wait ends. Expanding sets flag to
            // false, which cancels a pending deactivation.
            if (flag && hiden)
            {
                if (timer > 0.3f)
                {
                    flag = false;
                    timer = 0;
                    foreach (TweenPosition v in btnDic.Values)
                    {
                        v.gameObject.SetActive(false);
                    }
                }
                timer += Time.deltaTime;
            }
        }

        /// <summary>
        /// Shows or hides both binding buttons together, without the Android check that InitPage
        /// applies to the google button.
        /// </summary>
        public void SetBandVisible(bool value)
        {
            fb.SetActive(value);
            google.SetActive(value);
        }
    }
}
