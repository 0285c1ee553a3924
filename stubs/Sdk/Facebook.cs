// Stand-in for the Facebook SDK (a sign-in service, not rebuilt): Init completes; Login signs in the account
// that the setting CALRIVEX_FB_USER names (its token from CALRIVEX_FB_TOKEN) and otherwise answers with an error.
using System;

namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isGameShown);

    public delegate void FacebookDelegate(FBResult result);

    public class FBResult
    {
        public string Error { get; private set; }
        public string Text { get; private set; }

        public FBResult(string text, string error)
        {
            Text = text;
            Error = error;
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }
        public static string UserId { get; private set; }
        public static string AccessToken { get; private set; }

        /// <summary>
        /// onHideUnity and authResponse are ignored in this stub, whereas the SDK calls onHideUnity
        /// when its own dialogs cover the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void Login(string scope, FacebookDelegate callback)
        {
            string user = Environment.GetEnvironmentVariable("CALRIVEX_FB_USER");
            FBResult result;
            if (string.IsNullOrEmpty(user))
            {
                result = new FBResult("", "login refused: no account signed in");
            }
            else
            {
                IsLoggedIn = true;
                UserId = user;
                AccessToken = Environment.GetEnvironmentVariable("CALRIVEX_FB_TOKEN") ?? "";
                result = new FBResult("{\"user_id\":\"" + UserId + "\",\"access_token\":\"" + AccessToken + "\"}", null);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void Logout()
        {
            IsLoggedIn = false;
            UserId = null;
            AccessToken = null;
        }
    }
}
