/*
 * Drives the union main screen: it builds four child pages, wires every button to one of four
 * click handlers that tell buttons apart by object name, shows the territory boss and the world
 * boss with health bars, countdowns and reward tables, and fills rank and reward grids from
 * UnionDataReader. Requests sent through NetManager refresh that shared reader, and the public
 * update methods redraw the screen from it. Each frame, Update runs the countdowns, which schedule
 * follow-up requests with Invoke, and moves the player troop and the territory boss on the War3
 * field. The canOprate flag locks most clicks while a sub-page, fight or rank table is open.
 * InitPage resolves the UI references that the other methods use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CustomerData;
using System.Linq;


namespace CalriVex
{
    /// <summary>
    /// Keeps the screen's UI references, child page scripts and boss units in fields; data, used
    /// for all name lookups, comes from UIPage and is prepared in InitPage.
    /// </summary>
    public class UnionPage : UIPage
    {
        /// <summary>
        /// 军团列表Page
        /// </summary>
        public GameObject unionListPage;
        /// <summary>
        /// 军团劫财prefab
        /// </summary>
        public GameObject unionRobPage;
        /// <summary>
        /// 军团管理Page
        /// </summary>
        public GameObject unionManagePage;
        /// <summary>
        /// Boss强化Page
        /// </summary>
        public GameObject bossBuffPage;
        /// <summary>
        /// 聊天组件，聊天面板
        /// </summary>
        private GameObject chatObj;
        /// <summary>
        /// 奖励列表
        /// </summary>
        private GameObject rewardTable;
        /// <summary>
        /// 排行榜
        /// </summary>
        private GameObject rankTable;
        /// <summary>
        /// Boss战结算
        /// </summary>
        private GameObject bossResultTable;
        /// <summary>
        /// 战胜军团
        /// </summary>
        private GameObject robResultTable;
        /// <summary>
        /// 军团领地Boss信息页
        /// </summary>
        private GameObject selfBossInfoTable;
        /// <summary>
        /// 世界Boss信息页
        /// </summary>
        private GameObject worldBossInfoTable;
        /// <summary>
        /// 箭头
        /// </summary>
        private GameObject arrowMe;
        /// <summary>
        /// 世界boss的打开操作界面(buff，rank, fight)
        /// </summary>
        public GameObject wbOperate;
        /// <summary>
        /// 选择
        /// </summary>
        public GameObject selectBtn;
        /// <summary>
        /// 军团领地Boss
        /// </summary>
        private GameObject selfBoss;
        /// <summary>
        /// 世界Boss
        /// </summary>
        private GameObject worldBoss;
        /// <summary>
        /// 世界Boss增加buff后的效果
        /// </summary>
        private GameObject wBossBuffEffect;
        /// <summary>
        /// 上一次选中的排行按钮
        /// </summary>
        private GameObject oldRankGo = null;
        /// <summary>
        /// 军团联盟界面脚本
        /// </summary>
        public UnionListPage ulPage;
        /// <summary>
        /// 军团管理界面脚本
        /// </summary>
        public UnionManagePage umPage;
        /// <summary>
        /// 军团劫财界面脚本
        /// </summary>
        public UnionRobPage robPage;
        /// <summary>
        /// boss增益界面脚本
        /// </summary>
        public BossBuffPage bbfPage;
        /// <summary>
        /// 军团聊天脚本
        /// </summary>
        public UnionChat uChat;

        /// <summary>
        /// 世界Boss时间，记录服务器上次发的时间
        /// </summary>
        private DateTime wbTime;
        /// <summary>
        /// 军团领地Boss时间，记录服务器上次发的时间
        /// </summary>
        private DateTime sbTime;
        /// <summary>
        /// 复活倒计时
        /// </summary>
        private UILabel relifeTime;
        /// <summary>
        /// 世界Boss剩余时间
        /// </summary>
        private UILabel wBossTime;
        /// <summary>
        /// 军团领地Boss剩余时间
        /// </summary>
        private UILabel sBossTime;
        /// <summary>
        /// 军团排行榜的grid
        /// </summary>
        private UIGrid urankGrid;
        /// <summary>
        /// 个人排行榜的grid
        /// </summary>
        private UIGrid prankGrid;
        /// <summary>
        /// 排名奖励的grid
        /// </summary>
        private UIGrid rewardGrid;
        /// <summary>
        /// 军团领地Boss血量
        /// </summary>
        private UISlider sBossHp;
        /// <summary>
        /// 世界Boss血量
        /// </summary>
        private UISlider wBossHp;
        /// <summary>
        /// 军团领地Boss血量文字
        /// </summary>
        private UILabel sBossHpText;
        /// <summary>
        /// 世界Boss血量文字
        /// </summary>
        private UILabel wBossHpText;
        /// <summary>
        /// 选择排行类型
        /// </summary>
        private byte pRank;
        /// <summary>
        /// Rank tab now selected: 0 shows the union list, 1 the personal list, and 255 means none
        /// chosen yet. UpdateRankGrid copies it into pRank so that OnClick4Rank can ignore a click
        /// on the tab already shown.
        /// </summary>
        private byte cRank;
        /// <summary>
        /// 展示界面数据Manager
        /// </summary>
        private UIDataManager textManager = new UIDataManager();

        /// <summary>
        /// 是否由计时刷新世界Boss信息页的倒计时
        /// </summary> 
        private bool bUpdateWbInfo = false;

        /// <summary>
        /// 军团boss战场
        /// </summary>
        private War3 war3 = null;
        /// <summary>
        /// Set false when a fight, sub-page, buff page or rank table opens, and set back to true by
        /// the two result tables, CloseRank and Go2UnionManagePage; while it is false the boss
        /// handlers and most buttons in OnClick do nothing.
        /// </summary>
        public bool canOprate = true;
        /// <summary>
        /// Whether the world boss may be challenged. UpdateTime clears it while the revive
        /// countdown runs and sets it again once the countdown ends, but only if the world boss
        /// state is at least 1.
        /// </summary>
        private bool canChWBoss = true;
        /// <summary>
        /// Whether the territory boss may be challenged; set by UpdateTime in the same way as
        /// canChWBoss, using sBossState instead.
        /// </summary>
        private bool canChSBoss = true;
        /// <summary>
        /// Player troop on the field, created by war3.AddMainTroop when a fight starts; Update runs
        /// its AI and keeps the arrow above it.
        /// </summary>
        public MiniTroop troop = null;
        /// <summary>
        /// Territory boss unit. UpdateSelfBossModel creates or rebuilds it, and Update runs its AI
        /// and copies its position into war3.selfBossPos.
        /// </summary>
        public MiniTroop selfBossUnit = null;

        public UnionPage()
        {
            // The chat helper is created here but is only bound to its panel later, when InitPage
            // calls uChat.Init.
            uChat = new UnionChat();
        }
        /// <summary>
        /// Builds the page once: it resolves UI objects by name, creates the four child pages,
        /// binds the click handlers, requests both boss infos and redraws. The rank state is set to
        /// 255 after Refresh, so the first rank view always starts from the union tab.
        /// </summary>
        public override void InitPage()
        {
            EffectManager.GetInstance().isEnable = true;
           
            // Marks the network layer as being on this page; DestroyPage clears the flag again.
            NetManager.getInstance().isBattleReadyPage = true;

            // InitDM must run first, because every GetUIObject and GetUIElem call below looks its
            // name up in the data it prepares.
            data.InitDM(gameObject);
            war3 = Singleton<War3>.GetInstance();
            wbOperate = data.GetUIObject("UnionBossOperate");
            rewardTable = data.GetUIObject("RewardPage");
            rankTable = data.GetUIObject("BossRank");
            bossResultTable = data.GetUIObject("BossResultTable");
            robResultTable = data.GetUIObject("RobResultTable");
            selfBossInfoTable = data.GetUIObject("SelfBossInfoPage");
            worldBossInfoTable = data.GetUIObject("WorldBossInfoPage");
            chatObj = data.GetUIObject("UnionChat");
            arrowMe = data.GetUIObject("ArrowMe");
            urankGrid = data.GetUIElem<UIGrid>("URankGrid");
            prankGrid = data.GetUIElem<UIGrid>("PRankGrid");
            rewardGrid = data.GetUIElem<UIGrid>("RLGrid");
            relifeTime = data.GetUIElem<UILabel>("RelifeTime");
            selectBtn = data.GetUIObject("SelectBtn");

            wBossTime = data.GetUIElem<UILabel>("WBossTime");
            wBossHp = data.GetUIElem<UISlider>("WBossSlider");
            wBossHpText = data.GetUIElem<UILabel>("WBossHpValue");
            sBossTime = data.GetUIElem<UILabel>("SBossTime");
            selfBoss = data.GetUIObject("SelfBoss");
            sBossHp = data.GetUIElem<UISlider>("SBossSlider");
            sBossHpText = data.GetUIElem<UILabel>("SBossHpValue");
            worldBoss = data.GetUIObject("WorldBoss");
            // Only the prefab is loaded here, not instantiated; ShowWorldBossBuffEffect clones it
            // each time a buff is shown.
            wBossBuffEffect = ResourcesManager.GetInstance().Load("FX_Prefab/juntuan_skill01") as GameObject;

            // Each child page is created from its prefab, parented under this page, placed at
            // local z -1 and hidden until its button is pressed; the four blocks differ only in
            // prefab and field.
            ulPage = UIFactory.Creator<UnionListPage>("UI/Union/", "UnionListPage", true, true, false);
            unionListPage = ulPage.gameObject;
            unionListPage.transform.parent = gameObject.transform;
            unionListPage.transform.localPosition = new UnityEngine.Vector3(0, 0, -1);
            unionListPage.SetActive(false);
            umPage = UIFactory.Creator<UnionManagePage>("UI/Union","UnionManagePage",true,true,false);
            unionManagePage = umPage.gameObject;
            unionManagePage.transform.parent = gameObject.transform;
            unionManagePage.transform.localPosition = new UnityEngine.Vector3(0, 0, -1);
            unionManagePage.SetActive(false);
            robPage = UIFactory.Creator<UnionRobPage>("UI/Union/","UnionRobPage",true,true,false);
            unionRobPage = robPage.gameObject;
            unionRobPage.transform.parent = gameObject.transform;
            unionRobPage.transform.localPosition = new UnityEngine.Vector3(0,0,-1);
            unionRobPage.SetActive(false);
            bbfPage = UIFactory.Creator<BossBuffPage>("UI/Union/","BossBuffPage",true,true,false);
            bossBuffPage = bbfPage.gameObject;
            bossBuffPage.transform.parent = gameObject.transform;
            bossBuffPage.transform.localPosition = new UnityEngine.Vector3(0,0,-1);
            bossBuffPage.SetActive(false);

            //主界面按钮
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            // All main buttons share OnClick, which tells them apart by GameObject name, so the
            // object names in the prefab must match the strings tested there.
            UIEventListener.Get(data.GetUIObject("UnionList")).onClick = OnClick;                                       //联盟列表
            UIEventListener.Get(data.GetUIObject("UnionRob")).onClick = OnClick;                                        //劫财页面
            UIEventListener.Get(data.GetUIObject("MyUnion")).onClick = OnClick;                                         //军团管理
            UIEventListener.Get(data.GetUIObject("OtherUnion")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Collider4BossResult")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Collider4RobResult")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Collider4Every")).onClick = OnClick;

            //军团领地Boss
            UIEventListener.Get(data.GetUIObject("SBIPCollider")).onClick = OnClick4SBoss;
            // SelfBoss and its FightSB child both go to OnClick4SBoss; FightSB is found under the
            // selfBoss object rather than through data.
            UIEventListener.Get(data.GetUIObject("SelfBoss")).onClick = OnClick4SBoss;
            UIEventListener.Get(selfBoss.transform.Find("FightSB").gameObject).onClick = OnClick4SBoss;

            //军团领地排名
            UIEventListener.Get(data.GetUIObject("UnionRank")).onClick = OnClick4Rank;
            // Rank tabs and the reward and close buttons all go to OnClick4Rank, which also
            // switches on the object name.
            UIEventListener.Get(data.GetUIObject("PersonalRank")).onClick = OnClick4Rank;
            UIEventListener.Get(data.GetUIObject("ShowReward")).onClick = OnClick4Rank;
            UIEventListener.Get(data.GetUIObject("CloseRank")).onClick = OnClick4Rank;
            UIEventListener.Get(data.GetUIObject("CloseReward")).onClick = OnClick4Rank;

            //世界Boss
            UIEventListener.Get(data.GetUIObject("WorldBoss")).onClick = OnClick4WBoss;
            // World boss, its operate buttons, the occupation reward button and the info table
            // collider all go to OnClick4WBoss.
            UIEventListener.Get(data.GetUIObject("FightBoss")).onClick = OnClick4WBoss;
            UIEventListener.Get(data.GetUIObject("BuyBuff")).onClick = OnClick4WBoss;
            UIEventListener.Get(data.GetUIObject("WorldBossRank")).onClick = OnClick4WBoss;
            UIEventListener.Get(worldBoss.transform.Find("GetOcReward").gameObject).onClick = OnClick4WBoss;
            UIEventListener.Get(data.GetUIObject("WBIPCollider")).onClick = OnClick4WBoss;
            
            // Only the requests for both boss infos are sent here; the replies are drawn later by
            // the public update methods of this page.
            UpdateSelfBossInfo();
            UpdateWorldBossInfo();
            // Shows a pending defence result, if there is one, as soon as the page opens.
            UpdateDefendResultTable();

            uChat.Init(chatObj);
            
            // Sets the bUpdate flag on the shared War3 field object before the page is first
            // drawn.
            war3.bUpdate = true;
            Refresh();               //界面打开或关闭调用Refresh();
            // 255 marks that no tab is chosen yet; OnClick4WBoss checks for it so that it opens
            // the union tab first.
            cRank = 255;                    //初始化排行榜的状态
            pRank = 255;
        }

      

       

        /// <summary>
        /// Unity destroys the object at the end of the frame, so the lines after Destroy still run:
        /// war3.Clear is called, the network flag set in InitPage is reset and the game switches
        /// region.
        /// </summary>
        public override void DestroyPage()
        {
            Destroy(gameObject);
            war3.Clear();
            NetManager.getInstance().isBattleReadyPage = false;
            Game.GetInstance().ChangeRgn((int)eRgnType.eRgn_Cross);
        }



        protected override void UpdateView4Dely()
        {
            // Refreshes the cached world boss end time (tag type 1) that UpdateTime counts down
            // against each frame.
            wbTime = Singleton<UnionDataReader>.GetInstance().GetTagTypeEndTime(1);
          }

        /// <summary>
        /// 界面展示前更新数据
        /// </summary>
        public void Refresh()
        {
            // The union name is written before the no-union check; a player without a union then
            // has this button hidden, together with the world boss health bar.
            UnionData ud = Singleton<UnionDataReader>.GetInstance().myUnion;
      
            data.GetUIObject("MyUnion").SetActive(true);
            data.GetUIObject("MyUnion").transform.Find("UnionName").GetComponent<UILabel>().text = ud.unionName;


            //没有军团
            if (ud.unionGuid == Guid.Empty)
            {
                wBossHp.gameObject.SetActive(false);
                data.GetUIObject("MyUnion").SetActive(false);
            }

            // The label starts as a fixed string and is replaced by the occupying union's name.
            // The occupation reward button is only touched when this player's union is the
            // occupier: it shows when welfareState is below 2 and the world boss is idle (state
            // 0).
            UnionData occUd = Singleton<UnionDataReader>.GetInstance().GetOccupyWBUnionData();
            string occUnionName = Singleton<StringUtil>.GetInstance().GetString(14, 926);
            if (occUd != null)
            {
                occUnionName = occUd.unionName;
                if (occUd.unionGuid == ud.unionGuid)
                {
                    if (Singleton<UnionDataReader>.GetInstance().welfareState < 2
                        && Singleton<UnionDataReader>.GetInstance().wBossState == 0)
                    {
                        worldBoss.transform.Find("GetOcReward").gameObject.SetActive(true);
                    }
                    else
                    {
                        worldBoss.transform.Find("GetOcReward").gameObject.SetActive(false);
                    }
                }
            }
            worldBoss.transform.Find("OccupyUnion").GetComponent<UILabel>().text = occUnionName;
           // The notice dots are recomputed on every refresh, so they follow robTime and welfare
           // changes.
           RefreshMark();
            

        }

        /// <summary>
        /// Sets two notice dots. The rob dot shows while robTime is positive. The union dot shows
        /// when the union feature is open, the player has a union, and any of these holds:
        /// welfareState is 0; the player's position is below 3 and the union can upgrade or
        /// dicProPlayer has entries; or CanDonateOrNot is true.
        /// </summary>
        private void RefreshMark()
        {
           
            bool showMark = false;
            if (Singleton<UnionDataReader>.GetInstance().robTime > 0)
            {
                showMark = true;
            }
            // The rob dot is reached through selectBtn's parent at Label003/Notice, so it depends
            // on that hierarchy.
            selectBtn.transform.parent.Find("Label003/Notice").gameObject.SetActive(showMark);
            showMark = false;
            // The guid check is the whole body of this if, which has no braces, so it runs only
            // when the feature is open.
            if(CloverUtils.IsOpen("Union",false))
            if (Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid != Guid.Empty)
            {
                if (Singleton<UnionDataReader>.GetInstance().welfareState == 0)
                {
                    showMark = true;
                }
                //判断是否可以申请升级
                UnionPlayerData uPlayerData = Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData();
                if (uPlayerData != null)
                {
                    if (uPlayerData.position < 3)
                    {
                        if (Singleton<UnionDataReader>.GetInstance().CanMyUnionUpGrade() || Singleton<UnionDataReader>.GetInstance().dicProPlayer.Count > 0)
                        {
                            showMark = true;
                        }
                    }
                }
                if (Singleton<UnionDataReader>.GetInstance().CanDonateOrNot())
                {
                    showMark = true;
                }
            }
            data.GetUIObject("MyUnion").transform.Find("UnionName/Notice").gameObject.SetActive(showMark);
        }

        /// <summary>
        /// 获取boss出生点，如果不在战斗时间或还没走到路点，默认为原位置
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private Vector3 GetBornPosition(out int index)
        {
            //非战斗时间
            if (Singleton<UnionDataReader>.GetInstance().sBossState == 0)
            {
                // Outside fight time the index is 0 and the stored rest position is returned.
                index = 0;
                return war3.selfBossPos;
            }
            // The fight period is cut into ten equal slices, and the boss moves one waypoint per
            // slice. Example: a totalTimeSpan of 100 minutes gives sec 10; at 35 minutes after
            // start h is 35, 35 / 10 = 3.5, which truncates to 3, so index is 2. Before the first
            // slice ends the index is negative and the rest position is used.
            DateTime now = Game.GetInstance().GetServerTime();
            // totalTimeSpan is read only after this call, which also supplies the start time.
            DateTime start = Singleton<UnionDataReader>.GetInstance().SetTotalTimeSpan();
            TimeSpan span = now - start ;

            int h = (int)span.TotalMinutes;
            span =  Singleton<UnionDataReader>.GetInstance().totalTimeSpan;
            int s = (int)span.TotalMinutes;
            float sec = (float)(s) / 10;
            index = (int)(h / sec) - 1;
            // FindLines is called before lines is indexed. The waypoints are the children of
            // lines[3], and index picks one of them.
            war3.FindLines();
            if (index < 0)
            {
                return war3.selfBossPos;
            }
           return war3.lines[3].transform.GetChild(index).position;
           
        }

        /// <summary>
        /// Redraws the territory boss from the reader. Outside fight time it shows a full health
        /// bar and builds a fresh boss unit at the reset position. During a fight it shows the
        /// health ratio and a unit that follows waypoints from its born position.
        /// </summary>
        public void UpdateSelfBossModel()
        {
            // The head and its label are set even when no boss ID has been received yet.
            SetSelfBossHead();
            //服务器没有下发相关信息，就直接返回。
            if (Singleton<UnionDataReader>.GetInstance().selfBossID == 0)
            {
                return;
            }
            ArmyData ad = Singleton<ArmyDataReader>.GetInstance().GetArmyData(Singleton<UnionDataReader>.GetInstance().selfBossID);
            if (ad == null)
            {
                Debug.LogError("客户端没有ID为" + Singleton<UnionDataReader>.GetInstance().selfBossID + "的Boss配置！");
                return;
            }

            // Caches the territory boss end time (tag type 0) for UpdateTime.
            sbTime = Singleton<UnionDataReader>.GetInstance().GetTagTypeEndTime(0);
            //非战斗时间
            if (Singleton<UnionDataReader>.GetInstance().sBossState == 0)
            {
                // Both operands are dwBaseHp, so the bar is full (1) outside fight time;
                // Substring(1) drops the first character of each formatted number.
                sBossHp.value = (float)ad.dwBaseHp / (float)ad.dwBaseHp;
                sBossHpText.text = CloverUtils.FormatShow(ad.dwBaseHp).Substring(1) + "/" + CloverUtils.FormatShow(ad.dwBaseHp).Substring(1);
                // Any old unit is destroyed before a new one is built, so each idle refresh leaves
                // a single boss model.
                if (selfBossUnit != null && selfBossUnit.GetUnitList().Count > 0)
                {
                    selfBossUnit.DestroyTroop();
                }
                war3.ResetSelfBossPos();
                selfBossUnit = new MiniTroop(war3.selfBossPos);
                selfBossUnit.friend = false;
                selfBossUnit.AddUnit(Singleton<UnionDataReader>.GetInstance().selfBossID, 1);
                // The model is centred on its troop and scaled to 0.8.
                selfBossUnit.GetUnitList()[0].unitObj.transform.localPosition = Vector3.zero;
                selfBossUnit.GetUnitList()[0].unitObj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                
                return;
            }
            // Example: an sBossHp of 2500 against a dwBaseHp of 10000 gives a bar value of 0.25.
            sBossHp.value = (float)Singleton<UnionDataReader>.GetInstance().sBossHp / (float)ad.dwBaseHp ;
            sBossHpText.text = CloverUtils.FormatShow(Singleton<UnionDataReader>.GetInstance().sBossHp).Substring(1) + "/" + CloverUtils.FormatShow(ad.dwBaseHp).Substring(1);

            int index;
            Vector3 pos = GetBornPosition(out index);
            // During a fight the unit is built only once and then reused, so later calls only
            // update its waypoint index.
            if (selfBossUnit == null)
            {
                selfBossUnit = new MiniTroop(pos);
                selfBossUnit.friend = false;
                selfBossUnit.AddUnit(Singleton<UnionDataReader>.GetInstance().selfBossID, 1);
                selfBossUnit.GetUnitList()[0].unitObj.transform.localPosition = Vector3.zero;
                selfBossUnit.GetUnitList()[0].unitObj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
            // SetAutoWay receives the index from GetBornPosition, which is -1 before the first
            // slice ends.
            selfBossUnit.SetAutoWay(index);
        
            // The ring is looked up by the name Circle, and that name is given on creation, so
            // repeated calls add it only once; it is turned 216 degrees on y.
            if (selfBossUnit.GetUnitList()[0].unitObj.transform.Find("Circle") == null)
            {
                GameObject go = (GameObject)GameObject.Instantiate((GameObject)ResourcesManager.GetInstance().Load("UI/Union/Circle"));
                go.name = "Circle";
                go.transform.parent = selfBossUnit.GetUnitList()[0].unitObj.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localEulerAngles = new Vector3(0, 216, 0);
            }
            
          
             
        }

        /// <summary>
        /// 发送请求，更新世界boss信息
        /// </summary>
        private void UpdateWorldBossInfo()
        {

            // UpdateTime also invokes this method by name when the world boss countdown ends, so
            // the name must stay unchanged.
            NetManager.getInstance().Quest4UnionWorldBossInfo();

        }
        /// <summary>
        /// 发送请求，更新自己boss信息
       /// </summary>
        private void UpdateSelfBossInfo()
        {
            
            // UpdateTime invokes this by name through Invoke, and CloseSelfBoss calls it directly,
            // so the name must stay unchanged.
            NetManager.getInstance().Quest4UnionSelfBossInfo();

        }

        /// <summary>
        /// Invoked by name from UpdateTime when the fight countdown ends while sBossState is 1. It
        /// removes the boss unit, clears its waypoints and the field's kill list, restores the rest
        /// position and asks the server for fresh info.
        /// </summary>
        private void CloseSelfBoss()
        {
            selfBossUnit.DestroyTroop();
            selfBossUnit.autoWay.Clear();
            war3.killList.Clear();
            war3.ResetSelfBossPos();
             UpdateSelfBossInfo();
        }
        /// <summary>
        /// Switches the world boss header between idle (string 920, bar hidden) and fight (string
        /// 919, bar shown with current health). During a fight the occupation reward button is
        /// hidden and the occupier label goes back to the default string. A missing boss config
        /// logs and returns before the Dec label is set.
        /// </summary>
        public void SetWorldBossHead()
        {
            uint str = 919;
            if (Singleton<UnionDataReader>.GetInstance().wBossState == 0)
            {
                str = 920;
                wBossHp.gameObject.SetActive(false);
            }
            else
            {
                wBossHp.gameObject.SetActive(true);
                worldBoss.transform.Find("GetOcReward").gameObject.SetActive(false);
        
                
           

                ArmyData ad = Singleton<ArmyDataReader>.GetInstance().GetArmyData(Singleton<UnionDataReader>.GetInstance().worldBossID);
                if (ad == null)
                {
                    Debug.LogError("客户端没有ID为"+Singleton<UnionDataReader>.GetInstance().worldBossID+"的世界BossID配置");
                    return;
                }
                wBossHpText.text = CloverUtils.FormatShow(Singleton<UnionDataReader>.GetInstance().wBossHp).Substring(1) + "/" + CloverUtils.FormatShow(ad.dwBaseHp).Substring(1);
                wBossHp.value = (float)Singleton<UnionDataReader>.GetInstance().wBossHp / (float)ad.dwBaseHp;

                worldBoss.transform.Find("OccupyUnion").GetComponent<UILabel>().text = Singleton<StringUtil>.GetInstance().GetString(14, 926);
            }
            wBossTime.transform.Find("Dec").GetComponent<UILabel>().text = Singleton<StringUtil>.GetInstance().GetString(14, str);
        }
        /// <summary>
        /// Same scheme for the territory boss: when idle it shows the head image and hides the bar,
        /// during a fight it does the reverse, and the Dec label always gets 919 or 920.
        /// </summary>
        public void SetSelfBossHead()
        {
            uint str = 919;
            //非战斗时间
            if (Singleton<UnionDataReader>.GetInstance().sBossState == 0)
            {
                str = 920;
                sBossHp.gameObject.SetActive(false);
                selfBoss.transform.Find("Head").gameObject.SetActive(true);
            }
            else
            {
                sBossHp.gameObject.SetActive(true);
                selfBoss.transform.Find("Head").gameObject.SetActive(false);
              
            }
          
            sBossTime.transform.Find("Dec").GetComponent<UILabel>().text = Singleton<StringUtil>.GetInstance().GetString(14, str);

        }

        /// <summary>
        /// 展示世界boss信息
        /// </summary>
        private void UpdateWorldBossTable()
        {
            //物品设置
            Transform t = worldBossInfoTable.transform.Find("Label024");
            // All reward slots under Label024 are hidden first, so slots left over from an
            // earlier, longer list do not stay visible.
            int i = 0, c = 0;
            for (i = 0, c = t.childCount; i < c; i++)
            {
                t.GetChild(i).gameObject.SetActive(false);
            }



            // Rewards for tag type 1. Reward n goes into the child named Item plus n, so the first
            // reward fills Item0.
            List<BaseDef.tagDropGoods> gl = Singleton<UnionDataReader>.GetInstance().GetTagTypeBossRewardList(1);
            if (gl.Count < 1)
            {
                Debug.LogError("没有找到军团领地Boss的奖励列表配置，检查下本地配置！");
                return;
            }
            for (int size = 0, count = gl.Count; size < count; size++)
            {
                // A goods ID that is not found locally is logged, and its slot stays hidden.
                Goods g = Singleton<GoodsReader>.GetInstance().FindGoods(gl[size].nGoodsID);
                if (g == null)
                {
                    Debug.LogError("怎么配置了一个物品ID为" + gl[size].nGoodsID + "的商品？本地没找到");
                    continue;
                }
                t.Find("Item" + size).GetComponent<UISprite>().spriteName = g.strImage;
                t.Find("Item" + size).GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(gl[size].nCount);
                // The count label's object is renamed to the goods index before the shared
                // OnClick4Item handler is attached to the slot.
                t.Find("Item" + size).GetChild(0).gameObject.name = g.dwIndex.ToString();
                t.Find("Item" + size).gameObject.SetActive(true);
                UIEventListener.Get(t.Find("Item" + size).gameObject).onClick = CloverUtils.OnClick4Item;

            }

            //倒计时 
            DateTime endTime = Singleton<UnionDataReader>.GetInstance().GetTagTypeEndTime(1);
            // Example: with 1 day, 3 hours and 5 minutes left the label reads 1, the day word, 03,
            // the hour word, 05, the minute word. At 24 hours or less the text is left to
            // UpdateTime, which copies the HH:MM:SS countdown every frame while bUpdateWbInfo is
            // true.
            TimeSpan temp = endTime - Game.GetInstance().GetServerTime();

            UILabel t1 = worldBossInfoTable.transform.Find("Time").GetComponent<UILabel>();
            if (temp.TotalHours > 24)//判断时间是否超过1天
            {
                bUpdateWbInfo = false;
                //超过1天的
                string day = Singleton<StringUtil>.GetInstance().GetString(14, 929);
                string hour = Singleton<StringUtil>.GetInstance().GetString(14, 930);
                string minute = Singleton<StringUtil>.GetInstance().GetString(14, 931);
                t1.text = temp.Days.ToString() + day + temp.Hours.ToString("D2") + hour + temp.Minutes.ToString("D2") + minute;
            }
            else
            {
                bUpdateWbInfo = true;
            }
            // The table is shown only after the reward list was found; an empty list returns
            // before this point.
            worldBossInfoTable.SetActive(true);
        }

        /// <summary>
        /// Fills the territory boss info table with the boss name and its rewards, using the same
        /// slot scheme as the world boss table. A missing boss config or reward list returns
        /// without showing the table: a null list returns silently, and an empty one logs first.
        /// </summary>
        private void UpdateSelfBossTable()
        {
            ArmyData ad = Singleton<ArmyDataReader>.GetInstance().GetArmyData(Singleton<UnionDataReader>.GetInstance().selfBossID);
            if (ad == null)
            {
                Debug.LogError("本地没有找到ID为" + Singleton<UnionDataReader>.GetInstance().selfBossID + "的Boss数据配置，信息刷新失败！");
                return;
            }
            selfBossInfoTable.transform.Find("BOSSname").GetComponent<UILabel>().text = ad.strName;
            Transform t = selfBossInfoTable.transform.Find("Label016");
            for (int i = 0, c = t.childCount; i < c; i++)
            {
                t.GetChild(i).gameObject.SetActive(false);
            }

            List<BaseDef.tagDropGoods> gl = Singleton<UnionDataReader>.GetInstance().GetTagBossIDAward(ad.wArmyID);
            if (gl == null)
            {
                return;
            }

            if (gl.Count < 1)
            {
                Debug.LogError("没有找到内部Boss的奖励列表配置，检查下本地配置！");
                return;
            }
            for (int size = 0, count = gl.Count; size < count; size++)
            {
                Goods g = Singleton<GoodsReader>.GetInstance().FindGoods(gl[size].nGoodsID);
                if (g == null)
                {
                    Debug.LogError("怎么配置了一个物品ID为" + gl[size].nGoodsID + "的商品？本地没找到");
                    continue;
                }
                t.Find("Item" + size).GetComponent<UISprite>().spriteName = g.strImage;
                t.Find("Item" + size).GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(gl[size].nCount);
                t.Find("Item" + size).GetChild(0).gameObject.name = g.dwIndex.ToString();
                t.Find("Item" + size).gameObject.SetActive(true);
                UIEventListener.Get(t.Find("Item" + size).gameObject).onClick = CloverUtils.OnClick4Item;

            }
            selfBossInfoTable.SetActive(true);
        }

        /// <summary>
        /// Plays the buff effect on the player troop and on every friendly troop in war3.dicMini.
        /// Each clone is destroyed after the duration of the particle system on the prefab's first
        /// child, so it lasts one run of that system.
        /// </summary>
        public void ShowWorldBossBuffEffect()
        {
            if (troop != null)
            {
                troop.buffEffect = GameObject.Instantiate(wBossBuffEffect) as GameObject;
                Destroy(troop.buffEffect, wBossBuffEffect.transform.GetChild(0).GetComponent<ParticleSystem>().duration);
            }
            foreach (KeyValuePair<int, MiniTroop> kvp in war3.dicMini)
            {
                if (kvp.Value.friend)
                {
                    kvp.Value.buffEffect = GameObject.Instantiate(wBossBuffEffect) as GameObject;
                    Destroy(kvp.Value.buffEffect, wBossBuffEffect.transform.GetChild(0).GetComponent<ParticleSystem>().duration);
                }
            }
        }


        /// <summary>
        /// 更新计时
        /// </summary>
        private void UpdateTime()
        {
            // Runs every frame from Update. A countdown is shown only when it is positive, at most
            // 10 hours long and the player has a union. Example: 1 h 5 min 9 s left shows
            // 01:05:09.
            TimeSpan span = wbTime - Game.GetInstance().GetServerTime();
            if (span <= new TimeSpan(0) || span.TotalHours > 10 || Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid == Guid.Empty)
            {
                wBossTime.gameObject.SetActive(false);
            }
            else
            {
                // IsInvoking keeps the per-frame calls from stacking, so only one refresh is
                // scheduled, and it fires when the countdown reaches zero.
                if (!IsInvoking("UpdateWorldBossInfo"))
                {
                    Invoke("UpdateWorldBossInfo", (float)span.TotalSeconds);
                }
                wBossTime.gameObject.SetActive(true);

                wBossTime.text = span.Hours.ToString("D2") + ":"
                    + span.Minutes.ToString("D2") + ":"
                    + span.Seconds.ToString("D2");
            }

            // Mirrors the header countdown into the info table when UpdateWorldBossTable chose the
            // short format.
            if (bUpdateWbInfo)
            {
                worldBossInfoTable.transform.Find("Time").GetComponent<UILabel>().text = wBossTime.text;
            }

            span = sbTime - Game.GetInstance().GetServerTime();
            if (span <= new TimeSpan(0) || span.TotalHours > 10 || Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid == Guid.Empty)
            {
                sBossTime.gameObject.SetActive(false);
            }
            else
            {
                // During a fight (state 1) the end time closes the boss; otherwise it triggers a
                // fresh info request for the next fight.
                if (Singleton<UnionDataReader>.GetInstance().sBossState == 1 )
                {
                    if (!IsInvoking("CloseSelfBoss"))
                    {
                        Invoke("CloseSelfBoss", (float)span.TotalSeconds);
                    }
                }
                else if (!IsInvoking("UpdateSelfBossInfo"))
                {
                    Debug.Log(span.TotalSeconds);
                    Invoke("UpdateSelfBossInfo", (float)span.TotalSeconds);
                }
                sBossTime.gameObject.SetActive(true);
                sBossTime.text = span.Hours.ToString("D2") + ":"
                    + span.Minutes.ToString("D2") + ":"
                    + span.Seconds.ToString("D2");
            }

            //复活时间
            span = Singleton<UnionDataReader>.GetInstance().bossRelifeTime - Game.GetInstance().GetServerTime();
            // Revive countdown. Once it has run out, each boss becomes challengeable again only if
            // its state is at least 1; while it runs, both bosses are blocked and the remaining
            // time is shown. The early return skips the label update.
            if (span <= new TimeSpan(0))
            {
                if (Singleton<UnionDataReader>.GetInstance().sBossState >= 1)
                {
                    canChSBoss = true;
                }
                if (Singleton<UnionDataReader>.GetInstance().wBossState >= 1)
                {
                    canChWBoss = true;
                }
                relifeTime.gameObject.SetActive(false);
                return;
            }
            
            canChSBoss = false;
            canChWBoss = false;
            relifeTime.gameObject.SetActive(true);
            relifeTime.text = span.Hours.ToString("D2") + ":" + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2");
        }

        /// <summary>
        /// 更新排行榜
        /// </summary>
        public void UpdateRankGrid()
        {
            // cRank 0 draws the union list and 1 the personal list; any other value resets cRank
            // to 0 without drawing, and pRank then records the tab that was drawn.
            if (cRank == 0)
            {
                prankGrid.gameObject.SetActive(false);
                urankGrid.gameObject.SetActive(true);
                List<RankData> rankList = Singleton<UnionDataReader>.GetInstance().unionRankList;
                int length = rankList.Count;
                // Entries are read from index 1, and entry i fills grid child i - 1; once i passes
                // 16 the loop stops and length is set to 16.
                for (int i = 1, count = rankList.Count; i < count; i++)
                {
                    if (i > 16)
                    {
                        length = 16;
                        break;
                    }
                    GameObject childObj = null;
                    // Existing rows are reused; a missing row is cloned from the RankItem prefab
                    // after InitText runs on that prefab.
                    if (i - 1 < urankGrid.transform.childCount)
                    {
                        childObj = urankGrid.transform.GetChild(i - 1).gameObject;
                    }
                    else
                    {
                        childObj = (GameObject)ResourcesManager.GetInstance().Load("UI/Union/RankItem");
                        textManager.InitText(childObj);
                        childObj = NGUITools.AddChild(urankGrid.gameObject, childObj);
                    }
                    childObj.name = rankList[i].rank.ToString();
                    childObj.transform.Find("SelfTexture").gameObject.SetActive(false);

                    // The own-union highlight is matched by union name.
                    if (rankList[i].unionName == Singleton<UnionDataReader>.GetInstance().myUnion.unionName)
                    {
                        childObj.transform.Find("SelfTexture").gameObject.SetActive(true);
                    }

                    childObj.transform.Find("UnionIcon").GetComponent<UISprite>().spriteName = rankList[i].icon.ToString();
                    childObj.transform.Find("UnionName").GetComponent<UILabel>().text = rankList[i].unionName;
                    childObj.transform.Find("Hurt").GetComponent<UILabel>().text = rankList[i].hurt.ToString();

                    childObj.GetComponent<BoxCollider>().center = new Vector3(0, 0, -0.5f);
                    // Ranks 1 to 3 use a sprite named 32 plus the rank, so rank 2 shows sprite 34
                    // and an empty number label; other ranks show text such as No.7.
                    if (rankList[i].rank < 4)
                    {
                        childObj.transform.Find("RankNum").GetComponent<UILabel>().text = "";
                        childObj.transform.Find("RankNum/Top3").gameObject.SetActive(true);
                        childObj.transform.Find("RankNum/Top3").GetComponent<UISprite>().spriteName = (32 + rankList[i].rank).ToString();
                    }
                    else
                    {
                        childObj.transform.Find("RankNum").GetComponent<UILabel>().text = "No." + rankList[i].rank.ToString();
                        childObj.transform.Find("RankNum/Top3").gameObject.SetActive(false);
                    }
                    childObj.GetComponent<UITexture>().UpdateVisibility(true);
                }

                // Rows from index length onward are destroyed. Unity delays Destroy until the end
                // of the frame, so the childCount read at the start of the loop stays valid.
                for (int i = length, count = urankGrid.transform.childCount; i < count; i++)
                {
                    UnityEngine.Object.Destroy(urankGrid.transform.GetChild(i).gameObject);
                }
                // repositionNow makes the NGUI grid lay its children out again on its next update.
                urankGrid.repositionNow = true;
            }
            else if (cRank == 1)
            {
                prankGrid.gameObject.SetActive(true);
                urankGrid.gameObject.SetActive(false);
                // The personal list follows the union branch but uses the SelfBossRankItem prefab.
                // It highlights the row whose name equals the main character's, and it adds a VIP
                // sprite and a head icon taken from the military rank and sex.
                List<PersonRankData> rankList = Singleton<UnionDataReader>.GetInstance().personWorldBRList;
                int length = rankList.Count;
                for (int i = 1, count = rankList.Count; i < count; i++)
                {
                    if (i > 16)
                    {
                        length = 16;
                        break;
                    }
                    GameObject childObj = null;
                    if (i - 1 < prankGrid.transform.childCount)
                    {
                        childObj = prankGrid.transform.GetChild(i - 1).gameObject;
                    }
                    else
                    {
                        childObj = (GameObject)ResourcesManager.GetInstance().Load("UI/Union/SelfBossRankItem");
                        textManager.InitText(childObj);
                        childObj = NGUITools.AddChild(prankGrid.gameObject, childObj);
                    }
                    childObj.name = rankList[i].rank.ToString();
                    childObj.transform.Find("SelfTexture").gameObject.SetActive(false);

                    if (rankList[i].name == Game.GetInstance().mainShape.name)
                    {
                        childObj.transform.Find("SelfTexture").gameObject.SetActive(true);
                    }

                    childObj.transform.Find("Name").GetComponent<UILabel>().text = rankList[i].name;
                    childObj.transform.Find("Vip").GetComponent<UISprite>().spriteName = rankList[i].vipLv.ToString();
          
                    // The VIP sprite is shown only when the global bVip setting is on.
                    childObj.transform.Find("Vip").gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
                    childObj.GetComponent<BoxCollider>().center = new Vector3(0, 0, -0.5f);
                    if (rankList[i].rank < 4)
                    {
                        childObj.transform.Find("RankNum").GetComponent<UILabel>().text = "";
                        childObj.transform.Find("RankNum/Top3").gameObject.SetActive(true);
                        childObj.transform.Find("RankNum/Top3").GetComponent<UISprite>().spriteName = (32 + rankList[i].rank).ToString();
                    }
                    else
                    {
                        childObj.transform.Find("RankNum").GetComponent<UILabel>().text = "No." + rankList[i].rank.ToString();
                        childObj.transform.Find("RankNum/Top3").gameObject.SetActive(false);
                    }
                    childObj.transform.Find("Hurt").GetComponent<UILabel>().text = rankList[i].hurt.ToString();
                    string iconName = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(rankList[i].wMinlitaryRank, rankList[i].cSex);
                    childObj.transform.Find("HeadIcon").GetComponent<UISprite>().spriteName = iconName;

                    childObj.GetComponent<UITexture>().UpdateVisibility(true);
                }

                for (int i = length, count = prankGrid.transform.childCount; i < count; i++)
                {
                    UnityEngine.Object.Destroy(prankGrid.transform.GetChild(i).gameObject);
                }
                prankGrid.repositionNow = true;
            }
            else
            {
                cRank = 0;
            }

            pRank = cRank;
        }

        /// <summary>
        /// 更新选择标志
        /// </summary>
        /// <param name="go"></param>
        private void ShowRankSelect(GameObject go)
        {
            // Returns the previous tab to sprite 37 at its original offset and marks the clicked
            // tab with sprite 38. MakePixelPerfect resizes each sprite to its new image before the
            // position is set.
            if (oldRankGo != null)
            {
                UISprite tmpSprite = oldRankGo.transform.Find("Sprite").GetComponent<UISprite>();
                tmpSprite.spriteName = "37";
                tmpSprite.MakePixelPerfect();
                tmpSprite.transform.localPosition = new Vector3(-6.76f, 6.2f, 0);
            }

            UISprite temp = go.transform.Find("Sprite").GetComponent<UISprite>();
            temp.spriteName = "38";
            temp.MakePixelPerfect();
            temp.transform.localPosition = new Vector3(-7f, -1.15f, 0);

            oldRankGo = go;
        }
        /// <summary>
        /// 更新排名奖励信息
        /// </summary>
        private void UpdateRewardGrid()
        {
            // The rewards depend on the current cRank, so the list follows the rank tab chosen
            // last; a null list is logged together with that value.
            List<uwBossReward> lw = Singleton<UnionDataReader>.GetInstance().GetTagWBossRankReward(cRank);
            if (lw == null)
            {
                Debug.LogError("cRank赋值错误！cRank = " + cRank);
                return;
            }
            // Rows are reused by position and named after their rank range; surplus rows from an
            // earlier, longer list are destroyed below.
            for (int i = 0, c = lw.Count; i < c; i++)
            {
                GameObject childObj = null;
                if (i < rewardGrid.transform.childCount)
                {
                    childObj = rewardGrid.transform.GetChild(i).gameObject;
                }
                else
                {
                    childObj = (GameObject)ResourcesManager.GetInstance().Load("UI/Union/RewardItem4Union");
                    childObj = NGUITools.AddChild(rewardGrid.gameObject, childObj);
                }
                childObj.name = lw[i].rankArea;
                FillRewardSingleLine(childObj, lw[i]);
            }
            for (int i = lw.Count, c = rewardGrid.transform.childCount; i < c; i++)
            {
                GameObject.Destroy(rewardGrid.transform.GetChild(i).gameObject);
            }
            rewardGrid.repositionNow = true;
        }

        /// <summary>
        /// Clears every slot under Items first (icon, click handler and count), so slots beyond
        /// this line's reward count stay blank. The slot names must run from Item0 up to one less
        /// than childCount.
        /// </summary>
        private void FillRewardSingleLine(GameObject line, uwBossReward data)
        {
            line.transform.Find("RankNum").GetComponent<UILabel>().text = data.rankArea;

            Transform t = line.transform.Find("Items");
            for (int i = 0, c = t.childCount; i < c; i++)
            {
                t.Find("Item" + i + "/Icon").GetComponent<UISprite>().spriteName = "";
                UIEventListener.Get(t.Find("Item" + i + "/Icon").gameObject).onClick = null;
                t.Find("Item" + i + "/Icon").GetChild(0).GetComponent<UILabel>().text = "";


            }

            // Reward i goes into slot Item i; a goods ID that is not found locally leaves that
            // slot blank.
            for (int i = 0, c = data.rewardList.Count; i < c; i++)
            {

                Goods g = Singleton<GoodsReader>.GetInstance().FindGoods(data.rewardList[i].nGoodsID);
                if (g == null)
                {
                    Debug.LogError("世界Boss排名奖励中排名范围在" + data.rankArea + "的奖励物品中有物品ID为" + data.rewardList[i].nGoodsID + "的物品没有找到！");
                    continue;
                }
                t.Find("Item" + i + "/Icon").GetComponent<UISprite>().spriteName = g.strImage;
                t.Find("Item" + i + "/Icon").GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(data.rewardList[i].nCount);
                t.Find("Item" + i + "/Icon").GetChild(0).gameObject.name = g.dwIndex.ToString();
                UIEventListener.Get(t.Find("Item" + i + "/Icon").gameObject).onClick = CloverUtils.OnClick4Item;
            }
        }

        /// <summary>
        /// 更新军团领地Boss击杀结算列表
        /// </summary>
        public void UpdateBossResultTable()
        {
            // Showing the territory fight result unlocks the page that FightSB locked.
            canOprate = true;   // 军团Boss战斗结束
            // Up to three rewards are shown, and unused slots are blanked. The list is cleared
            // after display, so the next call hides the table unless new rewards arrive.
            List<BaseDef.tagDropGoods> gl = Singleton<UnionDataReader>.GetInstance().bossResult.rewardList;
            if (gl.Count > 0)
            {
                
                bossResultTable.SetActive(true);
                bossResultTable.transform.Find("Hurt").GetComponent<UILabel>().text = Singleton<UnionDataReader>.GetInstance().bossResult.hurtValue.ToString();
                for (int i = 0; i < 3; i++)
                {
                    if (i < gl.Count)
                    {
                        Goods g = Singleton<GoodsReader>.GetInstance().FindGoods(gl[i].nGoodsID);
                        if (g == null)
                        {
                            Debug.LogError("服务器发过来一个goodsID为" + gl[i].nGoodsID + "的物品客户端找不到呀！~！");
                            continue;
                        }
                        bossResultTable.transform.Find("Label025/Item" + i).GetComponent<UISprite>().spriteName = g.strImage;
                        bossResultTable.transform.Find("Label025/Item" + i + "/Count").GetComponent<UILabel>().text = CloverUtils.FormatShow(gl[i].nCount);
                    }
                    else
                    {
                        bossResultTable.transform.Find("Label025/Item" + i).GetComponent<UISprite>().spriteName = "";
                        bossResultTable.transform.Find("Label025/Item" + i + "/Count").GetComponent<UILabel>().text = "";
                    }
                }
                Singleton<UnionDataReader>.GetInstance().bossResult.rewardList.Clear();
                return;
            }
            bossResultTable.SetActive(false);
        }

        /// <summary>
        /// 更新佣兵团防御结算页面
        /// </summary>
        public void UpdateDefendResultTable()
        {
            // Same pattern for the defence result. The Hurt label shows the value with string 932
            // when hurt is positive; otherwise it shows empty text with string 933.
            canOprate = true;   // 军团骚扰结束
            UnionRobReward rr = Singleton<UnionDataReader>.GetInstance().robResult;
            if (rr.rewardList.Count > 0)
            {
                robResultTable.SetActive(true);
                robResultTable.transform.Find("Defend").GetComponent<UILabel>().text = rr.defend.ToString();
                if (rr.hurt > 0)
                {
                    robResultTable.transform.Find("Hurt").GetComponent<UILabel>().text = rr.hurt.ToString();
                    robResultTable.transform.Find("Hurt/Dec").GetComponent<UILabel>().text = Singleton<StringUtil>.GetInstance().GetString(14, 932);
                }
                else
                {
                    robResultTable.transform.Find("Hurt").GetComponent<UILabel>().text = "";
                    robResultTable.transform.Find("Hurt/Dec").GetComponent<UILabel>().text = Singleton<StringUtil>.GetInstance().GetString(14, 933);
                }
                for (int i = 0; i < 3; i++)
                {
                    if (i < rr.rewardList.Count)
                    {
                        Goods g = Singleton<GoodsReader>.GetInstance().FindGoods(rr.rewardList[i].nGoodsID);
                        if (g == null)
                        {
                            Debug.LogError("服务器发过来一个goodsID为" + rr.rewardList[i].nGoodsID + "的物品客户端找不到呀！~！");
                            continue;
                        }
                        robResultTable.transform.Find("Label011/Item" + i).GetComponent<UISprite>().spriteName = g.strImage;
                        robResultTable.transform.Find("Label011/Item" + i + "/Count").GetComponent<UILabel>().text = CloverUtils.FormatShow(rr.rewardList[i].nCount);
                    }
                    else
                    {
                        robResultTable.transform.Find("Label011/Item" + i).GetComponent<UISprite>().spriteName = "";
                        robResultTable.transform.Find("Label011/Item" + i + "/Count").GetComponent<UILabel>().text = "";
                    }
                }
                // Each displayed result lowers robTime by one; RefreshMark shows the rob notice
                // only while robTime is above zero.
                Singleton<UnionDataReader>.GetInstance().robTime--;
                Singleton<UnionDataReader>.GetInstance().robResult.rewardList.Clear();
                return;
            }
            robResultTable.SetActive(false);
        }
        /// <summary>
        /// 跳转到军团管理界面
        /// </summary>
        public void Go2UnionManagePage()
        {
            // Hides the list and rob pages and unlocks canOprate first, because OnClick ignores
            // MyUnion while canOprate is false.
            Refresh();
            unionListPage.SetActive(false);
            unionRobPage.SetActive(false);
            canOprate = true;
            OnClick(data.GetUIObject("MyUnion"));
          
        }

        #region click handler

        /// <summary>
        /// 查看排行时候调用
        /// </summary>
        /// <param name="go"></param>
        private void OnClick4Rank(GameObject go)
        {
            // Both tab branches do nothing while the rank table is closed or when the tab is
            // already shown (pRank equals the new cRank). A rank request goes out only while the
            // matching reader flag is false, and the grid is drawn at once from whatever the
            // reader holds.
            if ("UnionRank" == go.name)
            {
                //如果排行榜没有打开，就直接返回。
                if (!rankTable.activeSelf)
                {
                    return;
                }
                cRank = 0;
                if (pRank == cRank)
                {
                    return;
                }
                ShowRankSelect(go);
                if (!Singleton<UnionDataReader>.GetInstance().flag4UnionRankData)
                {
                    NetManager.getInstance().Quest4UnionWBossRankUData();
                }
                UpdateRankGrid();
            }
            else if ("PersonalRank" == go.name)
            {
                //如果排行榜没有打开，就直接返回。
                if (!rankTable.activeSelf)
                {
                    return;
                }
                cRank = 1;
                if (pRank == cRank)
                {
                    return;
                }
                ShowRankSelect(go);
                if (!Singleton<UnionDataReader>.GetInstance().flag4PrivateRankData)
                {
                    NetManager.getInstance().Quest4UnionWBossPData();
                }
                UpdateRankGrid();
            }
            else if ("ShowReward" == go.name)
            {
                // The reward list uses the current cRank, so it matches the tab chosen last.
                rewardTable.SetActive(true);
                UpdateRewardGrid();
            }
            else if ("CloseRank" == go.name)
            {
                // Closing the rank table is one of the places that unlock canOprate again.
                rankTable.SetActive(false);
                canOprate = true;
            }
            else if ("CloseReward" == go.name)
            {
                rewardTable.SetActive(false);
              
            }
        }
        /// <summary>
        /// 点击打开世界Boss时候调用
        /// </summary>
        /// <param name="go"></param>
        private void OnClick4WBoss(GameObject go)
        {
            //点击打开世界Boss时候调用
            //世界boss上有人，就关闭箭头等
            //没人，打开箭头
            if (!canOprate)
            {
                return; 
            }
            UnionData myUD = Singleton<UnionDataReader>.GetInstance().myUnion;
            if ("GetOcReward" == go.name)
            {
                // The occupation reward is requested only when this player's union is the occupier
                // and welfareState is at most 2.
                UnionData occUd = Singleton<UnionDataReader>.GetInstance().GetOccupyWBUnionData();
                if (myUD.unionGuid != occUd.unionGuid || Singleton<UnionDataReader>.GetInstance().welfareState > 2 )
                {
                    return;
                }
                NetManager.getInstance().GetUnionWelfare((byte)CustomerData.tagUnionWelfareType.eUnionWelfareTypeOccupyBossAward);
            }
            else if ("WorldBoss" == go.name)
            {
                // While the world boss is idle, a click opens the info table; during a fight it
                // toggles the operate panel and hides the other menus.
                if (Singleton<UnionDataReader>.GetInstance().wBossState == 0)
                {
                    UpdateWorldBossTable();
                    return;
                }
                //show or hide the boss operations.
                wbOperate.SetActive(!wbOperate.activeSelf);
                selectBtn.SetActive(false);
                selfBoss.transform.Find("FightSB").gameObject.SetActive(false);
            }
            else if ("WBIPCollider" == go.name)
            {
                worldBossInfoTable.SetActive(false);
            }
            else if ("FightBoss" == go.name)
            {
                // canChWBoss comes from the revive check in UpdateTime; a blocked attempt shows a
                // tip and leaves the page unlocked.
                if (!canChWBoss)
                {
                    Game.GetInstance().ShowTips(Singleton<StringUtil>.GetInstance().GetString(11, 227), null);
                    return;
                }
                // The page is locked before the troop is sent and stays locked until a result
                // table or another unlock sets canOprate back to true.
                canOprate = false;
                wbOperate.SetActive(false);
                troop = war3.AddMainTroop();
                war3.Go2FightWorldBoss(troop, (int)CustomerData.tagUnionCrossType.eUnionCrossTypeWorldBossBoss, true);
            }
            else if ("BuyBuff" == go.name)
            {
                if (rankTable.activeSelf)
                {
                    rankTable.SetActive(false);
                }
                // Opens the buff page over the locked main page after asking for fresh world boss
                // info.
                canOprate = false;
                wbOperate.SetActive(false);
                NetManager.getInstance().Quest4UnionWorldBossInfo();
                bossBuffPage.SetActive(true);
            }
            else if ("WorldBossRank" == go.name)
            {
                wbOperate.SetActive(false);
                rankTable.SetActive(true);
                canOprate = false;
                if (!Singleton<UnionDataReader>.GetInstance().flag4PrivateRankData)
                {
                    NetManager.getInstance().Quest4UnionWBossPData();
                }
                if (!Singleton<UnionDataReader>.GetInstance().flag4PrivateRankData)
                {
                    NetManager.getInstance().Quest4UnionWBossPData();
                }
                // On first opening (cRank is still 255) the union tab is selected through
                // OnClick4Rank. The table was activated above, so its activeSelf check passes, and
                // pRank 255 differs from the new cRank 0.
                if (cRank >= 255)
                {
                    OnClick4Rank(data.GetUIObject("UnionRank"));
                    return;
                }
                UpdateRankGrid();
            }
        }

        /// <summary>
        /// 点击打开军团领地Boss的时候调用
        /// </summary>
        /// <param name="go"></param>
        private void OnClick4SBoss(GameObject go)
        {
            // All territory boss clicks are ignored while the page is locked.
            if (!canOprate)
            {
                return;
            }
            // When idle, a click opens the info table; during a fight it toggles the FightSB
            // button and hides the other menus.
            if ("SelfBoss" == go.name)
            {
                //非战斗时间
                if (Singleton<UnionDataReader>.GetInstance().sBossState == 0)
                {
                    UpdateSelfBossTable();
                    return;
                }

                GameObject fight = selfBoss.transform.Find("FightSB").gameObject;
                fight.SetActive(!fight.activeSelf);
                selectBtn.SetActive(false);
                wbOperate.SetActive(false);
            }
            else if ("SBIPCollider" == go.name)
            {
                selfBossInfoTable.SetActive(false);
            }
            else if ("FightSB" == go.name)
            {
                // canChSBoss follows the revive countdown. FightSB is hidden and the page locked
                // before the troop is sent into the territory boss fight.
                if (!canChSBoss)
                {
                    Game.GetInstance().ShowTips(Singleton<StringUtil>.GetInstance().GetString(11, 227), null);
                    return;
                }
                selfBoss.transform.Find("FightSB").gameObject.SetActive(false);
                canOprate = false;
                troop = war3.AddMainTroop();
                war3.Go2FightSelfBoss(troop, (int)CustomerData.tagUnionCrossType.eUnionCrossTypeUnionBoss);
            }
           
        }

        /// <summary>
        /// Presses a main button from code: the name is looked up through data.GetUIObject and the
        /// object is passed to OnClick as if it were clicked, with an error logged when no such
        /// object exists.
        /// </summary>
        public void AutoClick(string objName)
        {
            GameObject targetGO = data.GetUIObject(objName);
            if (targetGO)
            {
                OnClick(targetGO);
            }
            else
            {
                Debug.LogError(gameObject.name + "没有名称为" + objName + "的物体!");
            }
        }


        /// <summary>
        /// 点击单位打开详细页面的时候调用
        /// </summary>
        /// <param name="go"></param>
        private void OnClick(GameObject go)
        {
            // The three dismiss colliders are handled before the canOprate check, so result tables
            // and menus can be closed while the page is locked; the remaining buttons need the
            // page unlocked.
            if ("Collider4BossResult" == go.name)
            {
                bossResultTable.SetActive(false);
            }
            else if ("Collider4RobResult" == go.name)
            {
                robResultTable.SetActive(false);
            }
            else if ("Collider4Every" == go.name)
            {

                selectBtn.SetActive(false);
                selfBoss.transform.Find("FightSB").gameObject.SetActive(false);
                wbOperate.SetActive(false);
            }
            if (!canOprate)
            {
                return;
            }
            if ("Back" == go.name)
            {
                // DestroyPage removes this page, and the return keeps the later branches from
                // running.
                DestroyPage();
                return;
            }
            //查看自己的军团
            else if ("MyUnion" == go.name)
            {                
                //如果没有军团
                if (Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid == Guid.Empty)
                {
                    Game.GetInstance().ShowTips(Singleton<StringUtil>.GetInstance().GetString(11, 223), null);
                    return;
                }
                // Locks the page, requests resource data and opens the management page, refreshing
                // its content, head and resources.
                canOprate = false;
                NetManager.getInstance().Quest4UnionResDefData();

                unionManagePage.SetActive(true);
                umPage.Refresh();
                umPage.RefreshHead();
                umPage.RefreshRes();

            }

            else if ("OtherUnion" == go.name)
            {
                // OtherUnion only opens the select menu and closes the two boss menus.
                selectBtn.SetActive(true);
                selfBoss.transform.Find("FightSB").gameObject.SetActive(false);
                wbOperate.SetActive(false);
          
            }
            else if ("UnionList" == go.name)
            {
                // Locks the page and opens the union list. The full union info is requested only
                // while isSend4UnionData is false, and the list is drawn at once from current
                // data.
                canOprate = false;
                unionListPage.SetActive(true);
                //发送请求获取全部军团信息

                if (!Singleton<UnionDataReader>.GetInstance().isSend4UnionData)
                {
                    NetManager.getInstance().Quest4UnionAllInfo();
                }

                ulPage.RefreshUnionListView();
                selectBtn.SetActive(false);
            }
            else if ("UnionRob" == go.name)
            {
                // The full info request goes out before the union check, so it is sent even when a
                // player without a union only gets a tip.
                if (!Singleton<UnionDataReader>.GetInstance().isSend4UnionData)
                {
                  NetManager.getInstance().Quest4UnionAllInfo();
                }
                if (Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid == Guid.Empty)
                {
                    Game.GetInstance().ShowTips(Singleton<StringUtil>.GetInstance().GetString(11, 223), null);
                    return;
                }
                canOprate = false;
                unionRobPage.SetActive(true);
                robPage.RefreshGrid();
                selectBtn.SetActive(false);
            }
        }
        #endregion
        // Update is called once per frame
        void Update()
        {
            // Ticks the countdowns every frame. It then places the arrow 3 units above the player
            // troop in screen space while the troop has units, and runs the territory boss AI,
            // storing the boss position in war3.selfBossPos and pinning the selfBoss UI to it.
            base.Update();
            UpdateTime();

            if (troop != null)
            {
                if (troop.GetUnitList().Count > 0)
                {
                    arrowMe.SetActive(true);
                    troop.RunAI();
                    arrowMe.transform.position = CloverUtils.World2Screen(troop.position + new Vector3(0, 3, 0));
                }
                else
                {
                    arrowMe.SetActive(false);
                }
            }
            if (selfBossUnit != null)
            {
                selfBossUnit.RunAI4SelfBoss();
                if (selfBossUnit.GetUnitList().Count > 0)
                {
                    // The stored position is kept when the boss has no units, so its UI stays at
                    // the last known place.
                    war3.selfBossPos = selfBossUnit.GetUnitList()[0].unitObj.transform.position;
                }
                selfBoss.transform.position = CloverUtils.World2Screen(war3.selfBossPos);
            }

           
        }
    }
}
