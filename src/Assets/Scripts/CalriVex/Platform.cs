/*
 * Singleton bridge between the game and native code. Outgoing requests go through CallNativeAPI,
 * which calls a method by name on Unity's current Android activity and does nothing on any other
 * platform. Native code reports back through the public string-argument callbacks below, on the
 * persistent GameObject named "Platform" that GetInstance creates. The class also keeps the chosen
 * login SDK wrapper, per-bill-mode product and subscription entries filled from the server, the
 * pending alert-box callbacks, and the account id. A purchase opens a waiting page that each
 * success or failure callback closes, and bSubscribe carries whether the pending purchase is a
 * subscription from Subscribe to the completion callback.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace CalriVex
{
    public class Platform : UnityEngine.MonoBehaviour
    {
        static Platform instance = null;
        static GameObject obj = null;

        /// <summary>
        /// Lazily creates the "Platform" GameObject with this component on first use;
        /// DontDestroyOnLoad keeps it, and the native callbacks aimed at it, alive across scene
        /// loads.
        /// </summary>
        public static Platform GetInstance()
        {
            if (instance == null)
            {
                obj = new GameObject("Platform");
                instance = obj.AddComponent(typeof(Platform)) as Platform;
                GameObject.DontDestroyOnLoad(obj);
            }
            return instance;
        }

        /// <summary>
        /// Blocks a second native alert while one is open; only OnAlertDialogReturn with "0" or "1"
        /// clears it.
        /// </summary>
        bool showAlertBox = false;

        #region SDK相关变量

        public bool isSdk = false;

        public BaseDef.eLoginMode eLoginMode;

        public IHateSdk sdk = null;

        public BaseDef.eBillMode ePayMode = BaseDef.eBillMode.BM_GOOGLE;

        /// <summary>
        /// Starts at 9 and is replaced only when OnPlatfromChannelId parses a value; the UC methods
        /// act only when it equals 45.
        /// </summary>
        public ushort ChannelId = 9;

        public PlatformType pType;
        #endregion


        #region 充值相关变量
        /// <summary>
        /// Product lists per bill mode, appended by AddProduct and ordered by SortAllProduct;
        /// InitProduct asks the server only while the list for ePayMode is missing or empty.
        /// </summary>
        Dictionary<BaseDef.eBillMode, List<BaseDef.ProductionInfo>> dicAllProduct;

        /// <summary>
        /// Holds a single subscription product per bill mode; AddSubscribe replaces any earlier
        /// entry.
        /// </summary>
        Dictionary<BaseDef.eBillMode, BaseDef.ProductionInfo> dicSubscribe;

        /// <summary>
        /// Reported to TalkingData as the charged order by ProvideContent and OnRKPaySuccCallback.
        /// </summary>
        public string CurRequstOrder = "";
        #endregion


        /// <summary>
        /// Stored by ShowAlertBoxOkCancel and run by OnAlertDialogReturn when the native dialog is
        /// confirmed.
        /// </summary>
        MessageBox.MessageBoxDo confirmDo = null;

        MessageBox.MessageBoxDo cancelDo = null;

        public string Account = "";

        public string PayServerId = "";

        /// <summary>
        /// Unity runs this when AddComponent builds the component, so both dictionaries exist
        /// before any product or subscription call.
        /// </summary>
        private Platform()
        {
            showAlertBox = false;
            dicAllProduct = new Dictionary<BaseDef.eBillMode, List<BaseDef.ProductionInfo>>();
            dicSubscribe = new Dictionary<BaseDef.eBillMode, BaseDef.ProductionInfo>();
            bSubscribe = false;
        }

        #region 基础接口
        /*
         登录
         支付  CM
         
         初始化
         */
        public void Init(PlatformType pType)
        {
            this.pType = pType;
            // Only the RK platform registers its native login listener here; passing null sends
            // the call with no arguments.
            if (this.pType == PlatformType.PT_RK)
            {
                GetInstance().CallNativeAPI("SetLoginListener", null);
            }
        }

        /// <summary>
        /// Picks the SDK wrapper for the login mode; any other mode leaves sdk null and isSdk
        /// false. The RK callbacks below cast sdk to IHateRK whenever pType is PT_RK, so they
        /// expect InitSdk(LM_RK) to have run.
        /// </summary>
        public void InitSdk(BaseDef.eLoginMode eMode)
        {
            eLoginMode = eMode;
            switch (eLoginMode)
            {
                case BaseDef.eLoginMode.LM_FACEBOOK:
                    sdk = new IHateFacebook();
                    isSdk = true;
                    break;
                case BaseDef.eLoginMode.LM_GOOGLE:
                    sdk = new IHateGoogle();
                    isSdk = true;
                    break;
                case BaseDef.eLoginMode.LM_RK:
                    sdk = new IHateRK();
                    isSdk = true;
                    break;
                default:
                    sdk = null;
                    isSdk = false;
                    break;
            }
        }

        /// <summary>
        /// Looks up UnityPlayer.currentActivity and calls the named Java method on it. Any
        /// exception, such as a missing method, is logged and swallowed, so callers get no sign of
        /// failure.
        /// </summary>
        public void CallNativeAPI(string method, params object[] args)
        {
            try
            {
                // In the editor and on every platform other than Android this returns at once, so
                // each request routed through this method is a no-op there.
                if (Application.platform != RuntimePlatform.Android)
                {
                    return;
                }

                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject obj_Activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
                // An explicit null argument binds to a null params array and uses the no-argument
                // Call; CallNativeAPI("TestNetState") passes an empty array instead and takes the
                // else branch.
                if (null == args)
                {
                    obj_Activity.Call(method);
                }
                else
                {
                    obj_Activity.Call(method, args);
                }
            }
            catch (System.Exception ex)
            {
                DebugUtil.GetInstance().Log(ex.ToString());
            }
        }

        /// <summary>
        /// Does nothing while another alert is open. Otherwise it stores both callbacks, which may
        /// be null, for OnAlertDialogReturn and asks native code to show the dialog.
        /// </summary>
        public void ShowAlertBoxOkCancel(string title, string msg, string ok, string cancel, MessageBox.MessageBoxDo confirmDo = null, MessageBox.MessageBoxDo cancelDo = null)
        {
            if (!showAlertBox)
            {
                showAlertBox = true;
                this.confirmDo = null;
                this.cancelDo = null;
                this.confirmDo = confirmDo;
                this.cancelDo = cancelDo;

                CallNativeAPI("showAlertBoxOkCancel", new object[] { title, msg, ok, cancel });
            }
        }

        public void OpenWeb(string strurl)
        {
            CallNativeAPI("StartWebView", new object[] { strurl });
        }

        public void CheckNetState()
        {
            CallNativeAPI("TestNetState");
        }

        /// <summary>
        /// "0" means confirm and "1" means cancel; any other string leaves showAlertBox set, so
        /// later alerts stay blocked.
        /// </summary>
        public void OnAlertDialogReturn(string msg)
        {
            if ("0" == msg)
            {
                showAlertBox = false;
                if (null != confirmDo)
                {
                    confirmDo();
                }
                else
                {

                    // With no confirm callback, confirming quits the application; on RK the
                    // TalkingData session is ended first.
                    if (GetInstance().pType == PlatformType.PT_RK)
                    {
                        TalkingDataGA.OnEnd();
                    }
                    Application.Quit();
                }
            }
            else if ("1" == msg)
            {
                showAlertBox = false;
                if (null != cancelDo)
                {
                    cancelDo();
                }
            }
        }

        #region 平台接口
        /// <summary>
        /// Acts only in Google login mode with an SDK present: marks the wrapper logged out and
        /// runs its Cleanup.
        /// </summary>
        public void OnGoogleConnectionFailed()
        {
            if (eLoginMode == BaseDef.eLoginMode.LM_GOOGLE)
            {
                if (sdk != null)
                {
                    IHateGoogle google = sdk as IHateGoogle;
                    google.bIsLoggedIn = false;
                    google.Cleanup();
                }
            }
        }

        public void OnGoogleDisconnected()
        {
            if (eLoginMode == BaseDef.eLoginMode.LM_GOOGLE)
            {
                if (sdk != null)
                {
                    IHateGoogle google = sdk as IHateGoogle;
                    google.bIsLoggedIn = false;
                    google.Cleanup();
                    DebugUtil.GetInstance().Log("OnGoogleDisconnected");
                }
            }
        }

        /// <summary>
        /// Marks the Google wrapper logged in and passes the native string straight to its login
        /// callback.
        /// </summary>
        public void OnGoogleConnected(string value)
        {
            if (eLoginMode == BaseDef.eLoginMode.LM_GOOGLE)
            {
                if (sdk != null)
                {
                    IHateGoogle google = sdk as IHateGoogle;
                    google.bIsLoggedIn = true;
                    google.OnLoginCallback(value);
                    DebugUtil.GetInstance().Log("OnGoogleConnected");
                }
            }
        }

        /// <summary>
        /// Set true only by Subscribe and false by IAP; the two success callbacks reset it, while
        /// the failure callbacks leave it as it was.
        /// </summary>
        public bool bSubscribe = false;

        #region Android

        /// <summary>
        /// The result string is split on '*', and the first two parts go to the server as a Google
        /// purchase; for example "a*b" gives Purchase(BM_GOOGLE, "a", "b"). With fewer than two
        /// parts nothing is sent, but the waiting page is still closed and the subscription flag
        /// still handled.
        /// </summary>
        public void OnPurchaseFinished(string res)
        {
            CloverUtils.CloseWaitingPage();

            if (bSubscribe)
            {
                // SubscribeDate is set to 30 locally as soon as the native purchase reports
                // success, before any server reply.
                Game.GetInstance().SubscribeDate = 30;
            }
            bSubscribe = false;
            string[] strs = res.Split('*');
            if (strs.Length >= 2)
            {
                NetManager.getInstance().Purchase(BaseDef.eBillMode.BM_GOOGLE, strs[0], strs[1]);
                DebugUtil.GetInstance().Log(strs[0]);
                DebugUtil.GetInstance().Log(strs[1]);
            }
        }

        public void OnPurchaseFailed()
        {
            CloverUtils.CloseWaitingPage();
        }

        void ShowProductList(string s)
        {
            DebugUtil.GetInstance().Log(s);
        }
        #endregion

        #region iOS
        /// <summary>
        /// The whole string is forwarded as an iOS purchase with an empty second field, and
        /// TalkingData then records a charge for CurRequstOrder.
        /// </summary>
        public void ProvideContent(string s)
        {
            CloverUtils.CloseWaitingPage();
            if (bSubscribe)
            {
                Game.GetInstance().SubscribeDate = 30;
            }
            bSubscribe = false;
            DebugUtil.GetInstance().Log("[MsgFrom ios]proivideContent : " + s);
            NetManager.getInstance().Purchase(BaseDef.eBillMode.BM_IOS, s, "");

            TDGAVirtualCurrency.OnChargeSuccess(CurRequstOrder);
        }

        public void ProvideFailed(string s)
        {
            CloverUtils.CloseWaitingPage();
            DebugUtil.GetInstance().Log("ios Purchase failed\n" + s);
        }
        #endregion

        /// <summary>
        /// 请求内购
        /// </summary>
        /// <param name="name"></param>
        public void IAP(string name)
        {
            // The waiting page opened here is closed by whichever purchase callback arrives;
            // bSubscribe is cleared so completion is treated as a normal purchase.
            CloverUtils.OpenWaitingPage(20.0f);
            DebugUtil.GetInstance().Log("IAP:" + name);
            bSubscribe = false;
            CallNativeAPI("IAP", new object[] { name });
        }

        public void Subscribe(string name)
        {
            CloverUtils.OpenWaitingPage(20.0f);
            // A purchase is requested only when SubscribeDate is 0; any other value shows tip
            // string 11/1401 and sends nothing.
            if (Game.GetInstance().SubscribeDate == 0)
            {
                bSubscribe = true;
                CallNativeAPI("IAP", new object[] { name });
            }
            else
            {
                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 1401), null);
            }
        }
        #endregion

        #region RK
        public void OnPlatformInit(string code)
        {
            //初始化完成回调函数
            if (code == "0")
            {
                DebugUtil.GetInstance().Log("RK Init ok");
                if (pType == PlatformType.PT_RK)
                {
                    IHateRK rk = sdk as IHateRK;
                    rk.bIsInitialized = true;
                }
            }
            else if (code == "1")
            {
                DebugUtil.GetInstance().Log("RK Init failed");
                if (pType == PlatformType.PT_RK)
                {
                    IHateRK rk = sdk as IHateRK;
                    rk.bIsInitialized = false;
                }
            }
        }

        public void OnPlatfromChannelId(string id)
        {
            try
            {
                // A non-numeric value, or one outside 0–65535, throws before the assignment, so
                // ChannelId keeps its old value and only "ChannelId failed" is logged; for example
                // "45" parses, while "70000" overflows.
                ChannelId = ushort.Parse(id);
                DebugUtil.GetInstance().Log("ChannelId:" + id);
                if (GetInstance().pType == PlatformType.PT_RK)
                {
                    // On RK, TalkingData is started with the new channel id converted to text.
                    TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", GetInstance().ChannelId.ToString());
                    DebugUtil.GetInstance().Log("TalkingDataGA:OnStart:YOUR_TALKINGDATA_APP_ID");
                }
            }
            catch
            {
                DebugUtil.GetInstance().Log("ChannelId failed");
            }
        }

        public void OnPlatformLogin(string info)
        {
            // info has the form "id;token". Outside the login state the id is compared with the
            // logged-in RK id, and a mismatch sends the game back to login. In the login state the
            // string goes to the RK login callback. Both paths then store the account.
            if (pType == PlatformType.PT_RK)
            {
                IHateRK rk = sdk as IHateRK;
                if (Game.GetInstance().GetGameState() != eGameState.IN_LOGIN)
                {
                    string[] strs = info.Split(';');
                    if (strs.Length >= 2)
                    {
                        string strID = strs[0];
                        string strToken = strs[1];

                        DebugUtil.GetInstance().Log("rk.GetID():" + rk.GetID() + "    strID" + strID);
                        if (rk.GetID() != strID)
                        {
                            Game.GetInstance().OnReturnLogin();
                        }
                    }
                    SetAccount(info);
                }
                else
                {
                    rk.OnLoginCallback(info);
                    SetAccount(info);
                }

            }
        }

        public void OnPlatformLoginFailed()
        {
            DebugUtil.GetInstance().Log("OnPlatformLoginFailed");
            if (pType == PlatformType.PT_RK)
            {
                IHateRK rk = sdk as IHateRK;
                // The RK login failed, so the logged-in flag is cleared and the wrapper is reset.
                rk.bIsLoggedIn = false;
                rk.Reset();
            }
        }

        public void OnPlatformLogout()
        {
            DebugUtil.GetInstance().Log("loginout");
            if (pType == PlatformType.PT_RK)
            {
                // The game goes back to the login screen first, and only then is the RK wrapper
                // marked logged out.
                Game.GetInstance().OnReturnLogin();
                IHateRK rk = sdk as IHateRK;
                rk.bIsLoggedIn = false;
            }
        }

        public void OnPlatformExit()
        {

        }

        public void OnNetType(string strType)
        {
            //网络状态
            if ("0" == strType)
            {  //WIFI
                NetManager.getInstance().bNetState = true;
            }
            else if ("1" == strType)
            { //CMNET or CMWAP
                NetManager.getInstance().bNetState = true;
            }
            else
            {                 //INVALID
                NetManager.getInstance().OnLostNet();
            }
        }

        public void SetAccount(string info)
        {
            // Uses the same "id;token" form: only the id is kept, and it is registered with
            // TalkingData, with the returned object stored in account. A string without ';'
            // changes nothing.
            string[] strs = info.Split(';');
            if (strs.Length >= 2)
            {
                string strID = strs[0];
                string strToken = strs[1];
                Account = strID;


                Platform.GetInstance().account = TDGAAccount.SetAccount(Platform.GetInstance().Account);
            }
        }
