/*
 * Tests the platform layer, the store, the timed object components and the lobby cross banner by
 * driving the game through the Game and Engine helpers. Each test starts the game, steps or runs
 * engine time, and then checks component fields, UI text or the last opened URL. Make builds bare
 * components for the timer test.
 */
using System;
using UnityEngine;

public class PlatformTests
{
    /// <summary>
    /// Creates a new GameObject named after T, adds T to it and applies the optional setup inside
    /// the callback given to Engine.Build. The local is captured by the lambda, so the returned
    /// value is only non-null if Build has run the callback by the time it returns.
    /// </summary>
    static T Make<T>(Action<T> setup = null) where T : MonoBehaviour
    {
        T component = null;
        Engine.Build(() =>
        {
            component = new GameObject(typeof(T).Name).AddComponent<T>();
            if (setup != null) setup(component);
        });
        return component;
    }

    [Fact]
    public void PlatformToolsAnswerFromTheDevice()
    {
        Game.Start("ActExample", "ko_KR");
        DeviceSettings.version = "2.3.4";
        DeviceSettings.versionCode = 57;
        PlatformToolsManager.Instance.Initialize();
        Assert.Equal("2.3.4", PlatformToolsManager.Instance.clientVersion);
        Assert.Equal("57", PlatformToolsManager.Instance.clientVersionCode);
        Assert.Equal("ko_KR", PlatformToolsManager.GetCurrentLanguage());
        // With the language set to "ko_KR", the GDPR country code is expected to be "kr".
        Assert.Equal("kr", PlatformToolsManager.Instance.GetGDPRCoumtryCode());
        Assert.False(PlatformToolsManager.Instance.IsAppInstalled("com.other.game"));
        PlatformToolsManager.Instance.OpenMoregame();
        Assert.StartsWith("http://play.google.com/store/apps/dev?id=", Application.lastOpenedURL);
    }

    [Fact]
    public void StoreGetsPricesAndAnswersPurchasesUnpaid()
    {
        Game.Start("ActExample");
        VelrovoGoogleIAB store = VelrovoGoogleIAB.Instance;
        int error = 0, setup = -1;
        store.OnError = code => error = code;
        store.OnSetupFinished = code => setup = code;
        // Only OnSetupFinished is checked after the first Step; a code of 0 is expected.
        store.Initialize(1001, true, false, "dia_100,dia_550", "", false);
        Engine.Step();
        Assert.Equal(0, setup);
        store.RequestItemPrice();
        Engine.Step();
        Assert.Equal(new[] { "dia_100", "dia_550" }, store.itemPrices.Keys);
        store.PurchaseItem("dia_100");
        Assert.Equal(0, error);
        Engine.Step();
        // The purchase reports no error when called, and the billing-unavailable code arrives
        // through OnError only after the next Step.
        Assert.Equal(VelrovoGoogleIAB.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE, error);
        // The asserts expect 1990000 to come out as an itemPrice of 1.99 and 2990000 as 2.99, each
        // compared to six decimal places. The titles come from the fields that follow each product
        // marker.
        store.SendMessage("onRecivedSKUAmountPrice", "USD@A@1990000@B@2990000");
        Assert.Equal(1.99, store.itemDetailDatase["dia_100"].itemPrice, 6);
        Assert.Equal(2.99, store.itemDetailDatase["dia_550"].itemPrice, 6);
        Assert.Equal("B", store.itemDetailDatase["dia_550"].itemTitle);
    }

    [Fact]
    public void TimedObjectsHideOrGoAfterTheirDelay()
    {
        Game.Start("ActExample");
        AutoDeactive deactive = Make<AutoDeactive>(c => c.delayTime = 1f);
        AutoDeactive never = Make<AutoDeactive>(c => c.delayTime = 0f);
        AudoDelayDeactive delayed = Make<AudoDelayDeactive>(c => c.lifeTime = 1f);
        AutoDestroyObject destroyed = Make<AutoDestroyObject>(c => c.delayTime = 1f);
        // Timeline: 0.5 s, a Reset on the delayed object, then 0.4 s (0.9 s total) with everything
        // still present. At 1.1 s, the 1 s deactivator and destroyer have acted, but the delayed
        // one has only counted 0.6 s since its Reset. At 1.6 s it has counted 1.1 s and is hidden
        // too.
        Engine.Run(0.5f);
        delayed.Reset();
        Engine.Run(0.4f);
        Assert.True(deactive.gameObject.activeSelf && delayed.gameObject.activeSelf && destroyed != null);
        Engine.Run(0.2f);
        Assert.False(deactive.gameObject.activeSelf);
        Assert.True(delayed.gameObject.activeSelf);
        // Unity's overloaded == returns true for a destroyed component, so this checks that the
        // object has been destroyed.
        Assert.True(destroyed == null);
        Engine.Run(0.5f);
        Assert.False(delayed.gameObject.activeSelf);
        Engine.Run(2f);
        // A delayTime of 0 is expected to leave the object active even after 3.6 s.
        Assert.True(never.gameObject.activeSelf);
    }

    [Fact]
    public void CrossBannerInTheLobbyCyclesThroughItsGames()
    {
        Game.ToLobby();
        const string banner = "Lobby/crossBannertopRightAnchor/CrossMainBanner";
        Assert.Equal("cross_banner_icon_1", Game.Find(banner + "/icon").GetComponent<UISprite>().spriteName);
        Assert.Equal("SLING SHOT", Game.Text(banner + "/titleLabel_1"));
        Assert.Equal("CHAMPIONSHIP", Game.Text(banner + "/titleLabel_2"));
        // Each tap moves to the next game, wrapping from 3 back to 1. The new icon must not appear
        // within 0.4 s and must be shown by 0.6 s.
        foreach (int expected in new[] { 2, 3, 1 })
        {
            Game.Tap(banner, "UpdateCrossMainBanner");
            Engine.Run(0.4f);
            Assert.NotEqual("cross_banner_icon_" + expected, Game.Find(banner + "/icon").GetComponent<UISprite>().spriteName);
            Engine.Run(0.2f);
            Assert.Equal("cross_banner_icon_" + expected, Game.Find(banner + "/icon").GetComponent<UISprite>().spriteName);
        }
        Game.Tap(banner, "OnClickBanner");
        Assert.Equal("market://details?id=YOUR_ANDROID_PACKAGE_ID_2", Application.lastOpenedURL);
    }
}
