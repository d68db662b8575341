using UnityEngine;

public class PlatformToolsManager : MonoBehaviour {

	private static PlatformToolsManager _instance;

	public static PlatformToolsManager Instance
	{
		get {
			if( _instance == null ) {
				GameObject go = new GameObject("PlatformToolsManager");
				_instance = go.AddComponent<PlatformToolsManager>();
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}

	public string clientVersion = string.Empty;
	public string clientVersionCode = string.Empty;
	public bool isiPhoneXDevice;

	public void Initialize() {
		clientVersion = GetAppBundleVersion();
		clientVersionCode = GetAppBuildCode();
		isiPhoneXDevice = false;
	}

	public string GetAppBundleVersion() {
		return Application.version;
	}

	public string GetAppBuildCode() {
		string result = string.Empty;
		#if UNITY_ANDROID
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext"))
			{
				using (AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager"))
				{
					using( AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", context.Call<string>("getPackageName"), packageManager.GetStatic<int>("GET_ACTIVITIES")) )
					{
						result = packageInfo.Get<int>("versionCode").ToString();
					}
				}
			}
		}
		#endif

		return result;
	}

	public string GetAppBundleIdentifier() {
		string result = string.Empty;
		#if UNITY_ANDROID
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext"))
			{
				using (AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager"))
				{
					using( AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", context.Call<string>("getPackageName"), packageManager.GetStatic<int>("GET_ACTIVITIES")) )
					{
						result = context.Call<string>("getPackageName");
					}
				}
			}
		}
		#endif
		return result;
	}

	public bool IsAppInstalled(string bundleID) {
		AndroidJavaObject launchIntent = null;
		using(AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using(AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				using(AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext")) {
					using(AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager")) {
						try {
							launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage",bundleID);
						} catch (System.Exception e) {
							Debug.Log("exception"+e.Message);
						}

						if(launchIntent == null) {
							return false;
						} else {
							return true;
						}
					}
				}
			}
		}
	}

	public string GetDeviceUUID() {
		string result = string.Empty;
		result = System.Guid.NewGuid().ToString().ToUpper();
		return result;
	}

	public static string GetCurrentLanguage() {
		string result = string.Empty;
		#if UNITY_ANDROID
		using( AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale") ) {
			using (AndroidJavaObject localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault"))
			{
				result = localeObject.Call<string>("toString");
			}
		}
		#endif
		return result;
	}

	public void OpenMoregame() {
		string bundleUrlHeader = string.Empty;

		using( AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer") ) {
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using( AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext") )
				{
					using( AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager"))
					{
						bundleUrlHeader = packageManager.Call<string>("getInstallerPackageName","com.android.vending");

						if( string.IsNullOrEmpty(bundleUrlHeader) ) {
							Application.OpenURL("http://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID");
						} else {
							using( AndroidJavaClass classUri = new AndroidJavaClass("android.net.Uri") )
							{
								using( AndroidJavaObject objUri = classUri.CallStatic<AndroidJavaObject>("parse", "http://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID") )
								{
									using( AndroidJavaObject intentObj = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.android.vending" ) )
									{
										intentObj.Call<AndroidJavaObject>("setAction", "android.intent.action.VIEW"); 
										intentObj.Call<AndroidJavaObject>("addCategory", "android.intent.category.BROWSABLE");
										intentObj.Call<AndroidJavaObject>("setData", objUri); 
										activity.Call("startActivity", intentObj); 
									}
								}
							}
						}
					}
				}
			} 
		}
	}

	public static string GetDeviceModelName() {
		string result = string.Empty;

		return result;
	}

	public string GetGDPRCoumtryCode() {
		string result = "none";
		#if UNITY_IOS || UNITY_IPHONE
		result = FBtools.GetGDPRCountryCode() ? "true" : "false";
		#elif UNITY_ANDROID && !UNITY_EDITOR
		AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject telephonyManager = activity.Call<AndroidJavaObject>("getSystemService", "phone");
		result = telephonyManager.Call<string>("getNetworkCountryIso");
		#endif
		return result;
	}
}
