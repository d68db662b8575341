/*
 * Checks the game's data tables, language choice, saved profile and survivor totals. Each test
 * starts a fresh launch through Game.Start and then loads every table. The expected numbers depend
 * on the loaded table contents as well as on the code.
 */
using UnityEngine;

public class DataTests
{
    /// <summary>
    /// Runs Initialize again after Game.Start's own call and then LoadData, so each test reads the
    /// tables after a fresh reset.
    /// </summary>
    static GameDataBase Load(string locale = "en_US")
    {
        Game.Start("ActExample", locale);
        GameDataBase data = GameDataBase.GetInstance();
        data.Initialize();
        data.LoadData();
        return data;
    }

    [Fact]
    public void GameDataFillsEveryTableAndItsLookups()
    {
        GameDataBase data = Load();
        Assert.Equal(20, data.stageDatase.Count);
        Assert.Equal(1, data.GetMaxStageGroupIndex());
        Assert.NotEmpty(data.infinitiGameDatase);
        Assert.NotEmpty(data.multiBossDatase);
        Assert.NotEmpty(data.survivorCardDatase_Ultra);
        Assert.Equal(2, data.leaderboardDatase.Count);
        Assert.Equal(60, data.miniGameTime);
        // Twenty stages means indexes 0 to 19, so both 20 and -1 are out of range and give null.
        Assert.Null(data.GetStageData(20));
        Assert.Null(data.GetStageData(-1));

        WeaponData rifle = data.GetWeaponData(0);
        // With this data the rifle does 25 at a distance of 30 and 20 at 31, so 30 is the edge of
        // the first band; at 80 it does 12.
        Assert.Equal(25f, data.GetWeaponDistanceDamage(rifle, 30f));
        Assert.Equal(20f, data.GetWeaponDistanceDamage(rifle, 31f));
        Assert.Equal(12f, data.GetWeaponDistanceDamage(rifle, 80f));
        // Once the long-range percentage is zeroed, the damage at 80 becomes 1, not 0.
        data.weaponDistanceDatase[0].longDamagePer = 0;
        Assert.Equal(1f, data.GetWeaponDistanceDamage(rifle, 80f));

        // A roll of 70 still falls in the NORMAL band and 71 in GOLD; 101 is past every band and
        // gives null.
        Assert.Equal(SurvivorCardRareType.NORMAL, data.GetSurvivorGachaDataPer(70).rareType);
        Assert.Equal(SurvivorCardRareType.GOLD, data.GetSurvivorGachaDataPer(71).rareType);
        Assert.Null(data.GetSurvivorGachaDataPer(101));
        Assert.Equal(1, (int)data.GetShopDataByItemID("dia_550").index);
        Assert.Null(data.GetShopDataByItemID("unknown"));
        Assert.Equal(1, (int)data.GetPackageDataByItemID("package_weapon").index);
        Assert.Null(data.GetPackageDataByItemID("unknown"));
    }

    [Fact]
    public void LanguageComesFromTheSaveOrTheDevice()
    {
        // The first read stores the device language ("Korean") in prefs. From then on the saved
        // value wins, so switching the locale to ja_JP changes nothing.
        Load("ko_KR");
        Assert.Equal(LanguageType.Korean, Common.GetSystemLanguage());
        Assert.Equal("Korean", Prefs.GetString(PrefsKeys.Language, ""));
        DeviceSettings.locale = "ja_JP";
        Assert.Equal(LanguageType.Korean, Common.GetSystemLanguage());
        // A saved name that matches no language falls back to English, and "English" is written
        // back over it.
        Prefs.SetString(PrefsKeys.Language, "Klingon");
        Assert.Equal(LanguageType.English, Common.GetSystemLanguage());
        Assert.Equal("English", Prefs.GetString(PrefsKeys.Language, ""));

        LocalStringDatabase.Initialize(LanguageType.Korean);
        Assert.Equal("로딩 중", LocalStringDatabase.GetString("Intro_Loading1"));
        Assert.Equal("Notice", StringDatabase.GetString("UI_DialogTitleMessage"));
        // A missing key gives the "[STRING]" placeholder rather than an error.
        Assert.Equal("[STRING]", StringDatabase.GetString("NO_SUCH_KEY"));
    }

