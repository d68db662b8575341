/*
 * Loads the game's static tables and settings from one JSON text asset into a lazily created
 * shared instance, then answers lookups against them. LoadData parses the document with LitJson
 * and hands it to StringDatabase. It copies the init section and several single-object sections
 * into public scalar fields, and turns each array section into either a dictionary keyed by its
 * index column or a list kept in file order. The lookup methods read those collections, either
 * indexing a dictionary by key or walking keys 0 to Count-1. Initialize empties the collections
 * and must run before LoadData is called again on the same instance, because the loader fills the
 * dictionaries with Dictionary.Add.
 */
using System.Collections.Generic;
using LitJson;
using Velrovo;
using Assets.Scripts.Util;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameDataBase
{

    /// <summary>
    /// Holds the single shared instance; it stays null until the first GetInstance call creates it.
    /// </summary>
    private static GameDataBase _itemDataBase = null;

    /// <summary>
    /// Survivor card settings copied from the SurvivorCardDamageData and
    /// SurvivorCardShotDefaultTime sections by LoadData.
    /// </summary>
    public int survivorCardDamageShort;
    public int survivorCardDamageLong;

    public float survivorsShotDefaultTimeShort;
    public float survivorsShotDefaultTimeLong;

    /// <summary>
    /// Reward video and interstitial settings from the init section; they keep their default of 0
    /// until LoadData runs.
    /// </summary>
    public int timePerRewardVideo;
    public int rewardVideoPrice;
    public int rewardVideoFailPrice;
    public int interstitialAdGameCount;

    public int showReviewPopupStageClearIndex;
    public int survivorComposePrice;

    public int startWeaponIndex_1;
    public int startWeaponIndex_2;
    /// <summary>
    /// Comma-split pieces of the init entry startSurvivorIndex, kept as strings; for example "3,7"
    /// becomes "3" and "7".
    /// </summary>
    public string[] startSurvivorIndex;

    public int multiBossHP;
    public int multiBossClearTime;
    public int multiBossDefenseIdleTime;
    public int multiBossDefenseDelayTime;

    public float multi_AI_ShotDelayTime;
    public int multi_AI_ARMinDamage;
    public int multi_AI_ARMaxDamage;
    public int multi_AI_SRMinDamage;
    public int multi_AI_SRMaxDamage;

    /// <summary>
    /// Stage indexes at which modes and menus unlock, read from capitalized keys in the init
    /// section.
    /// </summary>
    public int miniModeUnLockStageIndex;
    public int infinitiModeUnLockStageIndex;
    public int multiUnLockStageIndex;
    public int weaponMenuUnLockStageIndex;
    public int survivorMenuUnLockStageIndex;
    public int shopMenuUnLockStageIndex;

    public int stageBonusGold;
    public float stageBonusInfinitiMagazineTime;
    public int stageBonusHP;

    public int inGameTNTBuyPrice;
    public int inGameTNTBuyUpPrice;

    public int miniGameWeaponIndex_1;
    public int miniGameWeaponIndex_2;
    public int miniGameTime;

    /// <summary>
    /// Each table dictionary is keyed by the row's index column, except survivorComposeDatase,
    /// which is keyed by the row's type cast to int.
    /// </summary>
    public Dictionary<int, StageData> stageDatase = new Dictionary<int, StageData>();
    public Dictionary<int, InfinitiGameData> infinitiGameDatase = new Dictionary<int, InfinitiGameData>();
    public Dictionary<int, MultiGameData> multiGameDatase = new Dictionary<int, MultiGameData>();
    public Dictionary<int, ZombieGroupData> zombieGroupDatase = new Dictionary<int, ZombieGroupData>();
    public Dictionary<int, WeaponData> weaponDatase = new Dictionary<int, WeaponData>();
    public Dictionary<int, WeaponDistanceData> weaponDistanceDatase = new Dictionary<int, WeaponDistanceData>();
    public Dictionary<int, SurvivorComposeData> survivorComposeDatase = new Dictionary<int, SurvivorComposeData>();
    public Dictionary<int, SurvivorGachaData> survivorGachaDatase = new Dictionary<int, SurvivorGachaData>();
    public Dictionary<int, SurvivorCardData> survivorCardDatase = new Dictionary<int, SurvivorCardData>();
    /// <summary>
    /// These three lists split the rows of survivorCardDatase by rarity, in file order; a card of
    /// any other rarity goes only into the dictionary.
    /// </summary>
    public List<SurvivorCardData> survivorCardDatase_Normal = new List<SurvivorCardData>();
    public List<SurvivorCardData> survivorCardDatase_Gold = new List<SurvivorCardData>();
    public List<SurvivorCardData> survivorCardDatase_Ultra = new List<SurvivorCardData>();
    public Dictionary<int, ShopData> shopDatase = new Dictionary<int, ShopData>();
    public Dictionary<int, PackageData> packageDatase = new Dictionary<int, PackageData>();
    public Dictionary<int, EtcShopData> etcShopDatase = new Dictionary<int, EtcShopData>();
    public Dictionary<int, MultiBossData> multiBossDatase = new Dictionary<int, MultiBossData>();
    /// <summary>
    /// Holds the last row of the MiniGameData array; Initialize does not reset it.
    /// </summary>
    public MiniGameData singleMiniData = new MiniGameData();

    /// <summary>
    /// Achievement and leaderboard rows are kept as plain lists in file order, so repeated index
    /// values are kept as separate rows.
    /// </summary>
    public List<AchievementData> achievementDatase = new List<AchievementData>();
    public List<LeaderboardData> leaderboardDatase = new List<LeaderboardData>();

    /// <summary>
    /// Store, promotion and ad-unit strings stay empty until LoadData copies them from the init
    /// section.
    /// </summary>
    public string marketUrl = string.Empty;
    public string moreGameURL = string.Empty;
    public string crossPromotionURL = string.Empty;
    public string admob_Android_Banner = string.Empty;
    public string admob_Android_Interstitial = string.Empty;
    public string admob_Android_Reward = string.Empty;
    public string admob_IOS_Banner = string.Empty;
    public string admob_IOS_Interstitial = string.Empty;
    public string admob_IOS_Reward = string.Empty;
    public string velrovoGameID = string.Empty;
    public string velrovoGameID_URL = string.Empty;

    /// <summary>
    /// Creates the instance on the first call and returns that same object on every later call; the
    /// tables stay empty until LoadData runs on it.
    /// </summary>
    public static GameDataBase GetInstance()
    {
        if (_itemDataBase == null)
            _itemDataBase = new GameDataBase();

        return _itemDataBase;
    }

    /// <summary>
    /// Fills the fields shared by every ItemData from one JSON row. The JSON keys prefab and
    /// limitlevel map to the fields prefName and limitLevel.
    /// </summary>
    private void LoadPubItemData(ItemData itemData, JsonData jsonData)
    {
        itemData.index = (int)jsonData["index"];
        itemData.name = (string)jsonData["name"];
        itemData.prefName = (string)jsonData["prefab"];
        itemData.gold = (int)jsonData["gold"];
        itemData.dia = (int)jsonData["dia"];
        itemData.limitLevel = (int)jsonData["limitlevel"];
    }
    
    /// <summary>
    /// Empties every table dictionary and list so that LoadData can add rows again without
    /// duplicate-key exceptions. Scalar settings, URL strings and singleMiniData are left as they
    /// are until the next load overwrites them.
    /// </summary>
    public void Initialize()
    {
        stageDatase.Clear();
        infinitiGameDatase.Clear();
        multiGameDatase.Clear();
        zombieGroupDatase.Clear();
        weaponDatase.Clear();
        weaponDistanceDatase.Clear();
        survivorComposeDatase.Clear();
        survivorGachaDatase.Clear();
        survivorCardDatase.Clear();
        shopDatase.Clear();
        packageDatase.Clear();
        etcShopDatase.Clear();
        survivorCardDatase_Normal.Clear();
        survivorCardDatase_Gold.Clear();
        survivorCardDatase_Ultra.Clear();
        multiBossDatase.Clear();
        achievementDatase.Clear();
        leaderboardDatase.Clear();
    }

    /// <summary>
    /// Passes the whole parsed document to StringDatabase and only logs the outcome; a failed
    /// result does not stop LoadData from continuing.
    /// </summary>
    public void InitializeStringData(JsonData jsonData)
    {
        if (StringDatabase.Initialize(jsonData))
            Debug.Log("Complete load StringDatabase.");
        else
            Debug.LogError("Faild init StringDatabase.");
    }

	/// <summary>
	/// Reads the bundled data asset, then fills settings and tables in a fixed order. It ends by
	/// initializing SocialManager, which runs only after the achievement and leaderboard lists are
	/// filled. Any row with a missing key or a value of the wrong JSON type throws from LitJson
	/// partway through, which leaves the tables partly filled.
	/// </summary>
	public void LoadData()
	{
        //파일 패스 바뀌면 다시 셋팅해야함!!!
        TextAsset ta = Resources.Load("Data/data") as TextAsset;
        // Resources.Load returns null when no text asset exists at that path, and the cast then
        // yields null, so this line fails before anything is loaded.
        JsonData json = JsonMapper.ToObject(ta.text);

        // String data is set up from the same document before any game table is read.
        InitializeStringData(json);

        JsonData jsonArray = null;
        int dataCount = 0;

        JsonData initData = json["init"];
        marketUrl = (string)initData["googleStoreUrl"];           
        // The Android promotion address from the data gets the device language from
        // Common.GetDeviceLangByAds and a fixed screen parameter appended to it.
        crossPromotionURL = (string)initData["crossPromotionURL_AOS"] + Common.GetDeviceLangByAds() + "&screen=col";
        timePerRewardVideo = (int)initData["timePerRewardVideo"];
        rewardVideoPrice = (int)initData["rewardVideoPrice"];
        rewardVideoFailPrice = (int)initData["rewardVideoFailPrice"];
        interstitialAdGameCount = (int)initData["interstitialAdGameCount"];
        moreGameURL = (string)initData["moreGameURL"];

        admob_Android_Banner = (string)initData["admob_Android_Banner"];
        admob_Android_Interstitial = (string)initData["admob_Android_Interstitial"];
        admob_Android_Reward = (string)initData["admob_Android_Reward"];

        admob_IOS_Banner = (string)initData["admob_IOS_Banner"];
        admob_IOS_Interstitial = (string)initData["admob_IOS_Interstitial"];
        admob_IOS_Reward = (string)initData["admob_IOS_Reward"];

        // The game ID is stored as a number in the data and is kept here as its decimal string.
        velrovoGameID = ((int)initData["velrovoGameID"]).ToString();
        velrovoGameID_URL = (string)initData["velrovoGameID_URL"];
        showReviewPopupStageClearIndex = (int)initData["showReviewPopupStageClearIndex"];
        startWeaponIndex_1 = (int)initData["startWeaponIndex_1"];
        startWeaponIndex_2 = (int)initData["startWeaponIndex_2"];
        // Split keeps every piece as written; "1, 2" gives "1" and " 2" with the space, and an
        // empty string gives one empty piece.
        startSurvivorIndex = ((string)initData["startSurvivorIndex"]).Split(',');
        miniModeUnLockStageIndex = (int)initData["MiniModeUnLockStageIndex"];
        infinitiModeUnLockStageIndex = (int)initData["InfinitiModeUnLockStageIndex"];
        multiUnLockStageIndex = (int)initData["MultiUnLockStageIndex"];
        weaponMenuUnLockStageIndex = (int)initData["WeaponMenuUnLockStageIndex"];
        survivorMenuUnLockStageIndex = (int)initData["SurvivorMenuUnLockStageIndex"];
        shopMenuUnLockStageIndex = (int)initData["ShopMenuUnLockStageIndex"];

        // Each array section is read the same way: create a data object, copy its keys, then add
        // it under its index. A repeated index throws from Dictionary.Add.
        jsonArray = json["StageData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            StageData newData = new StageData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.stageGroup = (int)jsonData["stageGroup"];
            newData.stageName = (string)jsonData["name"];
            newData.stagePrefName = (string)jsonData["prefab"];
            newData.mapSceneName = (string)jsonData["mapname"];
            newData.failRewardGold = (int)jsonData["fail_reward_gold"];
            newData.rewardGold0 = (int)jsonData["reward_gold0"];
            newData.rewardGold1 = (int)jsonData["reward_gold1"];
            newData.rewardGold2 = (int)jsonData["reward_gold2"];
            newData.score0 = (int)jsonData["score0"];
            newData.score1 = (int)jsonData["score1"];
            newData.score2 = (int)jsonData["score2"];
            newData.zombieCount = (int)jsonData["zombieCount"];
            // Dividing by 100f and multiplying back leaves the integer's value as a float, so 250
            // in the data is stored as 250.
            newData.zombieCreateDelayTimeMin = (int)jsonData["zombieCreateDelayTimeMin"] / 100f * 100f;
            newData.zombieCreateDelayTimeMax = (int)jsonData["zombieCreateDelayTimeMax"] / 100f * 100f;
            newData.stagePointLevel = (int)jsonData["stagePointLevel"];
            newData.zombieGroupIndex = (int)jsonData["zombieGroupIndex"];
            // Going through ToString and float.Parse accepts a value written either as a JSON
            // integer or as a decimal, whereas the int casts above accept integers only.
            newData.stagePointScale = float.Parse(jsonData["stagePointScale"].ToString());
            newData.stagePointPoz_X = float.Parse(jsonData["stagePointPoz_X"].ToString());
            newData.stagePointPoz_Y = float.Parse(jsonData["stagePointPoz_Y"].ToString());
            stageDatase.Add(newData.index, newData);
        }

        // Every row overwrites singleMiniData, so only the last row is kept; an empty array leaves
        // the previous value in place.
        jsonArray = json["MiniGameData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            MiniGameData newData = new MiniGameData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.stageName = (string)jsonData["name"];
            newData.stagePrefName = (string)jsonData["prefab"];
            newData.mapSceneName = (string)jsonData["mapname"];
            newData.zombieCount = (int)jsonData["zombieCount"];
            newData.zombieCreateDelayTimeMin = (int)jsonData["zombieCreateDelayTimeMin"] / 100f * 100f;
            newData.zombieCreateDelayTimeMax = (int)jsonData["zombieCreateDelayTimeMax"] / 100f * 100f;
            newData.zombieGroupIndex = (int)jsonData["zombieGroupIndex"];
            singleMiniData = newData;
        }

        // Mini game weapons and duration come from a single object rather than an array.
        miniGameWeaponIndex_1 = (int)json["MiniGameSettingData"]["WeaponIndex_1"];
        miniGameWeaponIndex_2 = (int)json["MiniGameSettingData"]["WeaponIndex_2"];
        miniGameTime = (int)json["MiniGameSettingData"]["GameTime"];
        
        

        jsonArray = json["InfinitiGameData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            InfinitiGameData newData = new InfinitiGameData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.stageName = (string)jsonData["name"];
            newData.stagePrefName = (string)jsonData["prefab"];
            newData.mapSceneName = (string)jsonData["mapname"];
            newData.zombieCount = (int)jsonData["zombieCount"];
            newData.zombieCreateDelayTimeMin = (int)jsonData["zombieCreateDelayTimeMin"] / 100f * 100f;
            newData.zombieCreateDelayTimeMax = (int)jsonData["zombieCreateDelayTimeMax"] / 100f * 100f;
            newData.zombieGroupIndex = (int)jsonData["zombieGroupIndex"];
            infinitiGameDatase.Add(newData.index, newData);
        }

        jsonArray = json["MultiGameData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            MultiGameData newData = new MultiGameData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.stageName = (string)jsonData["name"];
            newData.stagePrefName = (string)jsonData["prefab"];
            newData.mapSceneName = (string)jsonData["mapname"];
            newData.zombieCount = (int)jsonData["zombieCount"];
            newData.zombieCreateDelayTimeMin = (int)jsonData["zombieCreateDelayTimeMin"] / 100f * 100f;
            newData.zombieCreateDelayTimeMax = (int)jsonData["zombieCreateDelayTimeMax"] / 100f * 100f;
            newData.zombieGroupIndex = (int)jsonData["zombieGroupIndex"];
            multiGameDatase.Add(newData.index, newData);
        }

        // Bonus zombie rewards are single values shared by all stages.
        stageBonusGold = (int)json["BonusZombie"]["stageBonusGold"];
        stageBonusInfinitiMagazineTime = float.Parse(json["BonusZombie"]["stageBonusInfinitiMagazineTime"].ToString());
        stageBonusHP = (int)json["BonusZombie"]["stageBonusHP"];

        jsonArray = json["ZombieGroupData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            ZombieGroupData newData = new ZombieGroupData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.groupIndex = (int)jsonData["groupIndex"];
            newData.zombieType = EnumUtil<ZombieType>.Parse((string)jsonData["type"]);
            newData.prefName = (string)jsonData["prefab"];
            newData.dieSoundName = (string)jsonData["dieSoundName"];
            newData.probability = (int)jsonData["probability"];
            zombieGroupDatase.Add(newData.index, newData);
        }

        // Damage ranges for the multiplayer AI; the shot delay accepts a decimal through
        // float.Parse.
        multi_AI_ShotDelayTime = float.Parse(json["MultiAIDamageData"]["ShotDelayTime"].ToString());
        multi_AI_ARMinDamage = (int)json["MultiAIDamageData"]["ARMinDamage"];
        multi_AI_ARMaxDamage = (int)json["MultiAIDamageData"]["ARMaxDamage"];
        multi_AI_SRMinDamage = (int)json["MultiAIDamageData"]["SRMinDamage"];
        multi_AI_SRMaxDamage = (int)json["MultiAIDamageData"]["SRMaxDamage"];

        jsonArray = json["WeaponData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            WeaponData newData = new WeaponData();
            JsonData jsonData = jsonArray[i];
            // Shared ItemData fields are filled first. The lines after it read index, name, gold
            // and dia again and also fill the weapon's own prefab and limitlevel fields.
            LoadPubItemData(newData, jsonData);
            newData.index = (int)jsonData["index"];
            newData.name = (string)jsonData["name"];
            newData.prefab = (string)jsonData["prefab"];
            newData.type = EnumUtil<GunType>.Parse((string)jsonData["type"]);
            newData.distanceGroup = (int)jsonData["distanceGroup"];
            newData.gold = (int)jsonData["gold"];
            newData.dia = (int)jsonData["dia"];
            newData.limitlevel = (int)jsonData["limitlevel"];
            newData.maxDistance = (int)jsonData["maxDistance"];
            newData.shortDistancePer = (int)jsonData["shortDistancePer"];
            newData.mediumDistancePer = (int)jsonData["mediumDistancePer"];
            newData.longDistancePer = (int)jsonData["longDistancePer"];
            // Stat columns are stored in hundredths; for example, a gunDamage of 1500 becomes
            // 15.0.
            newData.gunDamage = (int)jsonData["gunDamage"] / 100f;
            newData.bulletCount = (int)jsonData["bulletCount"];
            newData.shotGunFireBullet = (int)jsonData["shotGunFireBullet"];
            newData.fireSpeed = (int)jsonData["fireSpeed"] / 100f;
            newData.reloadSpeed = (int)jsonData["reloadSpeed"] / 100f;
            newData.reloadAnimSpeed = (int)jsonData["reloadAnimSpeed"] / 100f;
            newData.slidBackWaitTime = (int)jsonData["slidBackWaitTime"] / 100f;
            newData.bounceValueX = (int)jsonData["bounceValueX"] / 100f;
            newData.bounceValueY = (int)jsonData["bounceValueY"] / 100f;
            newData.aimDefaultSize = (int)jsonData["aimDefaultSize"] / 100f;
            newData.bounceAimValue = (int)jsonData["bounceAimValue"] / 100f;
            newData.bounceAimReturnTimeValue = (int)jsonData["bounceAimReturnTimeValue"] / 100f;
            newData.shotSoundName = (string)jsonData["shotSoundName"];
            newData.slidBackSoundName = (string)jsonData["slidBackSoundName"];
            newData.reloadSoundName = (string)jsonData["reloadSoundName"];
            newData.damageDisplayGage = (int)jsonData["damage_Gage"];
            newData.fireRateDisplayGage = (int)jsonData["firerate_Gage"];
            newData.accuracyDisplayGage = (int)jsonData["accuracy_Gage"];
            newData.distanceDisplayGage = (int)jsonData["distance_Gage"];
            // Only the exact value 1 marks a package weapon; any other number counts as false.
            newData.isPackage = ((int)jsonData["isPackage"]) == 1;
            newData.modelPositionX = float.Parse(jsonData["modelPositionX"].ToString());
            newData.modelPositionY = float.Parse(jsonData["modelPositionY"].ToString());
            newData.modelPositionZ = float.Parse(jsonData["modelPositionZ"].ToString());
            newData.modelRotationX = float.Parse(jsonData["modelRotationX"].ToString());
            newData.modelRotationY = float.Parse(jsonData["modelRotationY"].ToString());
            newData.modelRotationZ = float.Parse(jsonData["modelRotationZ"].ToString());
            newData.modelScaleX = float.Parse(jsonData["modelScaleX"].ToString());
            newData.modelScaleY = float.Parse(jsonData["modelScaleY"].ToString()); ;
            newData.modelScaleZ = float.Parse(jsonData["modelScaleZ"].ToString()); ;
            newData.unLockStageIndex = (int)jsonData["unLockStageIndex"];
            newData.disableReloadTime = float.Parse(jsonData["disableReloadTime"].ToString());
            newData.disableReloadCount = (int)jsonData["disableReloadCount"];
            weaponDatase.Add(newData.index, newData);
        }

        // Distance damage groups are keyed by index, which must match the distanceGroup values of
        // weapons, because GetWeaponDistanceDamage looks them up directly.
        jsonArray = json["WeaponDistanceData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            WeaponDistanceData newData = new WeaponDistanceData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.shortDamagePer = (int)jsonData["shortDamagePer"];
            newData.mediumDamagePer = (int)jsonData["mediumDamagePer"];
            newData.longDamagePer = (int)jsonData["longDamagePer"];
            weaponDistanceDatase.Add(newData.index, newData);
        }

        jsonArray = json["ShopData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            ShopData newData = new ShopData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.type = EnumUtil<ShopData.ChargeType>.Parse((string)jsonData["type"]);
            newData.value = (int)jsonData["value"];
            newData.bonus = (int)jsonData["bonus"];
            newData.price = (int)jsonData["price"];
            newData.localPrice = (string)jsonData["localPrice"];
            // Only a show value of exactly 1 makes the entry visible.
            newData.isShow = (int)jsonData["show"] == 1;

            newData.itemId = (string)jsonData["item_id"];
            shopDatase.Add(newData.index, newData);
        }

        // Writes the entire parsed document to the Unity log.
        Debug.Log(json.ToString());
        jsonArray = json["PackageData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            PackageData newData = new PackageData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.goldvalue = (int)jsonData["goldvalue"];
            newData.cashvalue = (int)jsonData["cashvalue"];
            newData.weaponvalue = (int)jsonData["weaponvalue"];
            newData.survivorvalue = (int)jsonData["survivorvalue"];
            newData.tntvalue = (int)jsonData["tntvalue"];
            newData.price = (int)jsonData["price"];
            newData.localPrice = (string)jsonData["localPrice"];
            newData.isShow = (int)jsonData["show"] == 1;
            newData.itemId = (string)jsonData["item_id"];
            newData.purchasePossibleCount = (int)jsonData["purchasePossibleCount"];
            // Unlike the show flag, any nonzero value here counts as true.
            newData.isNonConsume = (int)jsonData["isNonConsume"] != 0;
            packageDatase.Add(newData.index, newData);
        }

        jsonArray = json["EtcShopData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            EtcShopData newData = new EtcShopData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.type = EnumUtil<EtcShopItemType>.Parse((string)jsonData["type"]);
            newData.gold = (int)jsonData["gold"];
            newData.dia = (int)jsonData["dia"];
            newData.count = (int)jsonData["count"];
            etcShopDatase.Add(newData.index, newData);
        }
        // The in-game TNT price and its increase come from one object.
        inGameTNTBuyPrice = (int)json["InGameTNTPriceData"]["inGameTNTBuyPrice"];
        inGameTNTBuyUpPrice = (int)json["InGameTNTPriceData"]["inGameTNTBuyUpPrice"];


        survivorCardDamageShort = (int)json["SurvivorCardDamageData"]["damageShort"];
        survivorCardDamageLong = (int)json["SurvivorCardDamageData"]["damageLong"];

        survivorsShotDefaultTimeShort = float.Parse(json["SurvivorCardShotDefaultTime"]["short"].ToString());
        survivorsShotDefaultTimeLong = float.Parse(json["SurvivorCardShotDefaultTime"]["long"].ToString());

        // The compose price is a single value, separate from the per-type compose rates below.
        survivorComposePrice = (int)json["SurvivorComposePriceData"]["composePrice"];

        jsonArray = json["SurvivorComposeData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            SurvivorComposeData newData = new SurvivorComposeData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.type = EnumUtil<SurvivorComposeDataType>.Parse((string)jsonData["type"]);
            newData.normalPer = (int)jsonData["normalPer"];
            newData.goldPer = (int)jsonData["goldPer"];
            newData.ultraPer = (int)jsonData["ultraPer"];
            // The key is the enum value of the type, not the row index, so two rows with the same
            // type throw on Add.
            survivorComposeDatase.Add((int)newData.type, newData);
        }

        // Gacha rows are keyed by index; GetSurvivorGachaDataPer scans them from key 0 upward, so
        // the row order decides which rate band matches first.
        jsonArray = json["SurvivorGachaData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            SurvivorGachaData newData = new SurvivorGachaData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.rareType = EnumUtil<SurvivorCardRareType>.Parse((string)jsonData["type"]);
            newData.per = (int)jsonData["per"];
            survivorGachaDatase.Add(newData.index, newData);
        }

        jsonArray = json["SurvivorCardData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            SurvivorCardData newData = new SurvivorCardData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.name = (string)jsonData["name"];
            newData.rareType = EnumUtil<SurvivorCardRareType>.Parse((string)jsonData["rareType"]);
            newData.shortPer = (int)jsonData["shortPer"];
            newData.shotMinusTimeShort = float.Parse(jsonData["shotMinusTimeShort"].ToString());
            newData.longPer = (int)jsonData["longPer"];
            newData.shotMinusTimeLong = float.Parse(jsonData["shotMinusTimeLong"].ToString());
            newData.rewardPer = (int)jsonData["rewardPer"];
            newData.isPackage = (int)jsonData["isPackage"] == 1;
            survivorCardDatase.Add(newData.index, newData);

            // Each card also goes into the list for its rarity; rarities other than these three
            // are left out of all lists.
            if (newData.rareType == SurvivorCardRareType.NORMAL)
                survivorCardDatase_Normal.Add(newData);
            else if (newData.rareType == SurvivorCardRareType.GOLD)
                survivorCardDatase_Gold.Add(newData);
            else if (newData.rareType == SurvivorCardRareType.ULTRA)
                survivorCardDatase_Ultra.Add(newData);
        }

        jsonArray = json["MultiBossData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            MultiBossData newData = new MultiBossData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            // Boss rows use capitalized JSON keys, unlike most other sections.
            newData.hp = (int)jsonData["HP"];
            newData.clearTime = (int)jsonData["ClearTime"];
            newData.defenseIdleTime = (int)jsonData["DefenseIdleTime"];
            newData.defenseDelayTime = (int)jsonData["DefenseDelayTime"];
            multiBossDatase.Add(newData.index, newData);
        }

        // Log lines mark the start and end of the achievement and leaderboard sections, so a
        // failure between them shows which section was being read.
        Debug.Log("Load start. (AchievementData)");

        jsonArray = json["AchievementData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            AchievementData newData = new AchievementData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.name = (string)jsonData["name"];
            newData.type = EnumUtil<SocialAchievementType>.Parse((string)jsonData["type"]);
            newData.socialId = (string)jsonData["socialId"];
            newData.iosCode = (string)jsonData["iosCode"];
            newData.aosCode = (string)jsonData["aosCode"];
            newData.completeValue = (int)jsonData["completeValue"];
            achievementDatase.Add(newData);
        }

        Debug.Log("Load complete. (AchievementData)");
        Debug.Log("Load start. (LeaderboardData)");

        jsonArray = json["LeaderboardData"];
        dataCount = jsonArray.Count;
        for (int i = 0; i < dataCount; i++)
        {
            LeaderboardData newData = new LeaderboardData();
            JsonData jsonData = jsonArray[i];
            newData.index = (int)jsonData["index"];
            newData.name = (string)jsonData["name"];
            newData.iosCode = (string)jsonData["iosCode"];
            newData.aosCode = (string)jsonData["aosCode"];
            leaderboardDatase.Add(newData);
        }

        // SocialManager is initialized only after both lists are loaded.
        SocialManager.Instance.Initialize();
        Debug.Log("Load complete. (LeaderboardData)");
        Debug.Log("Load complete. (game data)");
    }

    /// <summary>
    /// Returns null for an index below 0 or at least Count. That bound matches the keys only when
    /// stage indexes run from 0 to Count-1 without gaps; any in-range key that is missing throws
    /// KeyNotFoundException from the dictionary indexer.
    /// </summary>
    public StageData GetStageData(int index)
    {
        if (index < 0 || stageDatase.Count <= index)
            return null;

        if (null == stageDatase[index])
            return null;

        return stageDatase[index];
    }

    /// <summary>
    /// Walks keys 0 to Count-1 and keeps the largest stageGroup; for groups 1, 1, 2 and 3 it
    /// returns 3. With no stages it returns 0, and a missing key in that range throws.
    /// </summary>
    public int GetMaxStageGroupIndex()
    {
        int maxStageGroupIndex = 0;
        for(int i = 0; i<stageDatase.Count; i++)
        {
            if (stageDatase[i].stageGroup > maxStageGroupIndex)
                maxStageGroupIndex = stageDatase[i].stageGroup;
        }

        return maxStageGroupIndex;
    }
    
    /// <summary>
    /// A negative index returns null. Any other index must be a loaded weapon key, because the
    /// dictionary indexer throws for an absent key before the null check runs.
    /// </summary>
    public WeaponData GetWeaponData(int index)
    {
        if (index < 0)
            return null;

        if (null == weaponDatase[index])
            return null;

        return weaponDatase[index];
    }

    /// <summary>
    /// Collects every zombie row of one group by walking keys 0 to Count-1. It returns new copies
    /// holding the six loaded fields, so callers can change them without touching the table. If no
    /// row matches, it returns an empty list.
    /// </summary>
    public List<ZombieGroupData> GetZombieGroupDatas(int groupIndex)
    {
        List<ZombieGroupData> list = new List<ZombieGroupData>();
        for(int i = 0; i< zombieGroupDatase.Count; i++)
        {
            if (zombieGroupDatase[i].groupIndex == groupIndex)
            {
                ZombieGroupData groupData = new ZombieGroupData();
                groupData.index = zombieGroupDatase[i].index;
                groupData.groupIndex = zombieGroupDatase[i].groupIndex;
                groupData.zombieType = zombieGroupDatase[i].zombieType;
                groupData.prefName = zombieGroupDatase[i].prefName;
                groupData.dieSoundName = zombieGroupDatase[i].dieSoundName;
                groupData.probability = zombieGroupDatase[i].probability;
                list.Add(groupData);
            }
        }

        return list;
    }

    /// <summary>
    /// A negative index returns null. Any other index must be a loaded card key, or the dictionary
    /// indexer throws.
    /// </summary>
    public SurvivorCardData GetSurvivorCardData(int index)
    {
        if (index < 0)
            return null;

        if (null == survivorCardDatase[index])
            return null;

        return survivorCardDatase[index];
    }

    /// <summary>
    /// Looks up a gacha row by its index key; a negative index returns null, and an absent key
    /// throws from the dictionary indexer.
    /// </summary>
    public SurvivorGachaData GetSurvivorGachaData(int index)
    {
        if (index < 0)
            return null;

        if (null == survivorGachaDatase[index])
            return null;

        return survivorGachaDatase[index];
    }

    /// <summary>
    /// The Size value counts as no rarity and returns null. Otherwise it returns the first row, in
    /// key order from 0, whose rareType matches, or null if none does.
    /// </summary>
    public SurvivorGachaData GetSurvivorGachaDataType(SurvivorCardRareType type)
    {
        if (type == SurvivorCardRareType.Size)
            return null;

        for(int i = 0; i<survivorGachaDatase.Count; i++)
        {
            if (survivorGachaDatase[i].rareType == type)
                return survivorGachaDatase[i];
        }

        return null;
    }

    /// <summary>
    /// Returns the first row, in key order, whose per is at least the given value. With per values
    /// 70, 95 and 100, a value of 80 skips the first row and returns the second; a value above the
    /// largest per returns null.
    /// </summary>
    public SurvivorGachaData GetSurvivorGachaDataPer(int per)
    {
        for (int i = 0; i < survivorGachaDatase.Count; i++)
        {
            if (survivorGachaDatase[i].per >= per)
                return survivorGachaDatase[i];
        }

        return null;
    }

    /// <summary>
    /// Uses the enum value as the key, matching how LoadData stores compose rows; a type with no
    /// row throws from the dictionary indexer.
    /// </summary>
    public SurvivorComposeData GetSurvivorComposeData(SurvivorComposeDataType type)
    {
        if (null == survivorComposeDatase[(int)type])
            return null;

        return survivorComposeDatase[(int)type];
    }

    /// <summary>
    /// Finds a shop row by store item ID using case-sensitive string equality over keys 0 to
    /// Count-1; it returns null when nothing matches.
    /// </summary>
    public ShopData GetShopDataByItemID(string itemId)
    {
        for(int i = 0; i<shopDatase.Count; i++)
        {
            if (shopDatase[i].itemId == itemId)
                return shopDatase[i];
        }

        return null;
    }

    /// <summary>
    /// Same search as GetShopDataByItemID, over package rows.
    /// </summary>
    public PackageData GetPackageDataByItemID(string itemId)
    {
        for (int i = 0; i < packageDatase.Count; i++)
        {
            if (packageDatase[i].itemId == itemId)
                return packageDatase[i];
        }

        return null;
    }

    /// <summary>
    /// A negative index returns null; any other index must be a loaded boss key, or the dictionary
    /// indexer throws.
    /// </summary>
    public MultiBossData GetMultiBossData(int index)
    {
        if (index < 0)
            return null;

        if (null == multiBossDatase[index])
            return null;

        return multiBossDatase[index];
    }

    /// <summary>
    /// A negative index returns null; any other index must be a loaded etc shop key, or the
    /// dictionary indexer throws.
    /// </summary>
    public EtcShopData GetEtcShopData(int index)
    {
        if (index < 0)
            return null;

        if (null == etcShopDatase[index])
            return null;

        return etcShopDatase[index];
    }

    /// <summary>
    /// Turns a hit distance into a percentage of the weapon's maxDistance and picks a damage rate
    /// from the weapon's distance group. Each band includes its upper bound, and the short band is
    /// tested before the medium band. For example, with maxDistance 50, a distance of 20 gives 40;
    /// with short 30 and medium 60 that falls in the medium band, and a gunDamage of 15 at a
    /// mediumDamagePer of 80 gives 12.
    /// </summary>
    public float GetWeaponDistanceDamage(WeaponData weaponData, float distance)
    {
        float realDamage = 0;
        // With a maxDistance of 0 the percentage becomes infinite or NaN, so both comparisons fail
        // and the long band is used.
        float distancePer = distance * 100 / weaponData.maxDistance;
        // The weapon's distanceGroup must be a loaded key of weaponDistanceDatase, or the
        // dictionary indexer throws.
        WeaponDistanceData groupData = weaponDistanceDatase[weaponData.distanceGroup];

        if (weaponData.shortDistancePer >= distancePer)
        {
            realDamage = groupData.shortDamagePer * weaponData.gunDamage / 100;
        }
        else if (weaponData.mediumDistancePer >= distancePer)
        {
            realDamage = groupData.mediumDamagePer * weaponData.gunDamage / 100;
        }
        else
        {
            realDamage = groupData.longDamagePer * weaponData.gunDamage / 100;
        }

        // The result is rounded to a whole number and never goes below 1, so every hit does at
        // least 1 damage, even when the rate is 0.
        realDamage = Mathf.Round(realDamage);
        if (realDamage < 1)
            realDamage = 1;

        return realDamage;
    }
}
