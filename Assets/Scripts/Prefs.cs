/*
 * A thin layer over PlayerPrefs. Every setter saves to disk at once, and every getter returns the
 * given default when the key has never been set.
 */
using UnityEngine;

/// <summary>
/// The game's settings over PlayerPrefs; a bool is kept as 1 or 0.
/// </summary>
public static class Prefs
{
    public static bool init = false;

    public static void Initialize()
    {
        init = true;
    }

    public static bool GetBoolean(string key, bool defaultValue)
    {
        // Only a stored 1 reads as true, so a stored 2 gives false. The default is mapped to 1 or
        // 0 before the lookup.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetBoolean(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }
}

/// <summary>
/// Each key's string is the name it is saved under, so changing a string makes the game lose that
/// saved setting.
/// </summary>
public static class PrefsKeys
{
    public const string Language = "Language";
    public const string ApplyPrivate = "ApplyPrivate";
    public const string is_GDPR_EU_Country = "is_GDPR_EU_Country";
    public const string isFirstPlay = "isFirstPlay";
    public const string ReviewPopupShowCount = "ReviewPopupShowCount";
    public const string PackageTodayNoShow = "PackageTodayNoShow";
    public const string SettingBGM = "SettingBGM";
    public const string SettingSFX = "SettingSFX";
}