    [Fact]
    public void FirstRunMakesTheProfileAndLaterRunsLoadIt()
    {
        Load();
        Common.mainUserInfo = new UserInfo();
        Common.mainUserInfo.LoadData();
        UserInfo user = Common.mainUserInfo;
        // A first run on empty saved data creates the starting profile: weapons 0 and 1 owned and
        // equipped, survivor 1 owned, 100 HP, 3 TNT, every medal slot MedalType.Size and survivor
        // slot 0 set to -1.
        Assert.Equal(new[] { 1, 1, 0 }, new[] { (int)user.weapon[0], (int)user.weapon[1], (int)user.weapon[2] });
        Assert.Equal(new[] { 0, 1 }, new[] { (int)user.currentWeapons[0], (int)user.currentWeapons[1] });
        Assert.Equal(1, (int)user.survivors[1]);
        Assert.Equal(100, (int)user.currentHP);
        Assert.Equal(3, (int)user.currentTNTCount);
        Assert.All(user.currentMedalTypes, medal => Assert.Equal(MedalType.Size, medal));
        Assert.Equal(-1, (int)user.currentSurvivors[0]);

        user.SetUserGold(1500, "test");
        // After a change of -20 the cash reads 0.
        user.SetUserCash(-20, "test");
        Assert.Equal(0, (int)user.cash);
        user.currentMedalTypes[3] = MedalType.Mark_SilverSkull;
        user.countryCode = "KR";
        // Buying weapon 2 takes 1000 of the 1500 gold here and sets weapon[2] to 1, as the
        // reloaded profile confirms.
        user.BuyItem(ItemType.Weapon, 2, 1);
        Assert.Equal(500, (int)user.gold);

        // Reload drops the cached dictionary, so the next read parses playerprefs.json again. The
        // second LoadData therefore sees only what reached the file, and the unchanged userUUID
        // shows the profile was read back rather than made anew.
        PlayerPrefs.Reload();
        Common.mainUserInfo = new UserInfo();
        Common.mainUserInfo.LoadData();
        UserInfo loaded = Common.mainUserInfo;
        Assert.NotSame(user, loaded);
        Assert.Equal(500, (int)loaded.gold);
        Assert.Equal(1, (int)loaded.weapon[2]);
        Assert.Equal(MedalType.Mark_SilverSkull, loaded.currentMedalTypes[3]);
        Assert.Equal("KR", (string)loaded.countryCode);
        Assert.Equal((string)user.userUUID, (string)loaded.userUUID);
    }

    [Fact]
    public void EquippedSurvivorsAddUp()
    {
        GameDataBase data = Load();
        Common.mainUserInfo = new UserInfo();
        Common.mainUserInfo.LoadData();
        // Equips survivor 0 in slot 0 and survivor 5 in slot 2; the totals below are their
        // combined bonuses, with the time values compared to 4 decimal places.
        Common.mainUserInfo.currentSurvivors[0] = 0;
        Common.mainUserInfo.currentSurvivors[2] = 5;
        GameManager.Instance.SetTotalUserCurrentSurvivorsData();
        Assert.Equal(45f, GameManager.Instance.totalSurvivorsShortPer);
        Assert.Equal(35f, GameManager.Instance.totalSurvivorsLongPer);
        Assert.Equal(25f, GameManager.Instance.totalSurvivorsRewardPer);
        Assert.Equal(3f - 0.5f, GameManager.Instance.totalSurvivorsMinusTimeShort, 4);
        Assert.Equal(5f - 0.5f, GameManager.Instance.totalSurvivorsMinusTimeLong, 4);
    }
}
