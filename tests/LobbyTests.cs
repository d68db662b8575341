/*
 * Starts the game from the Intro scene or directly in the lobby, then checks start-up per locale,
 * the back key, menu locks, view switching and settings. Engine.Run advances scene time so the
 * intro's timed stages can be seen one after another: version label, rating and consent screens,
 * then loading. Game.ToLobby's keepData chooses whether saved user info survives a reload. Prefs
 * are read with a default opposite to the expected value, so each check proves the key was
 * written.
 */
using UnityEngine;

public class LobbyTests
{
    [Fact]
    public void IntroLoadsEverythingAndOpensTheLobby()
    {
        // Version and version code are joined into the label as VER.1.2.3 45.
        DeviceSettings.version = "1.2.3";
        DeviceSettings.versionCode = 45;
        Game.Start("Intro");
        Engine.Run(1f);
        Assert.Equal("VER.1.2.3 45", Game.Text("Intro/versionLabel"));
        Assert.True(Game.Find("Intro/introUIGroup") != null);
        // At 2.2 s the intro group is gone and loading has started. The rating texture is absent
        // here, unlike in the ko_KR start.
        Engine.Run(1.2f);
        Assert.True(Game.Find("Intro/introUIGroup") == null);
        Assert.True(Game.Find("Intro/gameRatingTexture") == null);
        Assert.StartsWith("Loading", Game.Text("Intro/loadingLabel"));
        // Eight more seconds reach the lobby: the intro is gone and all 20 stage records are
        // loaded.
        Engine.Run(8f);
        MainLobbyController lobby = MainLobbyController._instance;
        Assert.NotNull(lobby);
        Assert.True(Game.Find("Intro") == null);
        Assert.Equal(20, GameDataBase.GetInstance().stageDatase.Count);
        // Gold and cash set through the user info setters survive a keepData reload and are shown
        // with thousands separators.
        Common.mainUserInfo.SetUserGold(12345, "test");
        Common.mainUserInfo.SetUserCash(1000, "test");

        Game.ToLobby(keepData: true);
        Assert.Equal("12,345", Game.Text("Lobby/goldLabel"));
        Assert.Equal("1,000", Game.Text("Lobby/cashLabel"));
    }

    [Fact]
    public void KoreanPlayersConsentBeforeLoading()
    {
        // Under ko_KR the rating texture and a consent dialog appear by 2.5 s. Accepting only the
        // top part leaves the dialog open, and loading reaches the lobby only after the bottom
        // part is accepted too.
        Game.Start("Intro", "ko_KR");
        Engine.Run(2.5f);
        Assert.True(Game.Find("Intro/gameRatingTexture") != null);
        Assert.True(Game.Find("Intro/applyTextDialog") != null);
        Game.Tap("Intro", "OnApplyPrivateTop");
        Engine.Run(3f);
        Assert.True(Game.Find("Intro/applyTextDialog") != null);
        Game.Tap("Intro", "OnApplyPrivateBottom");
        Engine.Run(9f);
        Assert.NotNull(Game.Find("Lobby"));
    }

    [Fact]
    public void EuropeanPlayersAgreeToGdprFirst()
    {
        // Under de_DE the GDPR consent object appears within 6 s. Agreeing lets loading reach the
        // lobby and marks the player as in a GDPR country.
        Game.Start("Intro", "de_DE");
        Engine.Run(6f);
        Assert.NotNull(Game.Find("Intro/gdprController/gdprConsentObject"));
        Game.Tap("Intro/gdprController", "OnClickAgree");
        Engine.Run(9f);
        Assert.NotNull(Game.Find("Lobby"));
        Assert.True(Common.isGDPRCountry);
    }

    [Fact]
    public void BackKeyAsksToQuitAndClosesTheTopViewFirst()
    {
        Game.Start("Intro", "ko_KR");
        Engine.Run(2.5f);
        // Escape on the intro opens the quit popup with its Korean title, and Cancel removes it on
        // the next frame.
        Input.Press(KeyCode.Escape);
        Engine.Step();
        Assert.Equal("종료", Game.Text("PopupDialog/titleLabel"));
        Game.Tap("PopupDialog", "OnClickCancel");
        Engine.Step();
        Assert.Null(Game.Find("PopupDialog"));

        Game.ToLobby();
        Game.Tap("Lobby", "OnClickSetting");
        Game.Tap("Lobby/settingContainer", "OnClickLanguage");
        // In the lobby each Escape closes only the topmost layer: first the language list, then
        // the settings. The next Escape opens the quit popup, and one more dismisses it while the
        // lobby stays.
        Input.Press(KeyCode.Escape);
        Engine.Step();
        Assert.Null(Game.Find("Lobby/settingContainer/languageTypeSelect"));
        Assert.NotNull(Game.Find("Lobby/settingContainer"));
        Input.Press(KeyCode.Escape);
        Engine.Step();
        Assert.Null(Game.Find("Lobby/settingContainer"));
        Input.Press(KeyCode.Escape);
        Engine.Step();
        Assert.Equal("Quit", Game.Text("PopupDialog/titleLabel"));
        Input.Press(KeyCode.Escape);
        Engine.Step();
        Assert.Null(Game.Find("PopupDialog"));
        Assert.NotNull(Game.Find("Lobby"));
    }

