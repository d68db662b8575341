/*
 * Holds game-wide static state and helpers: tuning values, current mode data, cached lookups of
 * scene objects, path builders, resource loading through a pool dictionary, language detection and
 * country-code resolution. ResourceLoad returns the pooled object for a path when the pool holds
 * one, otherwise it uses Resources.Load; ReleaseObjectPool destroys and clears every pooled entry.
 * The language comes from saved prefs, falling back to the device language, which is then saved.
 * For the country code, GetGDPRCountryCode can set userCountryCode first; GetCountryCode then
 * copies it into mainUserInfo or asks UM_Location asynchronously, and OnLocaleLoaded stores the
 * answer.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using SA.Common.Pattern;
using UnityEngine;

public class Common : MonoBehaviour
{
    public static UserInfo mainUserInfo;

    private static InGameController _inGameController;

    private static Camera _mainCamera;

    private static Camera _mainUICamera;

    private static GameObject _attachTargetObject;

    /// <summary>
    /// Keyed by the same resource path string that is passed to ResourceLoad and ResourceUnload.
    /// </summary>
    private static Dictionary<string, UnityEngine.Object> _objectPool = new Dictionary<string, UnityEngine.Object>();

    public const string PatchFileTypeName = "";

    public const string GUIPrefabsDatapath = "Prefabs/GUI/";

    public static UserInfo[] rivalUserInfo = new UserInfo[] { new UserInfo(), new UserInfo(), new UserInfo() };

    public static bool[] isSaveMultiRivalUserInfo = new bool[3];

    public static float headShotIncValue = 4f;

    public static float heartShotIncValue = 2f;

    public static float contiComboLimitTime = 5f;

    public static int[] multiPrize = new int[] { 1000, 10000, 100000, 1000000, 5000000 };

    public static float[] multiPrizeRentalFee = new float[] { 0f, 0.02f, 0.05f, 0.05f, 0.05f };

    public static int[] stageContinueCashValue = new int[3] { 3, 5, 7 };

    public static int stageContinueAddBullet = 2;

    public static float apearBonusTargetPer = 12f;

    public static float apearCashTargetPer = 20f;

    public static float defaultZoomUIMeter = 50f;

    public static float defaultZoomValue = 7f;

    public static float maxZoomItemValue = 4f;

    public static float defaultFlyBulletSpeed = 100f;

    public static float reloadDefaultSpeed = 1f;

    public static float flyAdjustValue = 3f;

    public static float windPowerAdjustValue = 0.0015f;

    public static int maxWeaponCount = 20;

    public static int maxSurvivorsCount = 450;

    public static int maxSingleModeCount = 32;

    public static StageData nowStageData = null;

    public static MiniGameData miniGameData = null;

    public static InfinitiGameData infinitiGameData = null;

    public static MultiGameData multiGameData = null;

    public static int randomShowPackageProbability = 10;

    public static string userCountryCode = "none";

    public static int multiEasyLimitCoin = 30000;

    public static int multiNomalLimitCoin = 300000;

    public static int stageClearBonusCoinReward = 2;

    public static int showStageClearBonusCoinRewardButton = 29;

    public static int LoadingWaitingTime = 20;

    public static string gdprCountryCode = "none";

    public static bool isGDPRCountry = false;

    private static readonly string SECRET_KEY = "<SECRET_KEY>";

    /// <summary>
    /// Cached after the first lookup; Unity's null check also treats a destroyed object as null, so
    /// a cached reference lost on scene change is looked up again. GameObject.Find sees only active
    /// objects, and if none is named InGameController the GetComponent call throws.
    /// </summary>
    public static InGameController InGameController
	{
		get
		{
			if (null == _inGameController)
			{
				_inGameController = GameObject.Find("InGameController").GetComponent<InGameController>();
			}
			return _inGameController;
		}
	}

	public static Camera MainCamera
	{
		get
		{
			if (null == _mainCamera)
			{
				_mainCamera = GameObject.Find("PlayerCamera").GetComponent<Camera>();
			}
			return _mainCamera;
		}
	}

	public static Camera MainUICamera
	{
		get
		{
			if (null == _mainUICamera)
			{
				_mainUICamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UIMainCamera"));
			}
			return _mainUICamera;
		}
	}

	public static GameObject AttachTargetObject
	{
		get
		{
			if (null == _attachTargetObject)
			{
				_attachTargetObject = GameObject.Find("ObjectAttachGroups");
			}
			return _attachTargetObject;
		}
	}

	public static string PatchFileFullPathFromDisk
	{
		get
		{
			return Application.persistentDataPath + "/attachments";
		}
	}

	public static string PrePatchFileFullPathFromDisk
	{
		get
		{
			return "preattachments";
		}
	}

	public static string PatchAttachmentsFullPath
	{
		get
		{
			return Application.dataPath + "/../Attachments/android/";
		}
	}

	public static string ResourceAssetbundleFullPath
	{
		get
		{
			return Application.dataPath + "/Resource_Assetbundle/";
		}
	}

	/// <summary>
	/// A path counts as encrypted unless it contains one of the four folder fragments:
	/// ".../Prefabs/a" gives false and ".../Data/a" gives true. IndexOf matches substrings, so
	/// "/Soundsfx" also counts as "/Sounds".
	/// </summary>
	public static bool IsEncryptDir(string pathFullName)
	{
		if (pathFullName.IndexOf("/Graphics") != -1 || pathFullName.IndexOf("/Sounds") != -1 || pathFullName.IndexOf("/Prefabs") != -1 || pathFullName.IndexOf("/Movie") != -1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Destroys every pooled object before clearing, so references held elsewhere to those objects
	/// become destroyed objects.
	/// </summary>
	public static void ReleaseObjectPool()
	{
		foreach (KeyValuePair<string, UnityEngine.Object> item in _objectPool)
		{
			UnityEngine.Object.Destroy(item.Value);
		}
		UnityEngine.Debug.Log("Release ObjectPool (" + _objectPool.Count + ")");
		_objectPool.Clear();
	}

	/// <summary>
	/// Removes the entry only when it holds a non-null object and does not destroy that object; an
	/// entry whose value is null stays in the dictionary.
	/// </summary>
	public static void ResourceUnload(string filePath)
	{
		UnityEngine.Object pooledObject = null;
		if (_objectPool.ContainsKey(filePath))
		{
			pooledObject = _objectPool[filePath];
		}
		if (null == pooledObject)
		{
			return;
		}
		_objectPool.Remove(filePath);
		filePath = null;
	}

	/// <summary>
	/// Tries the pool first and falls back to Resources.Load; this method does not add the loaded
	/// object to the pool, and it returns null when neither source has the path.
	/// </summary>
	public static UnityEngine.Object ResourceLoad(string filePath, FileType fileTypeforLoadEditor = FileType.prefab, bool isPool = true)
	{
		UnityEngine.Object loadedObject = null;
		if (_objectPool.ContainsKey(filePath))
		{
			loadedObject = _objectPool[filePath];
		}
		if (null == loadedObject)
		{
			loadedObject = Resources.Load(filePath);
		}
		return loadedObject;
	}

	/// <summary>
	/// A saved name that fails to parse is overwritten with English; with nothing saved, the device
	/// language is detected and saved, so later calls read prefs instead.
	/// </summary>
	public static LanguageType GetSystemLanguage()
	{
		string savedLanguage = Prefs.GetString(PrefsKeys.Language, string.Empty);
		LanguageType result = LanguageType.English;
		if (!string.IsNullOrEmpty(savedLanguage))
		{
			try
			{
				result = Assets.Scripts.Util.EnumUtil<LanguageType>.Parse(savedLanguage);
			}
			catch (Exception)
			{
				Prefs.SetString(PrefsKeys.Language, LanguageType.English.ToString());
				result = LanguageType.English;
			}
		}
		else
		{
			result = GetDeviceLang();
			Prefs.SetString(PrefsKeys.Language, result.ToString());
		}
		return result;
	}

	/// <summary>
	/// Prefixes are checked in order and the first match wins: "zh-CN" or "zh_CN" gives simplified
	/// Chinese, any other "zh" such as "zh-TW" gives traditional, "in_ID" also maps to Indonesian,
	/// and anything unmatched gives English.
	/// </summary>
	public static LanguageType GetDeviceLang()
	{
		LanguageType result = LanguageType.English;
		string currentLanguage = PlatformToolsManager.GetCurrentLanguage();
		UnityEngine.Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>> GetDeviceLang : " + currentLanguage);
		if (currentLanguage.StartsWith("en"))
		{
			result = LanguageType.English;
		}
		else if (currentLanguage.StartsWith("ko"))
		{
			result = LanguageType.Korean;
		}
		else if (currentLanguage.StartsWith("ja"))
		{
			result = LanguageType.Japanese;
		}
		else if(currentLanguage.StartsWith("zh"))
        {
			if(currentLanguage.StartsWith("zh-CN") || currentLanguage.StartsWith("zh_CN"))
            {
				result = LanguageType.Chinese_Simplified;
			}
            else
            {
				result = LanguageType.Chinese_Traditional;
			}
		}
		else if(currentLanguage.StartsWith("pt"))
		{
			result = LanguageType.Portuguese;
		}
		else if(currentLanguage.StartsWith("es"))
		{
			result = LanguageType.Spanish;
		}
		else if(currentLanguage.StartsWith("id") || currentLanguage.StartsWith("in_ID"))
		{
			result = LanguageType.Indonesian;
		}
		else if(currentLanguage.StartsWith("fr"))
		{
			result = LanguageType.French;
		}
		else if(currentLanguage.StartsWith("de"))
		{
			result = LanguageType.German;
		}
		else if(currentLanguage.StartsWith("it"))
		{
			result = LanguageType.Italian;
		}
		else if(currentLanguage.StartsWith("ru"))
		{
			result = LanguageType.Russian;
		}
		else if(currentLanguage.StartsWith("th"))
		{
			result = LanguageType.Thai;
		}
		else if(currentLanguage.StartsWith("tr"))
		{
			result = LanguageType.Turkish;
		}
		else if(currentLanguage.StartsWith("vi"))
		{
			result = LanguageType.Vietnamese;
		}
		else if(currentLanguage.StartsWith("hi"))
		{
			result = LanguageType.Hindi;
		}
		else
		{
			result = LanguageType.English;
		}
		UnityEngine.Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>> GetDeviceLang : " + result.ToString());
		return result;
	}

	/// <summary>
	/// Uses the same prefix order as GetDeviceLang but returns short codes, for example "vi" gives
	/// "vn" and "hi" gives "in"; an unmatched language gives "es".
	/// </summary>
	public static string GetDeviceLangByAds()
	{
		string result = "us";
		string currentLanguage = PlatformToolsManager.GetCurrentLanguage();
		UnityEngine.Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>> GetDeviceLangByAds : " + currentLanguage);
		if (currentLanguage.StartsWith("en"))
		{
			result = "us";
		}
		else if (currentLanguage.StartsWith("ko"))
        {
			result = "kr";
		}
		else if (currentLanguage.StartsWith("ja"))
        {
			result = "jp";
		}
		else if(currentLanguage.StartsWith("zh"))
        {
			if(currentLanguage.StartsWith("zh-CN") || currentLanguage.StartsWith("zh_CN"))
            {
				result = "cn";
			}
            else
            {
				result = "tw";
			}
        }
		else if(currentLanguage.StartsWith("pt"))
        {
			result = "pt";
		}
		else if(currentLanguage.StartsWith("es"))
        {
			result = "es";
		}
		else if(currentLanguage.StartsWith("id") || currentLanguage.StartsWith("in_ID"))
        {
			result = "id";
		}
		else if(currentLanguage.StartsWith("fr"))
        {
			result = "fr";
		}
		else if (currentLanguage.StartsWith("de"))
        {
			result = "de";
		}
		else if(currentLanguage.StartsWith("it"))
        {
			result = "it";
		}
		else if(currentLanguage.StartsWith("ru"))
        {
			result = "ru";
		}
		else if(currentLanguage.StartsWith("th"))
        {
			result = "th";
		}
		else if(currentLanguage.StartsWith("tr"))
        {
			result = "tr";
		}
		else if(currentLanguage.StartsWith("vi"))
        {
			result = "vn";
		}
		else if(currentLanguage.StartsWith("hi"))
        {
			result = "in";
		}
		else
		{
			result = "es";
		}
		UnityEngine.Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>> GetDeviceLangByAds : " + result);
		return result;
	}

	/// <summary>
	/// Three cases: no code yet with location available starts an async lookup; no code and no
	/// location service sets "UN"; an existing code is copied into mainUserInfo.
	/// </summary>
	public static void GetCountryCode()
	{
		if (Singleton<UM_Location>.Instance != null && userCountryCode == "none")
		{
			// The handler is attached before GetLocale so an answer arriving during the call is
			// still caught.
			UM_Location.OnLocaleLoaded += Common.OnLocaleLoaded;

			Singleton<UM_Location>.Instance.GetLocale();
		}
		else if (Singleton<UM_Location>.Instance == null && userCountryCode == "none")
		{
			userCountryCode = "UN";
			Common.mainUserInfo.countryCode = (ObscuredString)userCountryCode;
		}
		else if (userCountryCode != "none")
		{
			Common.mainUserInfo.countryCode = (ObscuredString)userCountryCode;
		}
	}

	public static void OnLocaleLoaded(UM_LocaleInfo locale)
	{
		// Detaching first makes the handler run once per request. The handler only sets
		// userCountryCode; mainUserInfo is updated on a later GetCountryCode call.
		UM_Location.OnLocaleLoaded -= Common.OnLocaleLoaded;
		if (locale == null || string.IsNullOrEmpty(locale.CountryCode))
		{
			userCountryCode = "UN";
		}
		else if (locale.CountryCode == string.Empty)
		{
			userCountryCode = "UN";
		}
		else
		{
			userCountryCode = locale.CountryCode;
		}
	}

	/// <summary>
	/// A "none" or empty GDPR code leaves userCountryCode as "none", so the next GetCountryCode
	/// falls through to the location lookup.
	/// </summary>
	public static void GetGDPRCountryCode()
	{
		gdprCountryCode = PlatformToolsManager.Instance.GetGDPRCoumtryCode();
		if (gdprCountryCode == "none" || gdprCountryCode == string.Empty || gdprCountryCode == string.Empty)
		{
			userCountryCode = "none";
		}
		else
		{
			userCountryCode = gdprCountryCode;
		}
	}
}
