/*
 * Bridges Unity to an Android activity that runs in-app billing. A lazily created singleton
 * component forwards purchase, price and recovery requests to the current activity through JNI,
 * and receives results as single-string messages on its lowercase handler methods. Initialize must
 * run first, since its comma-separated item codes fix the order used to match price replies to
 * items. Each handler parses or stores its payload and then raises the matching public event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class VelrovoGoogleIAB : MonoBehaviour {

	/// <summary>
	/// Result codes in the integer form that onSetupFinished and onError parse from their string
	/// payloads.
	/// </summary>
	public static int BILLING_RESPONSE_RESULT_OK                    = 0;
	public static int BILLING_RESPONSE_RESULT_USER_CANCELED         = 1;
	public static int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE   = 3;
	public static int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE      = 4;
	public static int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR       = 5;
	public static int BILLING_RESPONSE_RESULT_ERROR                 = 6;
	public static int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED    = 7;
	public static int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED        = 8;

	/// <summary>
	/// Helper-level codes start at -1000 and count down, so they never collide with the
	/// non-negative billing results above.
	/// </summary>
	public static int IABHELPER_ERROR_BASE                 = -1000;
	public static int IABHELPER_REMOTE_EXCEPTION           = -1001;
	public static int IABHELPER_BAD_RESPONSE               = -1002;
	public static int IABHELPER_VERIFICATION_FAILED        = -1003;
	public static int IABHELPER_SEND_INTENT_FAILED         = -1004;
	public static int IABHELPER_USER_CANCELLED             = -1005;
	public static int IABHELPER_UNKNOWN_PURCHASE_RESPONSE  = -1006;
	public static int IABHELPER_MISSING_TOKEN              = -1007;
	public static int IABHELPER_UNKNOWN_ERROR              = -1008;
	public static int IABHELPER_SUBSCRIPTIONS_NOT_AVAILABLE= -1009;
	public static int IABHELPER_INVALID_CONSUMPTION        = -1010;
	public static int IABHELPER_ERROR_RECOVERY_PURCHASE	   = -1011;


	public static string RESPONSE_CODE          		= "RESPONSE_CODE";
	public static string RESPONSE_GET_SKU_DETAILS_LIST 	= "DETAILS_LIST";
	public static string RESPONSE_BUY_INTENT    		= "BUY_INTENT";
	public static string RESPONSE_INAPP_PURCHASE_DATA   = "INAPP_PURCHASE_DATA";
	public static string RESPONSE_INAPP_SIGNATURE       = "INAPP_DATA_SIGNATURE";
	public static string RESPONSE_INAPP_ITEM_LIST       = "INAPP_PURCHASE_ITEM_LIST";
	public static string RESPONSE_INAPP_PURCHASE_DATA_LIST  = "INAPP_PURCHASE_DATA_LIST";
	public static string RESPONSE_INAPP_SIGNATURE_LIST  = "INAPP_DATA_SIGNATURE_LIST";
	public static string INAPP_CONTINUATION_TOKEN    	= "INAPP_CONTINUATION_TOKEN";

    private static VelrovoGoogleIAB _instance;
    private AndroidJavaClass unityJavaActClass;
	private AndroidJavaObject unityJavaObject;
    private AndroidJavaObject velrovoGoogleJavaObject;
    /// <summary>
    /// Item codes from Initialize, in their listed order; price replies are matched to them by
    /// position.
    /// </summary>
    private string[] skuCodes;

	public string GAME_ID = "0000";
    public string FREE_GAME = "0";
    public string CHARGE_GAME = "1";

    /// <summary>
    /// Each event starts as an empty delegate, so the handlers can invoke it with no subscribers
    /// attached.
    /// </summary>
    public System.Action<string> OnPurchaseStart = delegate { };
	public System.Action<int> OnSetupFinished = delegate { };
	public System.Action<int> OnError = delegate { };
	public System.Action<string> OnPurchaseFinished = delegate { };
	public System.Action<string> OnMessage = delegate { };
	public System.Action<string> OnRecivedSKUPrice = delegate { };
	public System.Action<string> OnRecoveryPurchaseStart = delegate { };
	public System.Action OnInitializedEndSetup = delegate { };
	public System.Action<string> OnRecivedSKUAmountPrice = delegate { };

    /// <summary>
    /// Filled by onRecivedSKUPrice with the raw price string, keyed by item code.
    /// </summary>
    public Dictionary<string, string> itemPrices = new Dictionary<string, string>();
    /// <summary>
    /// Filled by onRecivedSKUAmountPrice with the parsed title, currency and price, keyed by item
    /// code.
    /// </summary>
    public Dictionary<string, ItemDetailData> itemDetailDatase = new Dictionary<string, ItemDetailData>();

	void Awake() {
		// Attaches the main thread to the JVM before this component makes any JNI call.
		AndroidJNI.AttachCurrentThread();
	}

	public static VelrovoGoogleIAB Instance {
        get {
            // Reuses a component already in the scene; only when none exists does it create one,
            // give its object a fixed name and keep it across scene loads.
            if ( _instance == null ) {
                _instance = FindObjectOfType ( typeof ( VelrovoGoogleIAB ) ) as VelrovoGoogleIAB;
				
				if(!_instance) {
					GameObject container = new GameObject();
					container.name = "VelrovoGoogleIAB";
					_instance = container.AddComponent( typeof( VelrovoGoogleIAB ) ) as VelrovoGoogleIAB;
					DontDestroyOnLoad( container );
				}
            }
			
            return _instance;
        }
    }

    private AndroidJavaObject GetVelrovoGoogleJavaObject()
    {
        // The handle is UnityPlayer.currentActivity, fetched once and cached. On that first fetch
        // the activity is also given this GameObject's name, so results can reach the handlers
        // below; renaming the object later is not passed on.
        if (velrovoGoogleJavaObject == null)
        {
            unityJavaActClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			velrovoGoogleJavaObject = unityJavaActClass.GetStatic<AndroidJavaObject>("currentActivity");
			velrovoGoogleJavaObject.Call ("SetEventListenerObjectName", gameObject.name);
        }
        return velrovoGoogleJavaObject;
    }

	/// <summary>
	/// Initializes the SDK. It is called as the first message of the plug-in.
	/// </summary>
	/// <param name="gameID">Game I.</param>
	/// <param name="isFreeGame">If set to <c>true</c> is free game.</param>
	/// <param name="isDebugMode">If set to <c>true</c> is debug mode.</param>
	/// <param name="itemCodes">Item codes.</param>
	/// <param name="nonConsumeitemCodes">Non consumeitem codes.</param>
	/// <param name="isUseVerifySvr">If set to <c>true</c> is verify using our server.</param>
	public void Initialize(int gameID, bool isFreeGame, bool isDebugMode, string itemCodes, string nonConsumeitemCodes, bool isUseVerifySvr) {
        // Splitting keeps empty entries and the listed order, which both price handlers rely on; a
        // null itemCodes throws here before any Java call.
        skuCodes = itemCodes.Split(',');
		GetVelrovoGoogleJavaObject().Call("Initilaize", gameID.ToString(), isFreeGame, isDebugMode, itemCodes, nonConsumeitemCodes, isUseVerifySvr);
	}

    /// <summary>
    /// Checks the recovery purchase.
    /// </summary>
	public void CheckRecoveryPurchase() {
		GetVelrovoGoogleJavaObject().Call("CheckRecoveryPurchase");
	}

	/// <summary>
	/// Purchases the item.
	/// </summary>
	/// <param name="itemCode">Item code.</param>
    public void PurchaseItem(string itemCode) {
		GetVelrovoGoogleJavaObject().Call("PurchaseItem", itemCode);
	}

    /// <summary>
    /// Requests the item pricing informations.
    /// </summary>
    public void RequestItemPrice()
    {
        GetVelrovoGoogleJavaObject().Call("RequestSKUPrices");
    }

	void onRecoveryPurchaseStart( string itemCode ){
		Debug.Log ( "####################################### onRecoveryPurchaseStart > " + itemCode );
		OnRecoveryPurchaseStart ( itemCode );
	}

	void onSetupFinished( string resultCode ){
		// int.Parse throws FormatException if the payload is not a plain integer.
		OnSetupFinished( int.Parse(resultCode) );
	}

    void onRecivedSKUPrice(string skuPricese){
		Debug.Log ( "#######################################" + skuPricese );
		// Expects one '@'-separated entry per item code, in Initialize order. Fewer entries throw
		// IndexOutOfRangeException and extra entries are ignored. A call before Initialize fails
		// because skuCodes is still null.
		string[] priceDatas = skuPricese.Split('@');
        for (int i = 0; i < skuCodes.Length; i++)
        {
            itemPrices[skuCodes[i]] = priceDatas[i];
        }

        OnRecivedSKUPrice(skuPricese);
    }

	void onRecivedSKUAmountPrice(string skuAmountPricese){
		Debug.Log ( "#######################################" + skuAmountPricese );
		string[] priceDatas = skuAmountPricese.Split('@');
		// The payload is the currency first, then a title and price pair per item. The offset goes
		// 1 to 2 to 3, then 3 to 4 to 5, so item 0 reads entries 1 and 2, item 1 reads 3 and 4,
		// and item 2 reads 5 and 6.
		int offset = 1;
		for (int i = 0; i < skuCodes.Length; i++) {
			ItemDetailData itemData = new ItemDetailData();
			itemData.itemId = skuCodes[i];
			itemData.itemTitle = priceDatas[offset];
			itemData.itemCurrency = priceDatas[0];
			// The price arrives as an integer-scaled amount, so "1990000" becomes 1.99;
			// double.Parse uses the current culture.
			itemData.itemPrice = double.Parse(priceDatas[offset + 1])/1000000;
			// Assigning by key overwrites earlier data when an item code is repeated.
			itemDetailDatase[skuCodes[i]] = itemData;
			offset++;
			if (offset % 2 == 0) {
				offset++;
			}
		}

		OnRecivedSKUAmountPrice(skuAmountPricese);
	}

    void onPurchaseStart(string itemCode){
		OnPurchaseStart (itemCode);
	}

	void onError(string errorCode ){
		// Same parsing rule as onSetupFinished; the resulting int is handed on unchanged.
		OnError ( int.Parse(errorCode) );
	}

	/// <summary>
	/// The item id is forwarded as is, without touching itemPrices or itemDetailDatase.
	/// </summary>
	void onPurchaseFinished( string skuID ){
		OnPurchaseFinished( skuID );
    }

	void onMessage( string messageWhat ){
		OnMessage ( messageWhat );
	}
}
