/*
 * Tracks a Google login carried out by native code. Login stores the callback and asks the
 * platform layer to start, and the result comes back as text through OnLoginCallback. The object
 * reports itself initialized from construction, so InitSdk has nothing to do.
 */
using System;
using UnityEngine;

namespace CalriVex
{
    public class IHateGoogle : IHateSdk
    {
        public Boolean bIsInitialized;
        public Boolean bIsLoggedIn;
        private String strID;
        private String strToken;
        private LoginDelegate onLogin;

        public IHateGoogle()
        {
            bIsInitialized = true;
            bIsLoggedIn = false;
        }

        public override void InitSdk(InitDelegate onInitComplete)
        {
        }

        public override void Login(LoginDelegate onLogin)
        {
            this.onLogin = onLogin;
            Platform.GetInstance().CallNativeAPI("LoginGoogle", null);
        }

        public void OnLoginCallback(String value)
        {
            Cleanup();
            // The value must be "id,token": for "abc,xyz" the ID is abc and the token is xyz, and
            // any further comma fields are ignored. Cleanup runs first, so a value without a comma
            // leaves both empty and the login flag unchanged.
            String[] s = value.Split(',');
            if (s.Length >= 2)
            {
                strID = s[0];
                strToken = s[1];
                bIsLoggedIn = true;
                onLogin(null, value);
            }
            else
            {
                DebugUtil.GetInstance().Log("IHateGoogle.OnLoginCallback.str.Length < 2");
            }
        }

        public override void Logout()
        {
            // Only clears the flag. The stored ID and token remain until the next callback.
            bIsLoggedIn = false;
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

        public void Cleanup()
        {
            strID = "";
            strToken = "";
        }
    }
}
