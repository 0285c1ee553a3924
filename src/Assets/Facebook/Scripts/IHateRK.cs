/*
 * Tracks login to a native platform SDK behind the IHateSdk interface. Init asks the native layer
 * to initialize, and Login stores the callback and starts a native login. The native side answers
 * through OnLoginCallback with the ID and token joined by a semicolon. Logout clears the local
 * state and tells the native layer only on the RK_HUAWEI channel.
 */
using System;
using UnityEngine;

namespace CalriVex
{
    public class IHateRK : IHateSdk
    {
        public Boolean bIsInitialized;
        public Boolean bIsLoggedIn;
        private String strID;
        private String strToken;
        private LoginDelegate onLogin;

        public IHateRK()
        {
            bIsInitialized = true;
            bIsLoggedIn = false;
        }

        /// <summary>
        /// Separate from InitSdk, which does nothing, so native initialization happens only when
        /// this method is called.
        /// </summary>
        public void Init()
        {
            Platform.GetInstance().CallNativeAPI("InitPlatform", null);
        }

        public override void InitSdk(InitDelegate onInitComplete)
        {
        }

        public override void Login(LoginDelegate onLogin)
        {
            this.onLogin = onLogin;
            Platform.GetInstance().CallNativeAPI("LoginPlatform", null);
        }

        public void OnLoginCallback(String value)
        {
            // Splits on ";", so "abc;xyz" sets ID abc and token xyz. A value with no semicolon
            // marks the user logged out but keeps any earlier ID and token.
            String[] s = value.Split(';');
            if (s.Length >= 2)
            {
                strID = s[0];
                strToken = s[1];
                bIsLoggedIn = true;
                // The callback is optional here, so a callback from the native side without a
                // prior Login still records the ID and token.
                if (onLogin != null)
                {
                    onLogin(null, value);
                }
            }
            else
            {
                DebugUtil.GetInstance().Log("IHateGoogle.OnLoginCallback.str.Length < 2");
                bIsLoggedIn = false;
            }
        }

        public override void Logout()
        {
            bIsLoggedIn = false;
            // Reset empties the ID and token before the native logout, so GetID and GetToken
            // return empty strings from here on.
            Reset();
            if (Platform.GetInstance().ChannelId == (int) PlatformChannelId.RK_HUAWEI)
            {
                Platform.GetInstance().CallNativeAPI("LogoutPlatform", null);
            }
        }

        public override bool IsInitialized()
        {
            return bIsInitialized;
        }

        public override bool IsLoggedIn()
        {
            return bIsLoggedIn;
        }

        public override String GetID()
        {
            return strID;
        }

        public override String GetToken()
        {
            return strToken;
        }

        public void Reset()
        {
            strID = "";
            strToken = "";
        }
    }
}
