/*
 * Drives the Facebook sdk wrapper through its start, a refused login, a login from environment
 * variables and logout; every callback is asserted right after its call returns, so the test
 * relies on each being called synchronously.
 */
using System;
using CalriVex;
using Xunit;

public class SdkTests
{
    [Fact]
    public void FacebookLoginIsRefusedWithoutAnAccountAndSignsInTheSetOne()
    {
        IHateFacebook sdk = new IHateFacebook();
        bool bInit = false;
        sdk.InitSdk(() => bInit = true);
        Assert.True(bInit);
        Assert.True(sdk.IsInitialized());

        string error = null;
        Environment.SetEnvironmentVariable("CALRIVEX_FB_USER", null);
        sdk.Login((e, text) => error = e);
        Assert.False(string.IsNullOrEmpty(error));
        Assert.False(sdk.IsLoggedIn());

        Environment.SetEnvironmentVariable("CALRIVEX_FB_USER", "10001");
        Environment.SetEnvironmentVariable("CALRIVEX_FB_TOKEN", "tok");
        // A non-null marker, so the null asserted below shows the callback ran with no error
        // rather than never ran.
        error = "not called";
        sdk.Login((e, text) => error = e);
        // Cleared before the asserts, so the ID and token checked below must have been kept by the
        // sdk at login.
        Environment.SetEnvironmentVariable("CALRIVEX_FB_USER", null);
        Assert.Null(error);
        Assert.True(sdk.IsLoggedIn());
        Assert.Equal("10001", sdk.GetID());
        Assert.Equal("tok", sdk.GetToken());

        sdk.Logout();
        Assert.False(sdk.IsLoggedIn());
    }
}
