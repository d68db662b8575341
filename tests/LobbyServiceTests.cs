/*
 * Drives the lobby's ad, cross-promotion, more-games and social menus by tapping objects with
 * Game.Tap and advancing the simulated clock with Engine.Run. Each test then checks the user's
 * balances, the popups and the last URL given to Application.OpenURL. Ad outcomes are steered
 * through the MobileAds flags closeEarly and noFill. HTTP content exists only inside a Server
 * block, so what a lobby visit fetches depends on whether that visit starts inside one.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class LobbyServiceTests
{
    /// <summary>
    /// One promotion, whose id becomes the market link that is checked when the banner is tapped.
    /// </summary>
    const string CrossPromotion = "{\"notilistcnt\": 1, \"notilist\": [{\"id\": \"com.example.other\", \"url\": \"http://127.0.0.1:18080/banner\"}]}";

    /// <summary>
    /// Builds a JSON array of count games, each with its own package name and image URL, so no two
    /// entries are alike.
    /// </summary>
    static string MoreGames(int count)
    {
        string[] games = new string[count];
        for (int i = 0; i < count; i++)
            games[i] = "{\"package\": \"com.example.game" + i + "\", \"image\": \"http://127.0.0.1:18080/game" + i + ".png\"}";
        return "[" + string.Join(",", games) + "]";
    }

    [Fact]
    public void RewardVideoPaysCashThenWaitsItsTime()
    {
        MainLobbyController lobby = Game.ToLobby();
        Assert.NotNull(Game.Find("Lobby/freeCoinButton"));
        Assert.Equal("Watch a video for 10 Dia", Game.Text("Lobby/freeCoinButton/FreeCoinDescLabel"));
        Game.Tap("Lobby", "ShowRewardedVideoAd");
        // Within one simulated second the reward arrives: 10 cash, a Reward popup, and the
        // free-coin button replaced by the mini-game button.
        Engine.Run(1f);
        Assert.Equal(10, (int)Common.mainUserInfo.cash);
        Assert.Equal("Reward", Game.Text("PopupDialog/titleLabel"));
        Assert.Null(Game.Find("Lobby/freeCoinButton"));
        Assert.NotNull(Game.Find("Lobby/miniGameButton"));
        // The countdown follows the real clock, so the label may read anything from 09:50 to
        // 10:00, depending on how long the run took.
        Assert.Matches("^(09:5[0-9]|10:00)$", Game.Text("Lobby/rewardVideoRemainTimeLabel"));

        // Moving the last show ten minutes into the past ends the wait, and one short step brings
        // the button back.
        Common.mainUserInfo.SetShowRewardVideoTime(DateTime.UtcNow.AddMinutes(-10));
        Engine.Run(0.1f);
        Assert.NotNull(Game.Find("Lobby/freeCoinButton"));
        Assert.Null(Game.Find("Lobby/rewardVideoRemainTimeLabel"));
    }

    [Fact]
    public void RewardVideoThatFailsPaysGoldAndOneClosedEarlyNothing()
    {
        Game.ToLobby();
        // closeEarly is set before the tap and noFill just after it, so this first video pays
        // neither cash nor gold and leaves no loading panel.
        MobileAds.closeEarly = true;
        Game.Tap("Lobby", "ShowRewardedVideoAd");
        MobileAds.noFill = true;
        Engine.Run(2f);
        Assert.Equal(0, (int)Common.mainUserInfo.cash);
        Assert.Equal(0, (int)Common.mainUserInfo.gold);
        Assert.Null(Game.Find("Lobby/loadingTopPanel"));

        Game.Tap("Lobby", "ShowRewardedVideoAd");
        // With no fill, the second tap ends within seven seconds in a "No video" popup and 100
        // gold.
        Engine.Run(7f);
        Assert.Equal(100, (int)Common.mainUserInfo.gold);
        Assert.Equal("No video", Game.Text("PopupDialog/titleLabel"));

        DeviceSettings.online = false;
        Game.Tap("PopupDialog", "OnClickOK");
        Game.Tap("Lobby", "ShowRewardedVideoAd");
        // Offline, the tap is refused at once with the network message, with no Engine.Run needed.
        Assert.Equal("Unable to connect to the network.", Game.Text("PopupDialog/messageLabel"));
    }

    [Fact]
    public void ARewardVideoThatLoadsLateLeavesTheNextShowItsFullWait()
    {
        Game.ToLobby();
        MobileAds.noFill = true;
        RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), "reward-android");
        Game.Tap("Lobby", "ShowRewardedVideoAd");
        Engine.Run(3f);
        MobileAds.noFill = false;
        // The first load fails for lack of fill. This one load does fill while the tap is waiting,
        // and it pays the usual 10 cash within two seconds.
        RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), "reward-android");
        MobileAds.noFill = true;
        Engine.Run(2f);
        Assert.Equal(10, (int)Common.mainUserInfo.cash);

        Common.mainUserInfo.SetShowRewardVideoTime(DateTime.UtcNow.AddMinutes(-10));
        Game.Tap("PopupDialog", "OnClickOK");
        Engine.Run(0.1f);
        Game.Tap("Lobby", "ShowRewardedVideoAd");
        Engine.Run(4f);
        // After the reset, the tap with no fill has paid nothing at 4 seconds and 100 gold by 6,
        // so the late load earlier does not shorten this wait.
        Assert.Equal(0, (int)Common.mainUserInfo.gold);
        Engine.Run(2f);
        Assert.Equal(100, (int)Common.mainUserInfo.gold);
    }

    [Fact]
    public void InterstitialMutesUntilClosedAndNoAdStopsAds()
    {
        Game.ToLobby();
        bool closed = false;
        AdMobMediationManager.Instance.ShowInterstitial(() => closed = true);
        Assert.False(SoundManager.Instance.IsPlayBGM());
        // Background music is off while the interstitial shows and back on once it closes, within
        // 0.6 seconds. Another interstitial is loaded afterwards.
        Engine.Run(0.6f);
        Assert.True(closed);
        Assert.True(SoundManager.Instance.IsPlayBGM());
        Assert.True(AdMobMediationManager.Instance.isLoadedInterstitial);

        // After the no-ad purchase, noAdBannerBG appears and a load request starts no interstitial
        // at all.
        Common.mainUserInfo.SetNoAdPurchased();
        Assert.NotNull(Game.Find("Lobby/noAdBannerBG"));
        AdMobMediationManager.Instance.DestroyBanner();
        AdMobMediationManager.Instance.LoadBanner();
        AdMobMediationManager.Instance.LoadInterstitial();
        Assert.False(AdMobMediationManager.Instance.isLoadedInterstitial);
        Assert.False(AdMobMediationManager.Instance.isInterstitialLoading);
    }

    [Fact]
    public void CrossPromotionBannerShowsOnALaterVisit()
    {
        using (new Server(("/crosspromotion.json", CrossPromotion), ("/banner.png", "PNG")))
        {
            Game.ToLobby();
            // On a first visit no banner appears even though the promotion is served. Setting
            // ReviewPopupShowCount to 1 and relaunching with the same saved data makes it show.
            Assert.Null(Game.Find("Lobby/crossPromotionBannerPanel"));
            Prefs.SetInt(PrefsKeys.ReviewPopupShowCount, 1);
            Game.ToLobby(keepData: true);
            Assert.NotNull(Game.Find("Lobby/crossPromotionBannerPanel"));
            Game.Tap("Lobby", "OnClickCrossPromotionBanner");
            // Tapping opens the market page for the promoted id and removes the banner.
            Assert.Equal("market://details?id=com.example.other", Application.lastOpenedURL);
            Assert.Null(Game.Find("Lobby/crossPromotionBannerPanel"));
        }
        // With the server gone nothing is fetched, and no banner appears.
        Game.ToLobby(keepData: true);
        Assert.Null(Game.Find("Lobby/crossPromotionBannerPanel"));

        // Malformed lists, one with no notilist and one with a numeric package, must not stop the
        // intro from reaching the lobby.
        using (new Server(("/crosspromotion.json", "{\"notilistcnt\": 1}"), ("/moregames.json", "[{\"package\": 1}]")))
            Game.ToLobby();
        Assert.Equal("Lobby", UnityEngine.SceneManagement.SceneManager.activeScene);
    }

    [Fact]
    public void MoreGamesListsUpToTwelveDistinctGames()
    {
        using (new Server(("/moregames.json", MoreGames(15))))
        {
            Game.ToLobby();
            // All 15 fetched entries are kept, and opening the popup leaves the list whole, yet
            // only 12 items are built.
            Assert.Equal(15, MoreGameManager.Instance.moreGamePackages.Count);
            Game.Tap("Lobby", "OnClickMoreGame");
            Engine.Run(0.1f);
            Assert.Equal(15, MoreGameManager.Instance.moreGamePackages.Count);
        }
        MoreGameContainer popup = UnityEngine.Object.FindObjectOfType<MoreGameContainer>();
        MoreGameItemContainer[] items = popup.itemGrid.GetComponentsInChildren<MoreGameItemContainer>();
        Assert.Equal(12, items.Length);
        const string item = "Lobby/CenterAnchor/MoreGameContainer(Clone)/itemGrid/moreGameItemContainerPrefab(Clone)";
        // The indexes [0] and [1] pick the first two item clones of the same name; they must open
        // different store pages.
        Game.Tap(item + "[0]", "OnClickItem");
        string first = Application.lastOpenedURL;
        Game.Tap(item + "[1]", "OnClickItem");
        Assert.StartsWith("market://details?id=com.example.game", Application.lastOpenedURL);
        Assert.NotEqual(first, Application.lastOpenedURL);
        popup.OnClose();
        // One step must pass before FindObjectOfType stops finding the closed popup.
        Engine.Step();
        Assert.Null(UnityEngine.Object.FindObjectOfType<MoreGameContainer>());

        Game.Tap("Lobby", "OnClickMoreGame");
        Engine.Run(0.1f);
        // Outside the server block, the button opens the developer page instead of the popup.
        Assert.StartsWith("http://play.google.com/store/apps/dev", Application.lastOpenedURL);

        using (new Server(("/moregames.json", MoreGames(15))))
        {
            Game.Start("Intro");
            // Game.Start sets online back to true, so offline has to be set after it and before
            // the intro runs. The list then stays empty.
            DeviceSettings.online = false;
            Engine.Run(11f);
            Assert.Empty(MoreGameManager.Instance.moreGamePackages);
        }
    }

    [Fact]
    public void SocialMenusSignInFirstAndSaveToTheCloud()
    {
        Game.ToLobby();
        Assert.NotEqual(UM_ConnectionState.CONNECTED, UM_GameServiceManager.Instance.ConnectionSate);
        // Opening the leaderboard while signed out shows the loading panel and signs in first. By
        // 0.1 seconds later the connection is made and the panel is gone.
        Game.Tap("Lobby", "OnShowLeaderboard");
        Assert.NotNull(Game.Find("Lobby/loadingTopPanel"));
        Engine.Run(0.1f);
        Assert.Equal(UM_ConnectionState.CONNECTED, UM_GameServiceManager.Instance.ConnectionSate);
        Assert.Null(Game.Find("Lobby/loadingTopPanel"));

        Game.Tap("Lobby", "OnGameCloudSave");
        // The cloud save waits for the popup's OK, then shows the panel until the data is stored
        // under "UserInfo".
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.NotNull(Game.Find("Lobby/loadingTopPanel"));
        Engine.Run(0.1f);
        Assert.Null(Game.Find("Lobby/loadingTopPanel"));
        Assert.True(UM_GameServiceManager.Instance.savedGames.ContainsKey("UserInfo"));

        Common.mainUserInfo.achievementFirstKill = true;
        Common.mainUserInfo.currentStageIndex = 1;
        Common.mainUserInfo.infinitiModeBestScore = 777;
        // The first kill and stage index 1 unlock achievement_0 and achievement_5. The
        // infinite-mode best of 777 goes to the EndlessBestScore board.
        SocialManager.Instance.UpdateAchievementDatas();
        SocialManager.Instance.UpdateLeaderBoard(GamePlayMode.Infiniti);
        Assert.Equal(new[] { "achievement_0", "achievement_5" }, UM_GameServiceManager.Instance.unlockedAchievements);
        Assert.Equal(777, UM_GameServiceManager.Instance.scores["EndlessBestScore"]);

        DeviceSettings.online = false;
        // Offline, the achievement menu shows only the network message.
        Game.Tap("Lobby", "OnShowAchievement");
        Assert.Equal("Unable to connect to the network.", Game.Text("PopupDialog/messageLabel"));
    }
}
