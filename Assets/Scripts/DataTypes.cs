/*
 * Declares the game's enums and the plain data classes that carry its per-index records: stages,
 * game modes, zombie groups, items and weapons, shop offers, survivor cards, bosses, achievements
 * and leaderboards. The classes have no behaviour beyond ShopData's two computed totals. Most of
 * their numeric and flag fields use CodeStage's anti-cheat obscured types instead of plain int,
 * float and bool. MiniGameData is the shared base for the infinite and multi records, and ItemData
 * is the base for WeaponData.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// An empty component with no members.
/// </summary>
public class DataTypes : MonoBehaviour
{	
}

/// <summary>
/// The sixteen members take the values 0 to 15 in declaration order, so inserting or reordering one
/// changes the number of every member after it.
/// </summary>
public enum LanguageType { English, Korean, Japanese, Chinese_Simplified, Chinese_Traditional, Portuguese, Spanish, Indonesian, French, German, Italian, Russian, Thai, Turkish, Vietnamese, Hindi }

public enum FileType { prefab, json }

/// <summary>
/// Size is not given a value, so it equals the count of the members before it, here 6.
/// </summary>
public enum GamePlayMode { None, GPM_NORAMAL, Single, Mini, Infiniti, Multi, Size }

/// <summary>
/// Size equals 4 here, the count of the lobby types before it.
/// </summary>
public enum SelectedLobbyType { Battle, Weapon, Survivor, Store, Size }

/// <summary>
/// Size equals 3 here, one past the last medal.
/// </summary>
public enum MedalType { Mark_BronzeSkull, Mark_SilverSkull, Mark_GoldSkull, Size }

public enum ItemType { Weapon, Survivor, SurvivorGacha, TNT, HP }

/// <summary>
/// Size equals 2 here.
/// </summary>
public enum RewardType { Gold, Dia, Size }

public enum ZombieType { Zombie_0, Zombie_Boss, Zombie_Tutorial, Zombie_Revival, Zombie_Bomb }

public enum GunType { AR, SR, SG }

public enum EtcShopItemType { SurvivorGacha, TNT, HP }

/// <summary>
/// Size equals 6 here, the count of the six pairings before it.
/// </summary>
public enum SurvivorComposeDataType { Normal_Normal, Normal_Gold, Normal_Ultra, Gold_Gold, Gold_Ultra, Ultra_Ultra, Size }

/// <summary>List items are named by this value, and "0" marks an equipped card.</summary>
public enum SurvivorCardRareType { NORMAL = 1, GOLD = 2, ULTRA = 3, Size }

/// <summary>
/// Size equals 7 here, the count of the achievement kinds before it.
/// </summary>
public enum SocialAchievementType { StageClear, Mark_BronzeSkull, Mark_SilverSkull, Mark_GoldSkull, FirstKill, FirstDamage, SurvivorBuy, Size }

public enum TapType { CURRENT, COMPOSE }

public enum HitType { Head, Body }

/// <summary>
/// The members take the values 0 to 8 by position, so adding or reordering one shifts the numbers
/// of those after it.
/// </summary>
public enum PacketHeader { StartPacket, SendPlayerInfo, LoadingComplete, StartGame, HitBoss, PlayerHit, PlayerScore, EndGame, EmoticonChat }

public enum PopupType { MB_OK, MB_OKCancle }

public enum BGMSound { bgm_mainlobby, bgm_ingame }

public enum MapGimmickType { Bomb, Stop }

public class StageData
{
    public ObscuredInt index, stageGroup, failRewardGold, rewardGold0, rewardGold1, rewardGold2, score0, score1, score2;
    public ObscuredInt zombieCount, stagePointLevel, zombieGroupIndex;
    public string stageName, stagePrefName, mapSceneName;
    public ObscuredFloat zombieCreateDelayTimeMin, zombieCreateDelayTimeMax, stagePointScale, stagePointPoz_X, stagePointPoz_Y;
}

public class MiniGameData
{
    public ObscuredInt index, zombieCount, zombieGroupIndex;
    public string stageName, stagePrefName, mapSceneName;
    public ObscuredFloat zombieCreateDelayTimeMin, zombieCreateDelayTimeMax;
}

/// <summary>
/// Adds no members, so it carries exactly MiniGameData's fields.
/// </summary>
public class InfinitiGameData : MiniGameData { }

/// <summary>
/// Adds no members, so it carries exactly MiniGameData's fields.
/// </summary>
public class MultiGameData : MiniGameData { }

public class ZombieGroupData
{
    public ObscuredInt index, groupIndex, probability;
    public ZombieType zombieType;
    public string prefName, dieSoundName;
}

public class ItemData
{
    public ObscuredInt index, gold, dia, limitLevel;
    public string name, prefName;
}

/// <summary>
/// limitlevel here is a separate field from the inherited limitLevel, because C# names are
/// case-sensitive.
/// </summary>
public class WeaponData : ItemData
{
    public string prefab, shotSoundName, slidBackSoundName, reloadSoundName;
    public GunType type;
    public ObscuredInt distanceGroup, limitlevel, maxDistance, shortDistancePer, mediumDistancePer, longDistancePer;
    public ObscuredInt bulletCount, shotGunFireBullet, damageDisplayGage, fireRateDisplayGage, accuracyDisplayGage, distanceDisplayGage;
    public ObscuredInt unLockStageIndex, disableReloadCount;
    public ObscuredFloat gunDamage, fireSpeed, reloadSpeed, reloadAnimSpeed, slidBackWaitTime, bounceValueX, bounceValueY;
    public ObscuredFloat aimDefaultSize, bounceAimValue, bounceAimReturnTimeValue, disableReloadTime;
    public ObscuredFloat modelPositionX, modelPositionY, modelPositionZ, modelRotationX, modelRotationY, modelRotationZ;
    public ObscuredFloat modelScaleX, modelScaleY, modelScaleZ;
    public ObscuredBool isPackage;
}

public class WeaponDistanceData
{
    public ObscuredInt index, shortDamagePer, mediumDamagePer, longDamagePer;
}

public class ShopData
{
    /// <summary>The charge shop's tabs and buttons are named after these, in this order.</summary>
    public enum ChargeType { _Dia, _Gold }

    public ObscuredInt index, value, bonus, price;
    public ChargeType type;
    public string localPrice, itemId;
    public ObscuredBool isShow;

    /// <summary>bonus is a percentage of value.</summary>
    public ObscuredInt bonusValue { get { return value * bonus / 100; } }
    /// <summary>
    /// With value 100 and bonus 10, bonusValue is 100 × 10 / 100 = 10 and the total is 110. The
    /// division is integer, so a value of 15 with bonus 10 gives a bonus of 1, not 1.5.
    /// </summary>
    public ObscuredInt totalValue { get { return value + bonusValue; } }
}

public class PackageData
{
    public ObscuredInt index, goldvalue, cashvalue, weaponvalue, survivorvalue, tntvalue, price, purchasePossibleCount;
    public string localPrice, itemId;
    public ObscuredBool isShow, isNonConsume;
}

public class EtcShopData
{
    public ObscuredInt index, gold, dia, count;
    public EtcShopItemType type;
}

public class SurvivorComposeData
{
    public ObscuredInt index, normalPer, goldPer, ultraPer;
    public SurvivorComposeDataType type;
}

public class SurvivorGachaData
{
    public ObscuredInt index, per;
    public SurvivorCardRareType rareType;
}

public class SurvivorCardData
{
    public ObscuredInt index, shortPer, longPer, rewardPer;
    public string name;
    public SurvivorCardRareType rareType;
    public ObscuredFloat shotMinusTimeShort, shotMinusTimeLong;
    public ObscuredBool isPackage;
}

public class MultiBossData
{
    public ObscuredInt index, hp, clearTime, defenseIdleTime, defenseDelayTime;
}

public class AchievementData
{
    public ObscuredInt index, completeValue;
    public string name, socialId, iosCode, aosCode;
    public SocialAchievementType type;
}

public class LeaderboardData
{
    public ObscuredInt index;
    public string name, iosCode, aosCode;
}
