/*
 * Common contract for login providers: callers start init and login through it and receive results
 * through its two delegates. LoginDelegate carries an error text and a result text; IHateGoogle
 * and IHateRK pass a null error on success.
 */
using System;
using UnityEngine;

namespace CalriVex
{
    public abstract class IHateSdk
    {
        public delegate void InitDelegate();

        public delegate void LoginDelegate(String error, String result);

        public abstract void InitSdk(InitDelegate onInitComplete);

        public abstract void Login(LoginDelegate onLogin);

        public abstract void Logout();

        public abstract bool IsInitialized();

        public abstract bool IsLoggedIn();

        public abstract String GetID();

        public abstract String GetToken();
    }
}