#endregion 平台接口

        public bool IsBand()
        {
            // The PlayerPrefs key "Band" defaults to 0 when missing, so it reads false until
            // SetBand(true) writes 1; any nonzero value counts as true.
            int iRet = PlayerPrefs.GetInt("Band", 0);

            return (0 != iRet);
        }
        public void SetBand(bool value)
        {
            PlayerPrefs.SetInt("Band", value ? 1 : 0);
        }
        #endregion 基础接口






        #region 充值相关

        public void InitProduct()
        {
            // Repeated calls send nothing once a non-empty list exists for the current ePayMode.
            if (dicAllProduct.ContainsKey(ePayMode) && dicAllProduct[ePayMode] != null && dicAllProduct[ePayMode].Count > 0)
            {
                return;
            }
            else
            {
                NetManager.getInstance().QuestBillInfo(ePayMode);
            }
        }

        public void AddProduct(BaseDef.eBillMode mode, BaseDef.ProductionInfo info)
        {
            // The first product for a mode creates its list; duplicate entries are appended, not
            // merged.
            if (dicAllProduct.ContainsKey(mode))
            {
                dicAllProduct[mode].Add(info);
            }
            else
            {
                dicAllProduct.Add(mode, new List<BaseDef.ProductionInfo>());
                dicAllProduct[mode].Add(info);
            }
        }

        public List<BaseDef.ProductionInfo> GetProductList()
        {
            BaseDef.eBillMode mode = ePayMode;
            // An ePayMode equal to enum value 0 falls back to BM_GOOGLE; the overload below
            // returns null when nothing is stored for the mode.
            if (ePayMode == 0)
            {
                mode = BaseDef.eBillMode.BM_GOOGLE;
            }

            return GetProductList(mode);
        }

        public List<BaseDef.ProductionInfo> GetProductList(BaseDef.eBillMode mode)
        {
            List<BaseDef.ProductionInfo> list;
            dicAllProduct.TryGetValue(mode, out list);
            return list;
        }

        public void SortAllProduct()
        {
            // Sorts each mode's list in place; List.Sort is not stable, so products with equal
            // dwNum may swap order.
            foreach(var items in dicAllProduct.Values)
            {
                items.Sort(CompareByNum);
            }
        }

        int CompareByNum(BaseDef.ProductionInfo lhs, BaseDef.ProductionInfo rhs)
        {
            // Orders products ascending by the sign of the dwNum difference: comparing 5 with 3
            // gives 2, so the product with 3 sorts first.
            return (int)(lhs.dwNum - rhs.dwNum);
        }

        public void AddSubscribe(BaseDef.eBillMode mode, BaseDef.ProductionInfo info)
        {
            // Only the latest subscription per mode is kept.
            if (dicSubscribe.ContainsKey(mode))
            {
                dicSubscribe[mode] = info;
            }
            else
            {
                dicSubscribe.Add(mode, info);
            }
        }

        public BaseDef.ProductionInfo GetSubscribe()
        {
            BaseDef.ProductionInfo info = null;
            // Uses ePayMode directly, without the enum-0 fallback that GetProductList applies;
            // returns null when no entry exists.
            dicSubscribe.TryGetValue(ePayMode, out info);
            return info;
        }

        public BaseDef.ProductionInfo GetSubscribe(BaseDef.eBillMode mode)
        {
            BaseDef.ProductionInfo info = null;
            dicSubscribe.TryGetValue(mode, out info);
            return info;
        }
        #endregion

        #region Imei
        //Imei
        public string strImei;
        public void SetImei(string StrValue)
        {
            DebugUtil.GetInstance().Log("RecvJava");
            // Stores the value sent back from native code and logs it.
            strImei = StrValue;
            string s = "Imei:" + StrValue;
            DebugUtil.GetInstance().Log(s);
        }
        #endregion


        #region 充值


        #region
        /**
         * \brief SDK调用支付接口
         *  RoleId       角色ID
         *  RoleName     角色名称
         *  RoleGrade    角色等级
         *  RoleBalance  角色余额
         *  RoleVip      角色vip
         *  RoleUserParty绑定渠道
         *  ServerName   服务器名
         *  proDes       商品描述。根据具体情况进行上传
         *  Amount       付费金额，如果为0，SDK默认为根据选择的商品计费
         *  proId        商品ID。根据具体情况进行上传
         *  proName      商品名称。根据具体情况进行上传
         *  proPrice     商品价格。根据具体情况进行上传
         *  userServer   玩家选择的服务器信息值。根据具体情况进行上传
         *  ExtInfo      扩展参数，原样返回
         */
        #endregion
        public void OnPay(string Role_Id, string Role_Name, string Role_Grade, string Role_Balance, string Role_Vip,
        string Role__UserParty, string Server_Name,
        string proDes, int Amount, string proId, string proName, float proPrice,
        string userServer, string ExtInfo)
        {
            // Acts only on RK. The 14 values, including the boxed int Amount and float proPrice,
            // are sent in the order declared, which must match the native OnRkPay parameters.
            if (pType == PlatformType.PT_RK)
            {
                GetInstance().CallNativeAPI("OnRkPay",
                    new object[]{   Role_Id, Role_Name, Role_Grade, Role_Balance, Role_Vip
                                      , Role__UserParty, Server_Name
                                      , proDes, Amount, proId, proName, proPrice
                                      , userServer, ExtInfo});
            }
        }

        public void OnRKPaySuccCallback(string strCallback)
        {
            // The callback string is not read; the charge is recorded against CurRequstOrder as it
            // stands at that moment.
            TDGAVirtualCurrency.OnChargeSuccess(CurRequstOrder);
        }

        public void OnRKPayFailedCallback(string strCallback)
        {
        }

        public void OnRKPayCancelCallback(string strCallback)
        {
        }
        #endregion

        #region TalkingData

        public void OnRegiter_TD(string User_id)
        {
            if (pType == PlatformType.PT_RK)
            {
                // Registers the user id with TalkingData through native code, on RK only.
                GetInstance().CallNativeAPI("Regiter_TD", new object[] { User_id });
            }
        }

        #endregion

        #region 是否越狱
        public bool IsJailBreak()
        {
            // Always reports false.
            return false;
        }
        #endregion

        #region UC
        public void UCCreateRole(string ServerName, string ServerId, string RoleId, string RoleName)
        {
            // Both UC role hooks act only when the native channel id is 45.
            if (ChannelId == 45)
            {
                DebugUtil.GetInstance().Log("UCCreateRole");
                GetInstance().CallNativeAPI("roleCreate", new object[] { ServerName, ServerId, RoleId, RoleName });
            }
        }

        public void UCLoginRole(string ServerName, string ServerId, string RoleId, string RoleName, string RoleLevel)
        {
            if (ChannelId == 45)
            {
                DebugUtil.GetInstance().Log("UCLoginRole");
                GetInstance().CallNativeAPI("roleLogin", new object[] { ServerName, ServerId, RoleId, RoleName, RoleLevel });
            }
        }

        #endregion

        public void CopyStr2ClipBoard(string tagStr)
        {

            // The Windows editor copies through a TextEditor. Android calls the activity directly
            // rather than through CallNativeAPI, so an exception there is not caught. Other
            // platforms copy nothing.
            if (RuntimePlatform.WindowsEditor == Application.platform)
            {
                TextEditor te = new TextEditor();
                te.content = new GUIContent(tagStr);
                te.OnFocus();
                te.Copy();
            }
            else if (RuntimePlatform.Android == Application.platform)
            {

                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject obj_Activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
                obj_Activity.Call("TestNewCopy", tagStr);
            }

            // Tip string 11/175 is shown on every platform, whether or not anything was copied.
            Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 175));
        }

        /// <summary>
        /// The TalkingData account object returned by SetAccount.
        /// </summary>
        public TDGAAccount account;

        public void OnScreen(string strOn)
        {
            // "0" is ignored. "1" sends a ping unless the game is still at login, so no ping goes
            // out before a connection exists. Other values do nothing.
            if ("0" == strOn)
            {//Screen 消失 activity:onstop
                return;
            }
            else if ("1" == strOn)
            {//Screen 显示 activity:onstart,oncreate
                if (Game.GetInstance().GetGameState() != eGameState.IN_LOGIN)
                {
                    NetManager.getInstance().OnSendPing();
                }
            }
        }
	}

}
