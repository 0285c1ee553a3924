/*
 * Unity component that holds game, realm and character details and starts a payment web view
 * through a static Java class on Android. GetInstance creates one persistent GameObject carrying
 * the component on first use. Start then builds the Java class handle only when the platform type
 * value is 0 and the app runs on Android. The setters and MakeTransaction do nothing under any
 * other platform type, so the details reach the Java call only if they were set beforehand on that
 * platform.
 */
using UnityEngine;

namespace CalriVex
{
    public class MyCard_SDK_Plugin : MonoBehaviour
    {
        private static MyCard_SDK_Plugin instance;
        private static GameObject obj;

        public string Game_ID = "";
        public string Realm_ID = "";
        public string Realm_Name = "";
        public string Character_ID = "";
        public string Character_Name = "";
        public string CompanySecurityKey = "";
        public bool showDebugger = true;
        private string send_showDebugger = "";


        AndroidJavaClass MyCardSDKClass = null;

        public bool isTestServer = false;
        private string send_isTestServer = "";

        public static MyCard_SDK_Plugin GetInstance()
        {
            // Creates the holder object on first use and marks it DontDestroyOnLoad, so the same
            // instance survives scene loads.
            if (instance == null)
            {
                obj = new GameObject();
                obj.name = "MyCard_SDK_Plugin";
                instance = obj.AddComponent(typeof (MyCard_SDK_Plugin)) as MyCard_SDK_Plugin;
                DontDestroyOnLoad(obj);
            }

            return instance;
        }

        void Start()
        {
            // MyCardSDKClass stays null unless both checks pass.
            if ((int)Platform.GetInstance().pType == 0)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    // Create a AndroidJavaClass to launch MyCard MyWallet
                    MyCardSDKClass = new AndroidJavaClass("tw.com.mycard.mycardsdk_unity.MainActivity");
                }
            }
        }

        public void ChangeCharacter(string New_Character_ID, string New_Character_Name)
        {
            if ((int)Platform.GetInstance().pType == 0)
            {
                Character_ID = New_Character_ID;
                Character_Name = New_Character_Name;
            }
        }

        public void ChangeRealm(string New_Realm_ID, string New_Realm_Name)
        {
            if ((int)Platform.GetInstance().pType == 0)
            {
                Realm_ID = New_Realm_ID;
                Realm_Name = New_Realm_Name;
            }
        }

        public void SetGameIDwithSecurityKey(string New_Game_ID, string New_SecurityKey)
        {
            if ((int)Platform.GetInstance().pType == 0)
            {
                Game_ID = New_Game_ID;
                CompanySecurityKey = New_SecurityKey;
            }
        }

        /// <summary>
        /// Unlike the other setters, this one applies on every platform type.
        /// </summary>
        public void SetTestServer(bool isTest)
        {
            isTestServer = isTest;
        }

        public void MakeTransaction(string CP_TXid, string NTD, string Product_Desc)
        {
            if ((int)Platform.GetInstance().pType == 0)
            {
                // Delegates with billing mode "1".
                MakeTransaction(CP_TXid, NTD, Product_Desc, "1");
            }
        }

        public void MakeTransaction(string CP_TXid, string NTD, string Product_Desc, string BillingMode)
        {
            if ((int)Platform.GetInstance().pType == 0)
            {
                // The Java call takes the flags as the strings "true" and "false", so each bool is
                // first converted into its send_ field.
                if (showDebugger == true)
                    send_showDebugger = "true";
                else
                    send_showDebugger = "false";

                if (isTestServer == true)
                    send_isTestServer = "true";
                else
                    send_isTestServer = "false";

                DebugUtil.GetInstance().Log("CP_TXid" + CP_TXid + ",Product_Desc" + Product_Desc + ",NTD" + NTD + ",Game_ID:" + Game_ID + ",Realm_ID" + Realm_ID + ",Realm_Name" +
                                            Realm_Name + ",Character_ID" + Character_ID + ",Character_Name" + Character_Name);
                // Needs the handle built in Start, so this path works only on Android under
                // platform type 0. The twelve arguments are positional and must keep this order.
                MyCardSDKClass.CallStatic("StartWebView", CP_TXid, Product_Desc, NTD, Game_ID, Realm_ID, Realm_Name, Character_ID, Character_Name, BillingMode, CompanySecurityKey, send_showDebugger,
                    send_isTestServer);
            }
        }
    }
}
