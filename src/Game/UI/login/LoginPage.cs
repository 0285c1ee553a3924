/*
 * Runs the login screen: InitPage binds widgets, shows only the login buttons that suit the
 * platform type and builds the server chooser, and Start drops any stale SDK session, loads the
 * notice and may schedule an automatic login. A pressed button's name becomes a login mode,
 * SwitchPlatform prepares that SDK, and Login gathers credentials for the mode and asks Game to
 * connect. The selected server ID is shared state: it is restored from PlayerPrefs, changed by the
 * chooser, pushed into NetManager as IP and port, and saved with the recent-server list after a
 * successful login request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalriVex
{
    public class LoginPage : UIPage
    {
        /// <summary>
        /// PlayerPrefs keys: the account key holds the last user name, the server key the last
        /// logged-in server ID, and the recent key a semicolon-separated list of server IDs.
        /// </summary>
        private const string userNameKey = "Project-Zz-Account:";
        private const string lastServerKey = "Project-Zz-ServerID:";
        private const string latelyServerKey = "Refight-LatelySerID";
        /// <summary>
        /// Seconds after a login press during which further presses are ignored; Update clears the
        /// flag once cdTimer exceeds this.
        /// </summary>
        private const float cdTime = 1; //1秒
        /// <summary>
        /// SaveLatelyServer writes the recent list only while it holds fewer than this many IDs.
        /// </summary>
        private const int MaxLatelySerCount = 6;

        public UIInput userName;
        public UIInput psw;
        public UIPopupList serverList;
        public UITexture texture;

        private NetManager net;
        private int count;
        private bool cd;
        private float cdTimer;
        /// <summary>
        /// Counts ReLogin retries; nothing in this class resets it, so at most five retries are
        /// scheduled over the page's life.
        /// </summary>
        private int nReLoginTimes;

        private Platform platform;
        private BaseDef.eLoginMode eloginMode;

        private UIGrid grid;
        private GameObject serverPage;
        /// <summary>
        /// -1 means no server chosen yet; InitServerList replaces it with the saved or the first
        /// configured server.
        /// </summary>
        private int nSelectServerID;
        private UILabel serverName;
        private UISprite serverState;
        /// <summary>
        /// Recent server IDs, most recent first, parsed from PlayerPrefs and filtered to IDs the
        /// configuration still knows.
        /// </summary>
        private List<int> listLatelySerID;
        private GameObject noticePage;

        public LoginPage()
        {
            this.uiID = "LoginPage";
            platform = Platform.GetInstance();
            // Game state is reset each time a login page is constructed.
            Game.GetInstance().RestData();
            nSelectServerID = -1;
            listLatelySerID = new List<int>();
        }


        void Start()
        {
            // An SDK session still active on arrival is logged out, so the next login goes through
            // the SDK login again.
            if(platform.isSdk && 
                platform.sdk != null && 
                platform.sdk.IsLoggedIn())
            {
                platform.sdk.Logout();
            }

            //联网
            StartCoroutine(UpdateNotice());

            MusicController.GetInstance().Play("Music/Login");

            DelyUpdate();

            // Only PT_RK logs in without a button press: after half a second OnAutoLogin runs with
            // eloginMode, which InitPage also sets to LM_RK for this platform.
            if (platform.pType == PlatformType.PT_RK)
            {
                this.eloginMode = BaseDef.eLoginMode.LM_RK;
                Invoke("OnAutoLogin", 0.5f);
            }
        }

        /// <summary>
        /// Re-initialises the platform only when the mode changes, then starts the SDK's own init
        /// if the new platform uses an SDK that is not yet initialised; the completion callback
        /// only logs.
        /// </summary>
        void SwitchPlatform(BaseDef.eLoginMode mode)
        {
            if (platform.eLoginMode == mode)
            {
                return;
            }

            platform.InitSdk(mode);
            if (platform.isSdk && platform.sdk != null && !platform.sdk.IsInitialized())
            {
                platform.sdk.InitSdk(OnSdkInitComplete);
            }
        }

        protected override void UpdateView4Dely()
        {
            Debug.Log("Dely is ok");
        }

        public override void InitPage()
        {           
            data.InitDM(this.gameObject);

            texture = data.GetUIElem<UITexture>("Texture");
            texture.MakeFullScreenPixel(1280);

            serverPage = data.GetUIObject("ChooseServer");
            grid = data.GetUIElem<UIGrid>("UIGrid");
            UIEventListener.Get(data.GetUIObject("ChangeServer")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Collider4Cancel")).onClick = OnClick;
            serverName = data.GetUIElem<UILabel>("ServerName");
            serverState = data.GetUIElem<UISprite>("State");


            UIEventListener.Get(data.GetUIObject("Confirm")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Collider4NoticeCancel")).onClick = OnClick;
            noticePage = data.GetUIObject("GameNotice");

            userName = data.GetUIElem<UIInput>("UserName");
            string strUserName = PlayerPrefs.GetString(userNameKey);
            if (!string.IsNullOrEmpty(strUserName))
            {
                userName.value = strUserName;
            }
            psw = data.GetUIElem<UIInput>("Password");
            psw.value = "123";

            // Only PT_OURS shows the account and password inputs and the Texture_1 image; Info
            // stays hidden on every platform type.
            GameObject tex = data.GetUIObject("Texture_1");
            GameObject tex1 = data.GetUIObject("Info");
            if (platform.pType==PlatformType.PT_OURS)
            {
                userName.gameObject.SetActive(true);
                psw.gameObject.SetActive(true);
                tex.SetActive(true);
                tex1.SetActive(false);
            }
            else
            {
                userName.gameObject.SetActive(false);
                psw.gameObject.SetActive(false);
                tex.SetActive(false);
                tex1.SetActive(false);
            }

            //登陆方式按钮
            UIEventListener.Get(data.GetUIObject("LM_OURS")).onClick = this.OnLogin;
            // Each login button's GameObject name must equal an eLoginMode member name, because
            // OnLogin turns it into a mode with Enum.Parse, which throws on any other name.
            UIEventListener.Get(data.GetUIObject("LM_RK")).onClick = this.OnLogin;

            GameObject google = data.GetUIObject("LM_GOOGLE");
            // The Google button is shown only for PT_ROX and PT_RK_HW on Android, while Facebook
            // is shown for those two types on any runtime.
            if ((platform.pType == PlatformType.PT_ROX || platform.pType == PlatformType.PT_RK_HW)
                && Application.platform == RuntimePlatform.Android)
            {          
                google.SetActive(true);
                UIEventListener.Get(google).onClick = this.OnLogin;
            }
            else
            {
                google.SetActive(false);
            }

            GameObject facebook = data.GetUIObject("LM_FACEBOOK");
            if (platform.pType == PlatformType.PT_RK_HW || platform.pType == PlatformType.PT_ROX)
            {
                facebook.SetActive(true);
                UIEventListener.Get(facebook).onClick = this.OnLogin;
            }
            else
            {
                facebook.SetActive(false);
            }

            GameObject defaultLogin = data.GetUIObject("LM_DEFAULT");
            // The device-ID login gets its handler on every platform but is shown only on PT_ROX
            // when IsBand returns false.
            UIEventListener.Get(defaultLogin).onClick = this.OnLogin;
            if (platform.pType != PlatformType.PT_ROX || platform.IsBand())
            {
                defaultLogin.SetActive(false);
            }
            else
            {
                defaultLogin.SetActive(true);
            }

            GameObject ours = data.GetUIObject("LM_OURS");
            // eloginMode is read only by OnAutoLogin; it is set here just for PT_OURS and PT_RK.
            if (platform.pType == PlatformType.PT_OURS)
            {
                ours.SetActive(true);
                eloginMode = BaseDef.eLoginMode.LM_OURS;
            }
            else
            {
                ours.SetActive(false);
            }

            GameObject rk = data.GetUIObject("LM_RK");
            if (platform.pType == PlatformType.PT_RK)
            {
                rk.SetActive(true);
                eloginMode = BaseDef.eLoginMode.LM_RK;
            }
            else
            {
                rk.SetActive(false);
            }

            // net must be assigned before InitServerList, because UpdateServerInfo writes the
            // selected server's IP into it.
            net = NetManager.getInstance();
            InitServerList();
        }

        public override void DestroyPage()
        {
        }


        #region 第三方登录
        void OnSdkInitComplete()
        {
            DebugUtil.GetInstance().Log("FB.Init completed: Is user logged in? " + platform.sdk.IsLoggedIn());
        }

        /// <summary>
        /// Three cases: an initialised SDK without a session starts its login and continues in
        /// OnLoginCallback, an initialised and logged-in SDK goes straight to Login, and anything
        /// else only logs. SDK exceptions are caught and logged, so the button handler does not
        /// throw.
        /// </summary>
        void OnSdkLogin()
        {
            try
            {
                if (platform.sdk != null
                     && platform.sdk.IsInitialized()
                     && !platform.sdk.IsLoggedIn())
                {
                    DebugUtil.GetInstance().Log("platform.sdk.Login(OnLoginCallback)");
                    platform.sdk.Login(OnLoginCallback);
                }
                else if (platform.sdk != null
                    && platform.sdk.IsInitialized()
                    && platform.sdk.IsLoggedIn())
                {
                    Login();
                }
                else
                {
                    DebugUtil.GetInstance().Log("init is false");
                }
            }
            catch (Exception e)
            {
                DebugUtil.GetInstance().Log(e.ToString());
            }               
        }

        /// <summary>
        /// Logs the outcome, then calls Login only when no error was reported and the SDK now has a
        /// session; a cancelled or failed login leaves the page unchanged.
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
            }

            DebugUtil.GetInstance().Log(result);

            if (error == null && platform.sdk.IsLoggedIn())
            {
                Login();
            }
        }
        #endregion

        #region 游戏服登录
        /// <summary>
        /// SwitchPlatform runs on every press, even during the cooldown; only the login attempt is
        /// suppressed. For example, two presses 0.4 s apart start one attempt, because cdTimer has
        /// not yet passed 1.
        /// </summary>
        void OnLogin(GameObject btn)
        {
            SwitchPlatform(
                (BaseDef.eLoginMode)Enum.Parse(typeof(BaseDef.eLoginMode),btn.name)
            );

            if (!cd)
            {
                cd = true;
                cdTimer = 0;

                if (platform.isSdk)
                {
                   //如果sdk未登录， 调用登陆
                    OnSdkLogin();
                }
                else
                {
                    Login();
                }
            }
        }

        /// <summary>
        /// Same flow as OnLogin, but the mode comes from eloginMode instead of a button name; Start
        /// calls it by name through Invoke.
        /// </summary>
        void OnAutoLogin()
        {
            SwitchPlatform(this.eloginMode);

            if (!cd)
            {
                cd = true;
                cdTimer = 0;

                if (platform.isSdk)
                {
                    //如果sdk未登录， 调用登陆
                    OnSdkLogin();
                }
                else
                {
                    Login();
                }
            }
        }

        /// <summary>
        /// Does nothing while an SDK platform has no logged-in session. Otherwise it chooses
        /// credentials by platform.eLoginMode: the typed account and password, the device's unique
        /// identifier with an empty password, or the SDK's ID and token.
        /// </summary>
        void Login()
        {
            if ((platform.isSdk && 
                    platform.sdk != null && 
                    platform.sdk.IsLoggedIn()) 
                || !platform.isSdk)
            {
                string acc = "";
                string psw = "";

                switch (platform.eLoginMode)
                {
                    case BaseDef.eLoginMode.LM_OURS:
                        {
                            acc = userName.value;
                            psw = this.psw.value;
                            // An empty account falls back to built-in credentials, and whichever
                            // account is used is saved as the last user name.
                            if (acc == "")
                            {
                                acc = "t4488";
                                psw = "111";
                            }
                            PlayerPrefs.SetString(userNameKey, acc);
                        }
                        break;
                    case BaseDef.eLoginMode.LM_DEFAULT:
                        {
                            acc = SystemInfo.deviceUniqueIdentifier;
                        }
                        break;
                    case BaseDef.eLoginMode.LM_FACEBOOK:
                    case BaseDef.eLoginMode.LM_GOOGLE:
                        {
                            acc = platform.sdk.GetID();
                            psw = platform.sdk.GetToken();
                        }
                        break;
                    case BaseDef.eLoginMode.LM_RK:
                        {
                            acc = platform.sdk.GetID();
                            psw = platform.sdk.GetToken();
                        }
                        break;
                    default:
                        break;
                }

                // The port comes from the selected server here, while the IP was set earlier by
                // UpdateServerInfo; for an unknown ID, NetManager keeps its previous port.
                ServerData sd = GlobalConfig.GetInstance().GetServerDataByID(nSelectServerID);
                if (sd != null)
                {
                    net.port = sd.nPort;
                }

                DebugUtil.GetInstance().Log("user id:" + acc + "; eLogin:" + platform.eLoginMode);
                // An empty account, for example from an SDK that returned no ID, shows a tip and
                // stops before any server contact.
                if (string.IsNullOrEmpty(acc))
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 260), null, 0, true, 0.8f);
                    return;
                }

                // A false return shows an error box. On success, the server ID is stored as the
                // last used and moved to the front of the recent list, a waiting page opens, and
                // Game records the current server's ID and name.
                if (!Game.GetInstance().LoginServer(acc, psw))
                {
                    CloverUtils.OpenMessageBox(StringUtil.GetInstance().GetString(11, 261));
                    Debug.Log("login failed");
                }
                else
                {
                    PlayerPrefs.SetInt(lastServerKey, sd.nID);
                    SaveLatelyServer();
                    CloverUtils.OpenWaitingPage(0f);
                    Game.GetInstance().CurServerId = nSelectServerID;
                    Game.GetInstance().CurServerName = sd.strName;
                }
            }
        }

        /// <summary>
        /// Schedules Login one second later through Invoke by method name, so renaming Login breaks
        /// this call; up to five retries in total.
        /// </summary>
        public void ReLogin()
        {
            if (nReLoginTimes < 5)
            {
                Invoke("Login", 1f);
                DebugUtil.GetInstance().Log("ReLogin自动登陆中...");
                ++nReLoginTimes;
            }
        }
        #endregion

        void Update()
        {
            base.Update();

            //防止连点
            if (cd)
            {
                // cdTimer adds up frame time; with cdTime at 1, the flag clears on the first frame
                // where the total exceeds one second.
                cdTimer += Time.deltaTime;
                if (cdTimer > cdTime)
                {
                    cdTimer = 0;
                    cd = false;
                }
            }
        }

        #region 初始化服务器列表
        /// <summary>
        /// Restores the selected server, falling back to the first configured server when nothing
        /// is saved or the saved ID is no longer configured. It then builds the chooser as rows of
        /// two entries: a recent section followed by all configured servers, each headed by a label
        /// on its first row.
        /// </summary>
        private void InitServerList()
        {
            nSelectServerID = PlayerPrefs.GetInt(lastServerKey, -1);
            if (-1 == nSelectServerID || !GlobalConfig.GetInstance().HasServerID(nSelectServerID))
            {
                nSelectServerID = GlobalConfig.GetInstance().listServer[0].nID;
            }
            UpdateServerInfo();

            int count;
            int nDepth = -20;
            //最近列表
            listLatelySerID.Clear();
            // The saved string is split on ';'. Empty pieces from the trailing separator are
            // skipped, duplicates and unknown IDs are dropped, and a non-numeric piece makes
            // int.Parse throw.
            string strLatelySer = PlayerPrefs.GetString(latelyServerKey, "");
            Debug.Log(strLatelySer);
            if (!string.IsNullOrEmpty(strLatelySer))
            {
                string[] strIDs = strLatelySer.Split(';');
                for (int i = 0; i < strIDs.Length; ++i)
                {
                    if (!string.IsNullOrEmpty(strIDs[i]))
                    {
                        int nId = int.Parse(strIDs[i]);
                        if (!listLatelySerID.Contains(nId) && GlobalConfig.GetInstance().HasServerID(nId))
                        {
                            listLatelySerID.Add(int.Parse(strIDs[i]));
                        }
                    }
                }
                // Rows hold two servers, so the count rounds up: 5 recent IDs give (5+1)/2 = 3
                // rows, and the last row hides Item2 because 5 is odd.
                count = (listLatelySerID.Count + 1) / 2;
                for (int i = 0; i < count; ++i)
                {
                    GameObject obj = ResourcesManager.GetInstance().Load("UI/Login/ServerItem") as GameObject;

                    obj = NGUITools.AddChild(grid.gameObject, obj);
                    if (i != 0)
                    {
                        // Rows are placed by hand, 100 units apart from -20, with an extra 130
                        // between sections. With 3 recent servers the rows sit at -20 and -120,
                        // and the all-servers header row sits at -250.
                        nDepth += -100;
                    }
                    obj.transform.localPosition = new Vector3(0, nDepth, 0);
                    if (i == 0)
                    {
                        obj.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 3902);
                    }

                    // When the configuration lookup returns null, the slot keeps its prefab
                    // content.
                    ServerData tmpSD = GlobalConfig.GetInstance().GetServerDataByID(listLatelySerID[i * 2]);
                    Transform item0 = obj.transform.Find("Item1");
                    if (tmpSD != null)
                    {
                        FillItem(item0, tmpSD);
                    }

                    Transform item1 = obj.transform.Find("Item2");
                    if (i == count - 1 && listLatelySerID.Count % 2 != 0)
                    {
                        item1.gameObject.SetActive(false);
                        continue;
                    }

                    tmpSD = GlobalConfig.GetInstance().GetServerDataByID(listLatelySerID[i * 2 + 1]);
                    if (tmpSD != null)
                    {
                        FillItem(item1, tmpSD);
                    }
                }
                nDepth += -130;
            }
           

            //全部列表
            count = (GlobalConfig.GetInstance().listServer.Count + 1) / 2;
            // This section indexes listServer directly, so every configured server appears here,
            // including those already in the recent section.
            for (int i = 0; i < count; ++i)
            {
                GameObject obj = ResourcesManager.GetInstance().Load("UI/Login/ServerItem") as GameObject;

                obj = NGUITools.AddChild(grid.gameObject, obj);
                if (i != 0)
                {
                    nDepth += -100;
                }
                obj.transform.localPosition = new Vector3(0, nDepth, 0);
                if (i == 0)
                {
                    obj.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 3903);
                }

                ServerData tmpSD = GlobalConfig.GetInstance().listServer[i * 2];
                Transform item0 = obj.transform.Find("Item1");
                FillItem(item0, tmpSD);

                Transform item1 = obj.transform.Find("Item2");
                if (i == count - 1 && GlobalConfig.GetInstance().listServer.Count % 2 != 0)
                {
                    item1.gameObject.SetActive(false);
                    continue;
                }
                tmpSD = GlobalConfig.GetInstance().listServer[i * 2 + 1];
                FillItem(item1, tmpSD);
            }
        }

        /// <summary>
        /// Renames the item to its server ID, so that OnServerClick can read the ID back from the
        /// clicked child's parent. Condition and state sprites depend only on whether cState is
        /// zero.
        /// </summary>
        private void FillItem(Transform item0, ServerData sd0)
        {
            item0.name = sd0.nID.ToString();
            item0.Find("Selected/Name").GetComponent<UILabel>().text = sd0.strName;
            UIEventListener.Get(item0.Find("Selected").gameObject).onClick = OnServerClick;

            UISprite uiCondition = item0.Find("Condition").GetComponent<UISprite>();
            UISprite uiState = item0.Find("State").GetComponent<UISprite>();
            if (sd0.cState == 0)
            {
                uiCondition.spriteName = 12.ToString();
                uiCondition.MakePixelPerfect();
                uiState.spriteName = 10.ToString();
                uiState.MakePixelPerfect();
            }
            else
            {
                uiCondition.spriteName = 13.ToString();
                uiCondition.MakePixelPerfect();
                uiState.spriteName = 11.ToString();
                uiState.MakePixelPerfect();
            }
        }

        private void OnServerClick(GameObject go)
        {
            // go is the Selected child, so its parent is the item that FillItem renamed to the
            // server ID.
            nSelectServerID = int.Parse(go.transform.parent.name);
            serverPage.SetActive(false);

            UpdateServerInfo();
        }

        /// <summary>
        /// Dispatches on the clicked object's name: ChangeServer opens the chooser, Collider4Cancel
        /// closes it, and both notice buttons close the notice.
        /// </summary>
        void OnClick(GameObject go)
        {
            if ("ChangeServer" == go.name)
            {
                serverPage.SetActive(true);
            }
            else if ("Collider4Cancel" == go.name)
            {
                serverPage.SetActive(false);
            }
            else if ("Confirm" == go.name)
            {
                noticePage.SetActive(false);
            }
            else if ("Collider4NoticeCancel" == go.name)
            {
                noticePage.SetActive(false);
            }
            else if ("ClickLink" == go.name)
            {
                Application.OpenURL(GlobalConfig.GetInstance().adsURL);
            }
        }

        /// <summary>
        /// Shows the selected server's name and state and points NetManager at its IP; for an ID
        /// the configuration does not know, nothing changes.
        /// </summary>
        private void UpdateServerInfo()
        {
            ServerData sd = GlobalConfig.GetInstance().GetServerDataByID(nSelectServerID);
            if (sd != null)
            {
                serverName.text = sd.strName;
                serverState.spriteName = (sd.cState == 0 ? 12 : 13).ToString();
                serverState.MakePixelPerfect();

                net.strIP = sd.strIP;
            }
        }

        /// <summary>
        /// Moves the selected ID to the front of the recent list, or prepends it if absent, and
        /// saves each ID followed by ';'. Selecting 7 with recent [3, 5] saves "7;3;5;". When the
        /// list already holds six IDs, nothing is written.
        /// </summary>
        private void SaveLatelyServer()
        {
            if (listLatelySerID.Count < MaxLatelySerCount)
            {
                string strIDs;
                if (!listLatelySerID.Contains(nSelectServerID))
                {
                    strIDs = nSelectServerID + ";";
                    for (int i = 0; i < listLatelySerID.Count; ++i)
                    {
                        strIDs += listLatelySerID[i] + ";";
                    }
                    Debug.Log(strIDs);
                    PlayerPrefs.SetString(latelyServerKey, strIDs);
                    return;
                }
                int index = listLatelySerID.IndexOf(nSelectServerID);
                listLatelySerID.RemoveAt(index);
                listLatelySerID.Insert(0, nSelectServerID);

                strIDs = "";
                for (int i = 0; i < listLatelySerID.Count; ++i)
                {
                    strIDs += listLatelySerID[i] + ";";
                }
                Debug.Log(strIDs);
                PlayerPrefs.SetString(latelyServerKey, strIDs);
            }
        }
        #endregion

        /// <summary>
        /// Uses the notice cached in GlobalConfig when there is one. Otherwise it downloads the
        /// notice behind a waiting page, caches it on success and clears the label on error.
        /// </summary>
        private IEnumerator UpdateNotice()
        {
            if (!string.IsNullOrEmpty(GlobalConfig.GetInstance().strUpdateInfo))
            {
                this.data.GetUIElem<UILabel>("InfoLabel").GetComponent<UILabel>().text = GlobalConfig.GetInstance().strUpdateInfo;
            }
            else
            {
                CloverUtils.OpenWaitingPage(5);
                WWW notice;
                if (PatcherConfig.GetInstance().bCDN)
                {
                    // With bCDN, the current tick count is appended as a query string, so each
                    // request URL differs from earlier ones.
                    notice = new WWW(GlobalConfig.GetInstance().UpdateInfoUrl + "?" + System.DateTime.Now.Ticks);
                }
                else
                {
                    notice = new WWW(GlobalConfig.GetInstance().UpdateInfoUrl);
                }
                yield return notice;
                if (notice.error == null)
                {
                    GlobalConfig.GetInstance().strUpdateInfo = notice.text;
                    this.data.GetUIElem<UILabel>("InfoLabel").GetComponent<UILabel>().text = GlobalConfig.GetInstance().strUpdateInfo;
                }
                else
                {
                    this.data.GetUIElem<UILabel>("InfoLabel").GetComponent<UILabel>().text = "";
                }
                CloverUtils.CloseWaitingPage();
            }
            yield break;
        }

    }
}
