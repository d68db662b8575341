/*
 * Holds the player's persistent progress (currencies, owned weapons and survivors, medals per
 * stage, HP, TNT, tutorial flags and timestamps) in anti-cheat obscured fields, stored as one
 * serialized string under the "Userinfo" key of SecurityPlayerPrefs. LoadData either restores
 * Common.mainUserInfo from that string or, on first run, fills in starting values through Init and
 * saves them. Most mutators change a field and then call SaveData, which serializes
 * Common.mainUserInfo rather than the instance it is called on, so changes persist only when that
 * instance is the shared one. Date fields hold DateTime.ToBinary values, with zero meaning unset.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
public class UserInfo
{
    // 재화
    public ObscuredInt gold = 0;      //대회 재화
    public ObscuredInt cash      = 0;      //과금 재화

    // 보유 무기
    public ObscuredInt[] weapon = new ObscuredInt[Common.maxWeaponCount] ;
    /// <summary>
    /// Both ownership arrays are indexed by item index: weapon holds 0 or 1 after Init and BuyItem
    /// but the purchased count after BuyPackageItem, while survivor counts are only ever increased.
    /// </summary>
    public ObscuredInt[] survivors = new ObscuredInt[Common.maxSurvivorsCount];
    public ObscuredInt[] currentWeapons = new ObscuredInt[2];// 0:소, 1:대
    /// <summary>
    /// Sized from the stage table when the object is constructed, so GameDataBase must already hold
    /// its stage data; LoadData pads saves made when there were fewer stages.
    /// </summary>
    public MedalType[] currentMedalTypes = new MedalType[GameDataBase.GetInstance().stageDatase.Count];

    public ObscuredInt currentStageIndex = 0;
    /// <summary>
    /// Init sets every slot to -1 and an HP purchase in BuyItem sets its slot to 1, so the HP shop
    /// index must stay below 10.
    /// </summary>
    public ObscuredInt[] buyCurrentHPIndex = new ObscuredInt[10];//0 - 체력 업그레이드
    public ObscuredInt currentHP = 0;//보유 체력
    public ObscuredInt currentTNTCount = 0;//보유 TNT
    public ObscuredInt[] currentSurvivors = new ObscuredInt[6];
    public ObscuredString countryCode = "UN";//국적
    public ObscuredLong showRewardVideoTime = 0;
    public ObscuredLong saveDate = 0;
    public ObscuredString userUUID = string.Empty;
    public ObscuredBool[] package = new ObscuredBool[Common.maxWeaponCount];// 패키지 여부
    public ObscuredBool isNoAdPurchased = false;

    public ObscuredBool isClearStageTuto = false; //스테이지 튜토리얼을 마쳤는지의 여부
    public ObscuredBool isClearWeaponChangeTuto = false; //무기교체 튜토리얼을 마쳤는지의 여부
    public ObscuredBool isClearTNTTuto = false; //TNT 튜토리얼을 마쳤는지의 여부
    public ObscuredBool isClearSurvivorTuto = false; //생존자 튜토리얼을 마쳤는지의 여부
    public ObscuredFloat cameraSpeed = 0; //카메라 민감도
    public ObscuredInt infinitiModeBestScore = 0;//이어하다 모드 베스트 점수
    public ObscuredInt multiPlayCount = 0; // 아이템 창 들어 갔다 나왔을때 보상 받기 위한 카운트. 
    public ObscuredBool achievementFirstKill = false;
    public ObscuredBool achievementFirstDamage = false;

    /// <summary>
    /// Builds a first-run profile; the order matters because the starting weapons and survivors are
    /// marked after the loops that zero every slot, and reversing that would wipe them.
    /// </summary>
    private void Init()
    {
        for (int i = 0; i < currentMedalTypes.Length; ++i)
        {
            currentMedalTypes[i] = MedalType.Size;
        }

        for (int i = 0; i < currentSurvivors.Length; ++i)
        {
            currentSurvivors[i] = -1;
        }

        for (int i = 0; i < Common.maxWeaponCount; ++i)
        {
            weapon[i] = 0;
        }

        for (int i = 0; i < buyCurrentHPIndex.Length; ++i)
        {
            buyCurrentHPIndex[i] = -1;
        }

        for (int i = 0; i < Common.maxSurvivorsCount; ++i)
        {
            survivors[i] = 0;
        }

        // Taken from the device when the profile is first created.
        userUUID = PlatformToolsManager.Instance.GetDeviceUUID();

        weapon[GameDataBase.GetInstance().startWeaponIndex_1] = 1;
        weapon[GameDataBase.GetInstance().startWeaponIndex_2] = 1;

        currentWeapons[0] = GameDataBase.GetInstance().startWeaponIndex_1;
        currentWeapons[1] = GameDataBase.GetInstance().startWeaponIndex_2;

        for (int i = 0; i < GameDataBase.GetInstance().startSurvivorIndex.Length; ++i)
        {
            // Starting survivor indices are stored as strings and parsed here; a non-numeric entry
            // throws FormatException and stops Init before it saves.
            survivors[int.Parse(GameDataBase.GetInstance().startSurvivorIndex[i])] = 1;
        }

        currentHP = 100; // INIT 할 때만 초기화 하고 그 후로는 저장 정보를 따라가게 수정.
        currentTNTCount = 3;
        currentStageIndex = 0;

        // Saved at once so the next LoadData finds stored data and skips Init.
        SaveData();
    }

    public void LoadData()
    {
        // An empty string, whether no stored key or an empty value, is treated as a first run.
        string data = SecurityPlayerPrefs.GetString("Userinfo", string.Empty);

        if (data == string.Empty)
        {
            Init();
        }
        else
        {

            // The loaded profile replaces Common.mainUserInfo; the instance LoadData was called on
            // keeps its own values.
            Common.mainUserInfo = Serializer.Deserialize<UserInfo>(data);
            // When the stage table has grown, the medal array is rebuilt at the new length: for a
            // save with 5 medals and 8 stages, entries 0 to 4 are copied, 5 to 7 become
            // MedalType.Size, and the result is saved at once. A saved array that is already long
            // enough is left as is.
            if (Common.mainUserInfo.currentMedalTypes.Length < GameDataBase.GetInstance().stageDatase.Count)
            {
                MedalType[] tempMedalType = new MedalType[GameDataBase.GetInstance().stageDatase.Count];

                for (int i = 0; i < tempMedalType.Length; ++i)
                {
                    if (Common.mainUserInfo.currentMedalTypes.Length > i)
                    {
                        tempMedalType[i] = Common.mainUserInfo.currentMedalTypes[i];
                    }
                    else
                    {
                        tempMedalType[i] = MedalType.Size;
                    }
                }

                Common.mainUserInfo.currentMedalTypes = null;
                Common.mainUserInfo.currentMedalTypes = new MedalType[GameDataBase.GetInstance().stageDatase.Count];
                Common.mainUserInfo.currentMedalTypes = tempMedalType;
                SaveData();
            }
            // A loaded save without a UUID gets one.
            if (Common.mainUserInfo.userUUID == string.Empty)
            {
                Common.mainUserInfo.userUUID = PlatformToolsManager.Instance.GetDeviceUUID();
            }
        }

        Debug.Log("Load complete. (userinfo)");
    }

    public void SaveData()
    {
        string data = Serializer.ObjectToStringSerialize(Common.mainUserInfo);
        SecurityPlayerPrefs.SetString("Userinfo", data);

        Debug.Log("Save complete. (userinfo)");
    }

    /// <summary>
    /// Adds a signed amount, clamps at zero, then saves: with 30 gold, addGold -50 gives -20, which
    /// is stored as 0.
    /// </summary>
    public void SetUserGold(int addGold, string actionLabel)
    {
        gold += addGold;

        if (gold < 0)
        {
            gold = 0;
        }

        SaveData();
    }

    /// <summary>
    /// Same clamp-and-save rule as SetUserGold, applied to cash.
    /// </summary>
    public void SetUserCash(int addCash, string actionLabel)
    {
        cash += addCash;

        if (cash < 0)
        {
            cash = 0;
        }

        SaveData();
    }

    /// <summary>
    /// Grants without charging: a weapon slot is set to count, TNT and survivor counts are
    /// increased by count, an HP grant changes no field, and the profile is saved in every case.
    /// </summary>
    public void BuyPackageItem(ItemType itemTtpe ,int itemIndex, int count)
    {
        if (itemTtpe == ItemType.Weapon)
        {
            WeaponData data = GameDataBase.GetInstance().GetWeaponData(itemIndex);
            weapon[itemIndex] = count;
        }
        else if (itemTtpe == ItemType.TNT)
        {
            currentTNTCount += count;
        }
        else if (itemTtpe == ItemType.Survivor)
        {
            SurvivorCardData data = GameDataBase.GetInstance().GetSurvivorCardData(itemIndex);
            survivors[itemIndex] += count;
        }
        else if (itemTtpe == ItemType.HP)
        {

        }

        SaveData();
    }
    /// <summary>
    /// Maps the system language to a two-letter country code, using KR for any language not listed,
    /// writes it to both this instance and Common.mainUserInfo, and saves.
    /// </summary>
    private void OnChangeCountryCodeDebug()
    {
        switch (Common.GetSystemLanguage())
        {
            case LanguageType.Korean:
                countryCode = "KR";
                Common.mainUserInfo.countryCode = countryCode;
                break;

            case LanguageType.Japanese:
                countryCode = "JP";
                Common.mainUserInfo.countryCode = countryCode;
                break;

            case LanguageType.Chinese_Traditional:
                countryCode = "TW";
                Common.mainUserInfo.countryCode = countryCode;
                break;

            case LanguageType.Spanish:
                countryCode = "ES";
                Common.mainUserInfo.countryCode = countryCode;
                break;

            case LanguageType.Portuguese:
                countryCode = "PT";
                Common.mainUserInfo.countryCode = countryCode;
                break;

            case LanguageType.Indonesian:
                countryCode = "ID";
                Common.mainUserInfo.countryCode = countryCode;
                break;
            case LanguageType.English:
                countryCode = "US";
                Common.mainUserInfo.countryCode = countryCode;
                break;

            default:
                countryCode = "KR";
                Common.mainUserInfo.countryCode = countryCode;
                break;
        }
        SaveData();

    }

    /// <summary>
    /// Only stores the value; it reaches storage at the next SaveData.
    /// </summary>
    public void SetSaveDateTime(System.DateTime setDateTime)
    {
        Common.mainUserInfo.saveDate = setDateTime.ToBinary();
    }

    public System.DateTime GetSaveDateTime()
    {
        // Zero reads as never saved and returns DateTime.MinValue. A local time's binary form is
        // negative.
        if (Common.mainUserInfo.saveDate == 0)
        {
            return System.DateTime.MinValue;
        }
        else
        {
            return System.DateTime.FromBinary(Common.mainUserInfo.saveDate);
        }
    }

    /// <summary>
    /// MainLobbyController._instance is dereferenced directly, so this must run while the lobby
    /// exists; the banner is shown only if it is present and hidden, and the restore button is
    /// refreshed only while the settings panel is open.
    /// </summary>
    public void SetNoAdPurchased()
    {
        isNoAdPurchased = true;

        if (MainLobbyController._instance.noAdBannerBG != null)
        {
            if (MainLobbyController._instance.noAdBannerBG.activeInHierarchy == false)
            {
                MainLobbyController._instance.noAdBannerBG.SetActive(true);
                if (MainLobbyController._instance.settingContainer.gameObject.activeInHierarchy == true)
                {
                    MainLobbyController._instance.settingContainer.UpdateNoAdRestoreButton();
                }
            }
        }

        SaveData();
    }

    /// <summary>
    /// As with SetSaveDateTime, the value stays in memory until the next SaveData.
    /// </summary>
    public void SetShowRewardVideoTime(System.DateTime setDateTime)
    {
        Common.mainUserInfo.showRewardVideoTime = setDateTime.ToBinary();
    }

    /// <summary>
    /// Like GetSaveDateTime: zero means no reward video shown yet.
    /// </summary>
    public System.DateTime GetShowRewardVideoTime()
    {
        if (Common.mainUserInfo.showRewardVideoTime == 0)
        {
            return System.DateTime.MinValue;
        }
        else
        {
            return System.DateTime.FromBinary(Common.mainUserInfo.showRewardVideoTime);
        }
    }

    /// <summary>
    /// Grants the item first, then subtracts its gold price if positive, otherwise its dia price
    /// from cash, without the zero clamp used by SetUserGold and SetUserCash.
    /// </summary>
    public void BuyItem(ItemType itemTtpe, int itemIndex, int count)
    {
        RewardType rewardType = RewardType.Size;
        string flurryLabel = string.Empty;
        int flurryPrice = 0;

        if (itemTtpe == ItemType.Weapon)
        {
            WeaponData data = GameDataBase.GetInstance().GetWeaponData(itemIndex);
            weapon[itemIndex] = 1;

            if (data.gold > 0)
            {
                gold -= data.gold;

                flurryPrice = data.gold;
                rewardType = RewardType.Gold;
            }
            else if (data.dia > 0)
            {
                cash -= data.dia;
                flurryPrice = data.dia;
                rewardType = RewardType.Dia;
            }

            flurryLabel = data.name;
        }
        else if (itemTtpe == ItemType.Survivor)
        {
            // This branch charges nothing and leaves rewardType at Size, so the purchase is logged
            // but not saved here.
            survivors[itemIndex] += count;
            flurryLabel = "AddSurvivor";
        }
        else if (itemTtpe == ItemType.SurvivorGacha)
        {
            EtcShopData etcShopData = GameDataBase.GetInstance().GetEtcShopData(itemIndex);
            // Here count is the survivor index that is incremented, and itemIndex selects the shop
            // entry that sets the price.
            survivors[count] = survivors[count] += 1;

            if (etcShopData.gold > 0)
            {
                gold -= etcShopData.gold;

                flurryPrice = etcShopData.gold;
                rewardType = RewardType.Gold;
                flurryLabel = "SurvivorGacha_Gold";
            }
            else if (etcShopData.dia > 0)
            {
                cash -= etcShopData.dia;
                flurryPrice = etcShopData.dia;
                rewardType = RewardType.Dia;
                flurryLabel = "SurvivorGacha_Dia";
            }
        }
        else if (itemTtpe == ItemType.TNT)
        {
            EtcShopData etcShopData = GameDataBase.GetInstance().GetEtcShopData(itemIndex);
            currentTNTCount += etcShopData.count;

            if (etcShopData.gold > 0)
            {
                gold -= etcShopData.gold;

                flurryPrice = etcShopData.gold;
                rewardType = RewardType.Gold;
                flurryLabel = "BuyTNT_Gold";
            }
            else if (etcShopData.dia > 0)
            {
                cash -= etcShopData.dia;
                flurryPrice = etcShopData.dia;
                rewardType = RewardType.Dia;
                flurryLabel = "BuyTNT_Dia";
            }
        }
        else if (itemTtpe == ItemType.HP)
        {
            EtcShopData etcShopData = GameDataBase.GetInstance().GetEtcShopData(itemIndex);
            currentHP += etcShopData.count;
            // itemIndex serves both as the shop entry and as the buyCurrentHPIndex slot that is
            // marked bought.
            buyCurrentHPIndex[itemIndex] = 1;

            if (etcShopData.gold > 0)
            {
                gold -= etcShopData.gold;

                flurryPrice = etcShopData.gold;
                rewardType = RewardType.Gold;
                flurryLabel = "UpgradeHP_Gold";
            }
            else if (etcShopData.dia > 0)
            {
                cash -= etcShopData.dia;
                flurryPrice = etcShopData.dia;
                rewardType = RewardType.Dia;
                flurryLabel = "UpgradeHP_Dia";
            }
        }

        // Every call is reported, including free ones, which log a price of 0 and the reward type
        // name "Size".
        FacebookManager.Instance.LogAppEventBuyItem(itemTtpe.ToString(), rewardType.ToString(), flurryLabel, flurryPrice);

        // Saves only when a gold or dia price was charged; an entry with both prices at zero also
        // skips the save.
        if (rewardType != RewardType.Size)
        {
            SaveData();
        }
    }
}