    [Fact]
    public void LobbyMenusOpenOneViewAtATimeOnceUnlocked()
    {
        // At stage index 0 the Weapon menu shows its unlock label, and the battle view is the one
        // open.
        MainLobbyController lobby = Game.ToLobby();
        Assert.Equal("Stage 1", Game.Text("Lobby/lockMenuWeapon/UnLockStageLabel"));
        Assert.NotNull(Game.Find("Lobby/battleViewContainer"));
        // Selecting Weapon replaces the battle view and moves the select line to the Weapon
        // button.
        Game.Tap("Lobby", "SelectedMainLobbyButton", "Lobby/Buttons/Weapon");
        Assert.NotNull(Game.Find("Lobby/weaponViewContainer"));
        Assert.Null(Game.Find("Lobby/battleViewContainer"));
        Assert.NotNull(Game.Find("Lobby/Buttons/Weapon/SelectLine"));
        Assert.Null(Game.Find("Lobby/Buttons/Battle/SelectLine"));
        // After the weapon view is hidden by hand, tapping the already selected Weapon button
        // leaves it hidden. Survivor then opens its own view while the weapon view stays closed.
        lobby.weaponViewContainer.gameObject.SetActive(false);
        Game.Tap("Lobby", "SelectedMainLobbyButton", "Lobby/Buttons/Weapon");
        Assert.Null(Game.Find("Lobby/weaponViewContainer"));
        Game.Tap("Lobby", "SelectedMainLobbyButton", "Lobby/Buttons/Survivor");
        Assert.NotNull(Game.Find("Lobby/survivorsViewContainer"));
        Assert.Null(Game.Find("Lobby/weaponViewContainer"));

        // The stage is set again after the reload without kept data and then saved. The keepData
        // reload then reads stage index 2, and the Weapon and Survivor locks are gone.
        Common.mainUserInfo.currentStageIndex = 2;
        Game.ToLobby(keepData: false);
        Common.mainUserInfo.currentStageIndex = 2;
        Common.mainUserInfo.SaveData();
        Game.ToLobby(keepData: true);
        Assert.Null(Game.Find("Lobby/lockMenuWeapon"));
        Assert.Null(Game.Find("Lobby/lockMenuSurvivor"));
    }

    [Fact]
    public void SettingsSwitchSoundAndLanguage()
    {
        Game.ToLobby();
        Game.Tap("Lobby", "OnClickSetting");
        // BGM plays on entry, and each toggle switches the sound state and writes its pref.
        Assert.True(SoundManager.Instance.IsPlayBGM());
        Game.Tap("Lobby/settingContainer", "OnClickBGM");
        Game.Tap("Lobby/settingContainer", "OnClickSFX");
        Assert.False(SoundManager.Instance.IsPlayBGM());
        Assert.False(SoundManager.Instance.IsEnableSFX());
        Assert.False(Prefs.GetBoolean(PrefsKeys.SettingBGM, true));
        Game.Tap("Lobby/settingContainer", "OnClickBGM");
        Assert.True(SoundManager.Instance.IsPlayBGM());
        Assert.True(Prefs.GetBoolean(PrefsKeys.SettingBGM, false));

        Game.Tap("Lobby/settingContainer", "OnClickLanguage");
        // Choosing Korean stores the Language pref and switches the localized strings at once, so
        // the loading text comes back in Korean.
        Game.Tap("Lobby/settingContainer", "OnSelectLanguage", "Lobby/settingContainer/languageTypeSelect/Korean");
        Assert.Equal("Korean", Prefs.GetString(PrefsKeys.Language, ""));
        Assert.Equal("로딩 중", LocalStringDatabase.GetString("Intro_Loading1"));
        Game.Tap("Lobby/settingContainer", "OnClickCloseSetting");
        Assert.Null(Game.Find("Lobby/settingContainer"));
    }

    [Fact]
    public void BattleModesShowTheirLocks()
    {
        Game.ToLobby();
        // At stage index 0 the three battle modes show stages 3, 5 and 7 as their unlock labels.
        Assert.Equal("Stage 3", Game.Text("Lobby/battleViewContainer/lockObject_mini/UnLockStageLabel"));
        Assert.Equal("Stage 5", Game.Text("Lobby/battleViewContainer/lockObject_infiniti/UnLockStageLabel"));
        Assert.Equal("Stage 7", Game.Text("Lobby/battleViewContainer/lockObject_multi/UnLockStageLabel"));
        // Stage index 5 is set and the battle view reopened by way of Store. The mini and infiniti
        // locks are then gone while multi stays locked.
        Common.mainUserInfo.currentStageIndex = 5;
        Game.Tap("Lobby", "SelectedMainLobbyButton", "Lobby/Buttons/Store");
        Game.Tap("Lobby", "SelectedMainLobbyButton", "Lobby/Buttons/Battle");
        Assert.Null(Game.Find("Lobby/battleViewContainer/lockObject_mini"));
        Assert.Null(Game.Find("Lobby/battleViewContainer/lockObject_infiniti"));
        Assert.NotNull(Game.Find("Lobby/battleViewContainer/lockObject_multi"));
    }
}
