/*
 * Adapts the Facebook Unity SDK to the IHateSdk interface. Init, login, logout and the status
 * queries call the static FB API directly. The stored callbacks are relayed when the SDK reports
 * back.
 */
using System;
using Facebook;

namespace CalriVex
{
    public class IHateFacebook : IHateSdk
    {
        private InitDelegate onInitComplete;
        private LoginDelegate onLogin;

        public override void InitSdk(InitDelegate onInitComplete)
        {
            // If the SDK is already initialized, nothing happens and onInitComplete is never
            // called, so callers also need to check IsInitialized.
            if (!FB.IsInitialized)
            {
                this.onInitComplete = onInitComplete;
                FB.Init(OnInitComplete, OnHideUnity, null);
            }
        }

        void OnInitComplete()
        {
            if (onInitComplete != null)
                onInitComplete();
        }

        void OnHideUnity(bool isGameShown)
        {
            UnityEngine.Debug.Log("Is game showing? " + isGameShown);
        }

        /// <summary>
        /// The callback is stored first, but FB.Login runs only when the SDK is initialized and not
        /// yet logged in. In the other two cases the attempt is only logged and onLogin is not
        /// called.
        /// </summary>
        public override void Login(LoginDelegate onLogin)
        {
            this.onLogin = onLogin;
            if (FB.IsInitialized && !FB.IsLoggedIn)
            {
                FB.Login("email,publish_actions", OnLogin);
            }
            else if (FB.IsLoggedIn)
            {
                DebugUtil.GetInstance().Log("already login...");
            }
            else
            {
                DebugUtil.GetInstance().Log("init is false");
            }
        }

        void OnLogin(FBResult result)
        {
            DebugUtil.GetInstance().Log(result.Text);

            // Passes the SDK's error text and raw result text straight to the stored callback.
            onLogin(result.Error, result.Text);
        }

        public override void Logout()
        {
            FB.Logout();
        }

        public override bool IsInitialized()
        {
            return FB.IsInitialized;
        }

        public override bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        public override String GetID()
        {
            return FB.UserId;
        }

        public override String GetToken()
        {
            return FB.AccessToken;
        }
    }
}
