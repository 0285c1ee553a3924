/*
 * Central object, created on the first GetInstance: Awake loads the config and data tables, builds
 * the NGUI root camera, opens the login page, and the object survives scene loads. Update ticks
 * the tips, the effects and the logic chosen by eState. ChangeRgn sets LOADING, and one frame
 * later EnterRgn swaps the region scene and sets the state for the region type. Go2SubScene and
 * Return2Scene lay a secondary scene over the main city. It also holds per-login data such as
 * chat, short info and the server clock offset, which RestData clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;

namespace CalriVex
{
    /// <summary>
    /// 游戏的中心对象，也是启动对象：创建时读配置和数据表，建立UI根节点，打开登录界面
    /// </summary>
    public class Game : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; GetInstance creates the object if none exists.
        /// </summary>
        private static Game instance = null;

        private const float defaultTipsTime = 2.0f;

        public MainPlayer mainShape;
        public MainUIPage mainUI;

        // 各场景的摄像机
        public Camera sceneCamera;
        public Camera globeCamera;
        public Camera BorderCamera;
        public Camera UnionCamera;
        public Camera GT4Camera;

        public int CurServerId;
        public string CurServerName;
        public uint uActivityConfig;        // 服务器开放的活动（按位）
        public int SubscribeDate;           // 月卡剩余天数
        public bool isOpening;              // 新玩家，先播开场再创建角色
        public bool thereisnospoon;         // 副本次数不受限制
        public bool wait4OpenQuestReward;   // 战斗结束后再打开任务奖励
        public bool bSendQueryFriend;       // 已请求好友列表
        /// <summary>
        /// Set by Battlefield.BattleEnd for capture and border battles; OpenFlagPage consumes it
        /// once.
        /// </summary>
        public string flagBattleFail;       // 回到主城后要打开的界面
        /// <summary>
        /// Set in SetDtToServer and OnNextDay.
        /// </summary>
        public DateTime nextDay;            // 服务器的下一天零点

        // 聊天：频道 -> 聊天记录；私聊对象 -> 聊天记录
        public byte cChatChannel = (byte)BaseDef.CHAT_DATA.CHAT_DATA_WORLD;
        public Dictionary<byte, List<BaseDef.tagChat>> chatMap;
        public Dictionary<string, List<BaseDef.tagChat>> privateChatMap;

        // 简报
        public List<BaseDef.tagShortInfo> shortInfoList;

        private GameState eState = GameState.NONE;
        /// <summary>
        /// Server time minus local time, added to DateTime.Now in GetServerTime.
        /// </summary>
        private TimeSpan dtToServer;
        /// <summary>
        /// Stays MinValue until the first SetDtToServer after a reset.
        /// </summary>
        private DateTime loginTime;
        private Camera uiCamera;
        private GameObject curScene;        // 当前区域的场景
        private GameObject subScene;        // 主城里打开的场景（通天塔、领地...）
        private bool bOpeningCG;
        /// <summary>
        /// Created by ChangeRgn and destroyed by EnterRgn one frame later.
        /// </summary>
        private LoadingPage loadingPage;

        private PMDBuffer pmdBuffer;
        private List<BaseDef.TipsData> tipsList;    // 等待显示的提示
        private BaseDef.TipsData curTips;
        private GameObject tipsObj;
        /// <summary>
        /// Seconds the current tip has been on screen.
        /// </summary>
        private float fTipsTimer;

        public static Game GetInstance()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Game");
                // AddComponent runs Awake at once, which stores the instance, so the return below
                // yields the new object.
                go.AddComponent<Game>();
            }
            return instance;
        }

        void Awake()
        {
            // Stored before LoadData so any GetInstance call during loading returns this object;
            // DontDestroyOnLoad keeps it across scene loads.
            instance = this;
            DontDestroyOnLoad(gameObject);
            chatMap = new Dictionary<byte, List<BaseDef.tagChat>>();
            privateChatMap = new Dictionary<string, List<BaseDef.tagChat>>();
            shortInfoList = new List<BaseDef.tagShortInfo>();
            pmdBuffer = new PMDBuffer();
            tipsList = new List<BaseDef.TipsData>();

            LoadData();
            CreateUIRoot();
            UIFactory.Creator<LoginPage>("UI/Login/", "LoginPage");
        }

        // 启动时读取的配置和数据表
        private void LoadData()
        {
            Singleton<GlobalConfig>.GetInstance().Load();
            Singleton<GlobalConfig>.GetInstance().LoadServerList();
            Singleton<DataReader>.GetInstance().Load();
            Singleton<GoodsReader>.GetInstance().Load();
            Singleton<GoodsStrengthenDataReader>.GetInstance().Load();
            Singleton<LevelupDataReader>.GetInstance().Load();
            Singleton<DebrisDataReader>.GetInstance().Load();
            Singleton<QNMLGB>.GetInstance().Load();
            Singleton<ArmyDataReader>.GetInstance().Load();
            Singleton<ArmyDataReader>.GetInstance().LoadArmyFormData();
            Singleton<TroopDataReader>.GetInstance().Load();
            Singleton<TroopDataReader>.GetInstance().LoadCombData();
            Singleton<TroopDataReader>.GetInstance().LoadOtherData();
            Singleton<BuffReader>.GetInstance().Load();
            Singleton<SkillReader>.GetInstance().Load();
            Singleton<ChapterDataReader>.GetInstance().Load();
            Singleton<DungeonDataReader>.GetInstance().Load();
            Singleton<QuestManager>.GetInstance().LoadQuest();
            Singleton<UnionDataReader>.GetInstance().Load();
            Singleton<RecruitReader>.GetInstance().Load();
            Singleton<PVPDataReader>.GetInstance().Load();
            Singleton<PVPExchangeDataReader>.GetInstance().Load();
            Singleton<DBACostReader>.GetInstance().Load();
            Singleton<AdjutantLevelReader>.GetInstance().Load();
            Singleton<MilitaryrankReader>.GetInstance().Load();
            Singleton<DialDataReader>.GetInstance().Load();
            Singleton<GuideDataReader>.GetInstance().Load();
            Singleton<HeHeReader>.GetInstance().Load();
            Singleton<ShortInfoDataReader>.GetInstance().Load();
            Singleton<ScriptDataReader>.GetInstance().Load();
            Singleton<AutoUIReader>.GetInstance().Load();
            Singleton<BossRewardReader>.GetInstance().Load();
            Singleton<BoxRewardReader>.GetInstance().Load();
            Singleton<ShopDataReader>.GetInstance().Load();
            Singleton<FCReader>.GetInstance().Load();
            Singleton<ActivityRewardReader>.GetInstance().Load();
            Singleton<GateDataReader>.GetInstance().Load();
            Singleton<RankRewardDataReader>.GetInstance().Load();
            Singleton<HRobDataReader>.GetInstance().Load();
            Singleton<ExchangeCostReader>.GetInstance().Load();
            Singleton<BorderlandsReader>.GetInstance().Load();
            Singleton<GameAtlasManeger>.GetInstance().Load();
        }

        // NGUI的UI根节点和它的摄像机，界面都放在摄像机下面
        private void CreateUIRoot()
        {
            GameObject root = new GameObject("UIRoot");
            // Kept across scene loads like Game; tips are placed under the camera, and QuitGame
            // destroys everything under it.
            DontDestroyOnLoad(root);
            GameObject cam = new GameObject("Camera");
            cam.transform.parent = root.transform;
            cam.layer = LayerMask.NameToLayer("2DUI");
            uiCamera = cam.AddComponent<Camera>();
            cam.AddComponent<UICamera>();
        }

        void Update()
        {
            // Runs in every state, LOADING included; only the blocks below depend on eState.
            pmdBuffer.UpdateBuffferList();
            UpdateTips();
            EffectManager.GetInstance().Update();
            Singleton<Guide>.GetInstance().Update();
            Singleton<Worship>.GetInstance().Update();
            if (eState == GameState.GT4)
            {
                Singleton<GT4>.GetInstance().Update();
            }
            // 主城里主角听点击, 每帧走动; 靶场里点中靶子就射击
            if (eState == GameState.NORMAL && mainShape != null && mainShape.init)
            {
                mainShape.KeyListener();
                mainShape.UpdateMove();
            }
            RaycastHit hit;
            // A hit counts only when the collider's parent object is named DBATargets.
            if (eState == GameState.DBA && Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)
                && hit.transform.parent != null && hit.transform.parent.name == "DBATargets")
            {
                Singleton<DBA>.GetInstance().Shoot(hit);
            }
            // 进入游戏后请求好友列表，服务器通知好友有变化时重新请求
            if (eState == GameState.NORMAL && !bSendQueryFriend)
            {
                // The flag is set before sending, so there is one request per login until RestData
                // clears it.
                bSendQueryFriend = true;
                NetManager.getInstance().SendQueryFriend();
            }
        }

        public Camera GetUICamera()
        {
            return uiCamera;
        }

        public CameraController GetCameraController()
        {
            // Uses the main-city camera set by EnterMainRgn or EnterOpening.
            return sceneCamera.GetComponent<CameraController>();
        }

        public GameState GetGameState()
        {
            return eState;
        }

        #region 登录
        /// <summary>
        /// 连接登录服务器并发送账号，连不上返回false
        /// </summary>
        public bool LoginServer(string strAccount, string strPsw)
        {
            NetManager net = NetManager.getInstance();
            // Connects only when not already connected; a failed connect leaves the state
            // unchanged.
            if (!net.GetIsConnect() && !net.ConnectServer())
            {
                return false;
            }
            eState = GameState.LOGIN;
            net.LoginServer(strAccount, strPsw);
            return true;
        }

        // 重置一次登录的数据
        public void RestData()
        {
            mainShape = null;
            mainUI = null;
            isOpening = false;
            bOpeningCG = false;
            bSendQueryFriend = false;
            wait4OpenQuestReward = false;
            flagBattleFail = null;
            SubscribeDate = 0;
            uActivityConfig = 0;
            loginTime = DateTime.MinValue;
            dtToServer = TimeSpan.Zero;
            cChatChannel = (byte)BaseDef.CHAT_DATA.CHAT_DATA_WORLD;
            chatMap.Clear();
            privateChatMap.Clear();
            shortInfoList.Clear();
            // Stops a pending CheckHLazyCall from the previous login.
            CancelInvoke("CheckHLazyCall");
        }

        // 退出当前游戏：关掉所有界面和场景
        public void QuitGame()
        {
            Transform cam = uiCamera.transform;
            // Every page under the UI camera, the current tip included, is destroyed.
            for (int i = cam.childCount - 1; i >= 0; --i)
            {
                Destroy(cam.GetChild(i).gameObject);
            }
            Destroy(subScene);
            Destroy(curScene);
            if (mainShape != null)
            {
                mainShape.Destroy();
            }
            RestData();
            eState = GameState.NONE;
            // 提示也随界面关掉
            tipsList.Clear();
            curTips = null;
        }

        // 平台账号变了，回到登录界面
        public void OnReturnLogin()
        {
            NetManager.getInstance().Disconnect();
            QuitGame();
            ChangeRgn(0);
        }
        #endregion

        #region 服务器时间
        public void SetDtToServer(uint dwServerNow)
        {
            DateTime dtServer = CloverUtils.CPlusTime2CSharp(dwServerNow);
            // For example, server 12:00:05 while the device shows 12:00:00 gives +5 s, so
            // GetServerTime reports 12:10:05 when the device shows 12:10:00.
            dtToServer = dtServer - DateTime.Now;
            // loginTime keeps the first server time received after RestData; later syncs update
            // only the offset and nextDay.
            if (loginTime == DateTime.MinValue)
            {
                loginTime = dtServer;
            }
            // Midnight after the server's current date.
            nextDay = dtServer.Date.AddDays(1);
        }

        public DateTime GetServerTime()
        {
            // Before the first sync the offset is zero, so this returns the local clock.
            return DateTime.Now + dtToServer;
        }

        public DateTime GetLoginTime()
        {
            return loginTime;
        }

        public void OnNextDay()
        {
            // Recomputed from the synced clock, then each holder of daily data is reset.
            nextDay = GetServerTime().Date.AddDays(1);
            Singleton<QuestManager>.GetInstance().TweentyFourReset();
            Singleton<ShopDataReader>.GetInstance().TweentyFourReset();
            Singleton<PVPExchangeDataReader>.GetInstance().TweentyFourReset();
            Singleton<DBA>.GetInstance().TweentyFourReset();
            Singleton<LTActivityData>.GetInstance().TweentyFourReset();
            Singleton<GT4>.GetInstance().TweentyFourReset();
        }
        #endregion

        #region 区域和场景
        public void ChangeRgn(BaseDef.RGN_KIND eKind)
        {
            ChangeRgn((int)eKind);
        }

        // 战斗中途退出，回到主城
        public void ChangeRgn(BaseDef.ENUM_PUBLIC_TIP eTip)
        {
            // eTip is not used; any tip simply returns to the main region.
            ChangeRgn(Singleton<SceneManager>.GetInstance().GetMainRgn());
        }

        /// <summary>
        /// 切换区域：下一帧载入区域的场景和界面，nEnterPos为进入主城后所站的位置点
        /// </summary>
        public void ChangeRgn(int nRgnID, int nEnterPos = 0)
        {
            // LOADING is set at once, so Battlefield.Update sees a non-battle state and clears the
            // old battle during the wait frame.
            eState = GameState.LOADING;
            // An existing loading page is reused; EnterRgn destroys it.
            if (loadingPage == null)
            {
                loadingPage = UIFactory.Creator<LoadingPage>("UI/", "LoadingPage");
            }
            StartCoroutine(EnterRgn(nRgnID, nEnterPos));
        }

        private IEnumerator EnterRgn(int nRgnID, int nEnterPos)
        {
            yield return null;

            if (loadingPage != null)
            {
                Destroy(loadingPage.gameObject);
                loadingPage = null;
            }

            // Login and role pages close for any non-login region and the create page for any
            // non-create region; any sub scene is dropped on every region change.
            SceneData sd = Singleton<SceneManager>.GetInstance().GetScene(nRgnID);
            // 进了游戏，关掉登录、选角色、创建角色的界面
            if (sd.eType != BaseDef.RGNTYPE.RGN_LOGIN)
            {
                Destroy(CloverUtils.GetUIObjUnderCameraByName("LoginPage"));
                Destroy(CloverUtils.GetUIObjUnderCameraByName("RoleSelectPage"));
            }
            if (sd.eType != BaseDef.RGNTYPE.RGN_CREATE)
            {
                Destroy(CloverUtils.GetUIObjUnderCameraByName("CreateRolePage"));
            }
            Destroy(subScene);
            RgnManager.GetInstance().Clear();
            switch (sd.eType)
            {
                case BaseDef.RGNTYPE.RGN_LOGIN:
                    eState = GameState.NONE;
                    // Returning to login sets NONE, the state that eGameState.IN_LOGIN names.
                    UIFactory.Creator<LoginPage>("UI/Login/", "LoginPage");
                    break;
                case BaseDef.RGNTYPE.RGN_NORMAL:
                    EnterMainRgn(sd, nEnterPos);
                    break;
                case BaseDef.RGNTYPE.RGN_BATTLE:
                    LoadRgnScene(sd);
                    // The state is set after the scene loads; Battlefield.Update then starts the
                    // prepared battle and finds the scene camera through Camera.main.
                    eState = GameState.BATTLE;
                    break;
                case BaseDef.RGNTYPE.RGN_CREATE:
                    EnterOpening(sd);
                    break;
                case BaseDef.RGNTYPE.RGN_WAR3:
                    UnionCamera = LoadRgnScene(sd);
                    eState = GameState.WAR3;
                    UIFactory.Creator<UnionPage>("UI/Union/", "UnionPage");
                    break;
            }
        }

        private void EnterMainRgn(SceneData sd, int nEnterPos)
        {
            // mainShape must already exist, since it is not created here.
            sceneCamera = LoadRgnScene(sd);
            eState = GameState.NORMAL;
            if (mainUI == null)
            {
                // The main UI is created once and only shown again on later entries.
                mainUI = UIFactory.Creator<MainUIPage>("UI/", "MainUIPage");
            }
            mainUI.gameObject.SetActive(true);
            mainShape.isMainShape = true;
            mainShape.bKeyListen = true;
            mainShape.InitModel();
            mainShape.beyonetta.InitModel(true);
            // 0 keeps the player's current position; n > 0 moves the player to the scene child
            // named EnterPos plus n, such as EnterPos2.
            if (nEnterPos > 0)
            {
                Vector3 pos = curScene.transform.Find("EnterPos" + nEnterPos).position;
                mainShape.SetPosition(pos.x, pos.z);
            }
            // Statues are built only when worship data exists.
            if (Singleton<Worship>.GetInstance().worshipList.Count > 0)
            {
                InitAllWorshipStatues();
            }
            // 战斗中完成的主线任务，回到主城再打开奖励
            if (wait4OpenQuestReward)
            {
                wait4OpenQuestReward = false;
                OpenQuestReward01();
            }
            OpenFlagPage();
        }

        // 战斗里退出时指定的界面，在主城打开（主界面上的按钮名或界面名）
        private void OpenFlagPage()
        {
            if (string.IsNullOrEmpty(flagBattleFail))
            {
                return;
            }
            // Cleared before handling, so each flag is acted on once.
            string strFlag = flagBattleFail;
            flagBattleFail = null;
            // Some flags name pages and are mapped to main-UI button names; if no button matches,
            // nothing opens.
            if ("QuestPage" == strFlag)
            {
                strFlag = "RenWu";
            }
            else if ("GameAtlasPage" == strFlag)
            {
                strFlag = "Album";
            }
            else if ("Boss" == strFlag)
            {
                UIFactory.cActivityPage = 2;
                strFlag = "HuoDong";
            }
            else if (Array.IndexOf(new string[] { "Lady", "Military", "PjUp", "Hire", "Strength" }, strFlag) >= 0)
            {
                // 失败界面的变强按钮: 打开变强界面, 点它的同名按钮
                UIFactory.Creator<ToBeStrengethPage>("UI/", "ToBeStrengethPage").transform.Find(strFlag).gameObject.SendMessage("OnClick");
                return;
            }
            Transform btn = CloverUtils.FindChild(mainUI.transform, strFlag);
            if (btn != null)
            {
                btn.gameObject.SendMessage("OnClick");
            }
        }

        // 新玩家：先播开场动画，播完再进入创建角色
        private void EnterOpening(SceneData sd)
        {
            eState = GameState.CREATE;
            // The first call only plays the CG and returns; the next call, with bOpeningCG still
            // set until RestData, loads the scene and the create-role page.
            if (!bOpeningCG)
            {
                bOpeningCG = true;
                UIFactory.Creator<OpeningStartCG>("UI/CG/", "CG_01_Panel");
                return;
            }
            sceneCamera = LoadRgnScene(sd);
            UIFactory.Creator<CreateRolePage>("UI/", "CreateRolePage");
        }

        // 换掉当前区域的场景（先收起主界面），返回场景的摄像机
        private Camera LoadRgnScene(SceneData sd)
        {
            if (mainUI)
            {
                mainUI.gameObject.SetActive(false);
            }
            Destroy(curScene);
            curScene = LoadScene(sd.strPrefab);
            // The prefab must have a child named Camera.
            return curScene.transform.Find("Camera").GetComponent<Camera>();
        }

        private GameObject LoadScene(string strPrefab)
        {
            GameObject go = Instantiate(ResourcesManager.GetInstance().Load(strPrefab)) as GameObject;
            // Named after the last path segment, so Scene/Scene03 becomes Scene03.
            go.name = strPrefab.Substring(strPrefab.LastIndexOf('/') + 1);
            return go;
        }

        // 从主城进入另一个场景：隐藏主城和主界面
        private Camera Go2SubScene(string strPrefab, GameState state)
        {
            // The main-city scene stays loaded, but its camera and the main UI are hidden;
            // Return2Scene shows them again.
            Destroy(subScene);
            subScene = LoadScene(strPrefab);
            if (sceneCamera)
            {
                sceneCamera.gameObject.SetActive(false);
            }
            if (mainUI)
            {
                mainUI.gameObject.SetActive(false);
            }
            eState = state;
            return subScene.transform.Find("Camera").GetComponent<Camera>();
        }

        public GameTable4Page Go2GT4()
        {
            // Game.Update also ticks GT4 while this state holds.
            GT4Camera = Go2SubScene("Scene/Scene03", GameState.GT4);
            Singleton<GT4>.GetInstance().Init();
            return UIFactory.Creator<GameTable4Page>("UI/Activity/", "GameTable4Page");
        }

        public void Go2Hire()
        {
            Go2SubScene("Scene/Scene05", GameState.HIRE);
        }

        public void Go2Border()
        {
            BorderCamera = Go2SubScene("Scene/Scene04", GameState.BORDER);
        }

        public void Go2Globe()
        {
            // Globe keeps the NORMAL state, so Update still runs the main player's input and
            // movement.
            globeCamera = Go2SubScene("Scene/Globe", GameState.NORMAL);
        }

        public void Go2DBA()
        {
            Go2SubScene("Scene/Scene02", GameState.DBA);
            Singleton<DBA>.GetInstance().Init();
        }

        // 从其他场景回到主城
        public void Return2Scene(bool bShowMainUI = true)
        {
            Destroy(subScene);
            eState = GameState.NORMAL;
            if (sceneCamera)
            {
                sceneCamera.gameObject.SetActive(true);
            }
            // With bShowMainUI false the main UI stays hidden.
            if (bShowMainUI && mainUI)
            {
                mainUI.gameObject.SetActive(true);
                mainUI.UpdateView();
            }
        }

        public void InitAllWorshipStatues()
        {
            // Works only in the main city; the way points are rebuilt from scratch and each statue
            // is raised again.
            if (eState != GameState.NORMAL)
            {
                return;
            }
            Worship worship = Singleton<Worship>.GetInstance();
            worship.wayPoint.Clear();
            for (int i = 0; i < worship.worshipList.Count; ++i)
            {
                worship.Colossus(worship.worshipList[i]);
            }
            worship.initOK = true;
        }
        #endregion

        #region 提示
        /// <summary>
        /// 提示：新的提示替换还没显示的普通提示；bShow为是否显示数量
        /// </summary>
        public void ShowTips(string strLabel, string strIcon = null, int nCount = 0, bool bShow = true, float fLastTime = defaultTipsTime)
        {
            // A new normal tip replaces the waiting normal ones but keeps forced ones queued, so
            // [forced A, normal B] plus C becomes [A, C]. The tip already on screen is not
            // touched.
            tipsList.RemoveAll(t => !t.forcePlay);
            tipsList.Add(NewTips(strLabel, strIcon, nCount, bShow, fLastTime, false));
        }

        // 必须播放的提示，排队依次显示
        public void AddForcePlayTips(string strLabel, string strIcon = null, int nCount = 0, bool bShow = true, float fLastTime = defaultTipsTime)
        {
            // ShowTips never drops forced tips, and they play in arrival order.
            tipsList.Add(NewTips(strLabel, strIcon, nCount, bShow, fLastTime, true));
        }

        // 跑马灯
        public void ShowPmdTips(string strLabel, string strIcon, int nCount, float fLastTime)
        {
            pmdBuffer.AddPMDTips(NewTips(strLabel, strIcon, nCount, true, fLastTime, false));
        }

        private BaseDef.TipsData NewTips(string strLabel, string strIcon, int nCount, bool bShow, float fLastTime, bool bForce)
        {
            BaseDef.TipsData data = new BaseDef.TipsData();
            data.label = strLabel;
            data.icon = strIcon;
            data.count = nCount;
            data.show = bShow;
            data.lastTime = fLastTime;
            data.forcePlay = bForce;
            return data;
        }

        // 一条提示显示lastTime秒后换下一条
        private void UpdateTips()
        {
            if (curTips != null)
            {
                // A tip stays for its lastTime seconds, and the next one is taken in the same
                // frame it is removed.
                fTipsTimer += Time.deltaTime;
                if (fTipsTimer < curTips.lastTime)
                {
                    return;
                }
                Destroy(tipsObj);
                curTips = null;
            }
            if (tipsList.Count == 0)
            {
                return;
            }
            // Tips are shown first in, first out.
            curTips = tipsList[0];
            tipsList.RemoveAt(0);
            curTips.bPlayed = true;
            fTipsTimer = 0;
            // The tip is added under the UI camera, so QuitGame destroys it too.
            tipsObj = NGUITools.AddChild(uiCamera.gameObject, ResourcesManager.GetInstance().Load("UI/Tips") as GameObject);
            tipsObj.name = "Tips";
            tipsObj.transform.Find("Label").GetComponent<UILabel>().text = curTips.label;
            GameObject icon = tipsObj.transform.Find("Icon").gameObject;
            icon.SetActive(curTips.icon != null);
            if (curTips.icon != null)
            {
                icon.GetComponent<UISprite>().spriteName = curTips.icon;
                // The count is blank when show is false or the count is 0.
                icon.transform.Find("Count").GetComponent<UILabel>().text = curTips.show && curTips.count != 0 ? CloverUtils.FormatShow(curTips.count) : "";
            }
        }
        #endregion

        #region 聊天
        /// <summary>
        /// 加一条聊天；strPrivate不为空时是和此人的私聊（strText为空时只建立私聊）
        /// </summary>
        public void AddChatText(byte cChannel, string strSendName, string strText, string strPrivate = null)
        {
            List<BaseDef.tagChat> list;
            // Private chats are keyed by the other person's name; a message from anyone but the
            // main player lights the private-message notice.
            if (!string.IsNullOrEmpty(strPrivate))
            {
                if (!privateChatMap.TryGetValue(strPrivate, out list))
                {
                    list = new List<BaseDef.tagChat>();
                    privateChatMap.Add(strPrivate, list);
                }
                if (strSendName != mainShape.name)
                {
                    mainShape.isMainUINeedNotice = true;
                    if (mainUI)
                    {
                        mainUI.SetPMNoticeShow(true);
                    }
                }
            }
            else if (!chatMap.TryGetValue(cChannel, out list))
            {
                list = new List<BaseDef.tagChat>();
                chatMap.Add(cChannel, list);
            }
            // Only null skips adding; an empty string is stored as a message.
            if (strText == null)
            {
                return;
            }
            BaseDef.tagChat chat = new BaseDef.tagChat();
            chat.strSendName = strSendName;
            chat.strText = strText;
            chat.infoTime = GetServerTime();
            list.Add(chat);
            // 聊天界面开着就刷新
            GameObject page = CloverUtils.GetUIObjByName("ChatPage");
            if (page)
            {
                ChatPage chatPage = page.GetComponent<ChatPage>();
                chatPage.RefreshList(chatPage.cChannel, false);
            }
        }
        #endregion

        #region 简报
        public void AddNewShortInfo(byte cType, DateTime dt, string strName)
        {
            BaseDef.tagShortInfo info = new BaseDef.tagShortInfo();
            info.type = cType;
            info.infoTime = dt;
            // The reader fills in the template text for the type, and {0} in it becomes strName.
            info = Singleton<ShortInfoDataReader>.GetInstance().SetTagShortInfo(info);
            info.strText = string.Format(info.strText, strName);
            shortInfoList.Add(info);
        }

        public void DeleteTagTypeShortInfo(byte cType)
        {
            shortInfoList.RemoveAll(info => info.type == cType);
        }

        // 女神fSeconds秒后休息好了，到时发简报
        public void AddHLazyWorkerShortInfo(float fSeconds)
        {
            // Only the latest request counts, because an earlier pending timer is cancelled.
            CancelInvoke("CheckHLazyCall");
            Invoke("CheckHLazyCall", fSeconds);
        }

        // 女神闲着：发一条（只留一条）简报
        public void CheckHLazyCall()
        {
            // Old lazy entries are removed first, so at most one is listed.
            DeleteTagTypeShortInfo((byte)ShortInfoType.HWorker_Lazy);
            AddNewShortInfo((byte)ShortInfoType.HWorker_Lazy, GetServerTime(), "");
        }
        #endregion

        #region 其他
        /// <summary>
        /// 解析物品列表：数量，然后每个物品 guid, 物品ID, 数量, 附加属性数, 附加属性(编号, 值1, 值2)
        /// </summary>
        public void DecodeGoodsData(UMessage msg, Dictionary<Guid, tagGoods> mapGoods)
        {
            // The map is emptied first, so it holds only this message's goods.
            mapGoods.Clear();
            ushort wCount = msg.ReaduShort();
            for (int i = 0; i < wCount; ++i)
            {
                tagGoods good = new tagGoods();
                good.guid = msg.ReadGuid();
                uint dwIndex = msg.ReadUInt();
                good.nNum = msg.ReaduShort();
                good.goods = Singleton<GoodsReader>.GetInstance().FindGoods(dwIndex).Clone();
                ushort wAttrCount = msg.ReaduShort();
                for (int j = 0; j < wAttrCount; ++j)
                {
                    Goods.tagGoodsAttriTExtro exAttri = new Goods.tagGoodsAttriTExtro();
                    exAttri.lIndex = msg.ReaduShort();
                    exAttri.lValue1 = msg.ReadSingle();
                    exAttri.lValue2 = msg.ReadSingle();
                    exAttri.bShow = true;
                    good.goods.AddExtroAttr(exAttri.lIndex, exAttri);
                }
                // Dictionary.Add throws on a repeated guid, so guids must be unique within one
                // message.
                mapGoods.Add(good.guid, good);
            }
        }

        // 完成的主线任务的奖励界面
        public void OpenQuestReward01()
        {
            // Nothing opens when the current main quest ID is not found.
            CQuest quest = Singleton<QuestManager>.GetInstance().FindQuest(mainShape.stMainQuest.nQuestID);
            if (quest != null)
            {
                UIFactory.Creator<QuestRewardPage>("UI/Quest/", "QuestRewardPage").UpdateView(quest);
            }
        }
        #endregion
    }
}
