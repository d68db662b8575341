/*
 * Runs the package shop panel: it decides whether to show itself, lists every shown package the
 * user does not yet own, and runs a purchase from click to reward. OnPurchase stores the package
 * in purchasePackageData, StartPurchase hands three callbacks to the purchase manager, and exactly
 * one of them runs afterwards. On success the contents are granted, and when connected, the result
 * waits for a cloud save that ends in EndCloudSave. Whether the lobby holds a packageShopContainer
 * reference decides whether this object is hidden or destroyed on close and whether the lobby's
 * loading panel is used.
 */
using UnityEngine;

public class PackageShopContainer : MonoBehaviour {

	public UIGrid itemGrid;
	public UIScrollView scrollView;

	public PackageData purchasePackageData;

	public GameObject eventListenerObject;
	public string listenerFuncName;

	bool isFromShop = false;

	public GameObject purchaseInfoObj;

	public GameObject todayNoShow;
	public GameObject todayNoShowCheck;

	public void PackageShopInitialize(bool isFromShop = false, bool isDirect = false) {

		this.isFromShop = isFromShop;

		// Nothing is shown on the player's first play.
		if (Prefs.GetBoolean(PrefsKeys.isFirstPlay, true) == true) {
			return;
		}

		// Today No show Check

		string result = System.DateTime.Now.ToString("yyyyMMdd");
		string showToday = Prefs.GetString(PrefsKeys.PackageTodayNoShow, "Show");
		// The pref holds the date the player chose to hide the shop, as yyyyMMdd; a direct open
		// ignores it and hides the checkbox.
		if (Prefs.GetString(PrefsKeys.PackageTodayNoShow, "Show") == result && !isDirect) {
			return;
		} else {
			if (isDirect) {
				todayNoShow.SetActive(false);
			} else {
				todayNoShow.SetActive(true);
				todayNoShowCheck.SetActive(false);
			}
		}

		int pcount = 0;
		for(int j = 0; j < GameDataBase.GetInstance().packageDatase.Count; j++) {
			if (Common.mainUserInfo.package[GameDataBase.GetInstance().packageDatase[j].index]) {
				pcount++;
			}
		}

		// If the user already owns every package there is nothing to sell, so a standalone
		// instance destroys itself.
		if (GameDataBase.GetInstance().packageDatase.Count == pcount) {
			if (MainLobbyController._instance.packageShopContainer == null) {
					Destroy(this.gameObject);
			}
			return;
		}

		// Random.Range with int arguments returns 1 to 99, so the shop shows when the roll is at
		// most the probability: a value of 30 passes on 30 of 99 rolls.
		bool isSetupPackage = !((Random.Range(1, 100) > Common.randomShowPackageProbability) ? true : false);

		// A standalone instance that was not opened from the shop always shows, bypassing the
		// roll.
		if (!isFromShop && MainLobbyController._instance.packageShopContainer == null) {
			isSetupPackage = true;
		}

		if (!isSetupPackage && !isFromShop) {
			return;
		}

		if (!this.gameObject.activeInHierarchy) {
			this.gameObject.SetActive(true);
		}
		
		// The scale tween ends at the current scale, so replaying it from the start grows the
		// panel to its normal size.
		this.gameObject.GetComponent<TweenScale>().to = this.gameObject.transform.localScale;
		UIHelper.ResetForwardTweener(this.gameObject, true);

		SetPackageShop();
	}

	public void SetPackageShop() {
		if (Common.GetSystemLanguage() == LanguageType.Korean) {
			purchaseInfoObj.SetActive(true);
		} else {
			purchaseInfoObj.SetActive(false);
		}

		VelrovoIABManager.Instance.CheckRecoveryPurchase();
		DestroyItems();

		int closeCounter = 0;
		for(int i = 0; i < GameDataBase.GetInstance().packageDatase.Count; i++) {
			// Hidden packages and packages already owned are skipped, and closeCounter counts only
			// the cards added.
			if (!GameDataBase.GetInstance().packageDatase[i].isShow ||
			    Common.mainUserInfo.package[GameDataBase.GetInstance().packageDatase[i].index]) {
				continue;
			}

			GameObject prefab = Common.ResourceLoad("Prefabs/UI/PackageItemContainer") as GameObject;
			GameObject itemObject = NGUITools.AddChild(itemGrid.gameObject, prefab);
			PackageItemContainer container = itemObject.GetComponent<PackageItemContainer>();
			container.SetItem(GameDataBase.GetInstance().packageDatase[i], this.gameObject, "OnPurchase");
			
			closeCounter++;

		}

		itemGrid.repositionNow = true;
		scrollView.ResetPosition();

		// When no card remains, for example after buying the last package, the panel closes
		// itself.
		if (closeCounter <= 0) {
			OnClose();
		}
	}

	public void DestroyItems() {

		// The count is read once before the loop, since children are removed inside it.
		int childCount = itemGrid.GetChildList().Count;
		
		for (int i = 0; i < childCount; i++){
			GameObject go = itemGrid.GetChild(i).gameObject;
			itemGrid.RemoveChild(go.transform);
			Destroy(go);
		}
		itemGrid.GetChildList().Clear();

		itemGrid.repositionNow = true;
		scrollView.ResetPosition();
	}

	/// <summary>
	/// A standalone instance is destroyed, while the lobby's own container is only hidden so it can
	/// be reused.
	/// </summary>
	public void OnClose() {
		if (MainLobbyController._instance.packageShopContainer == null) {
			Destroy(this.gameObject);
		} else {
			this.gameObject.SetActive(false);
		}
	}

	public void OnPurchase(PackageData packageData) {

		purchasePackageData = null;
		purchasePackageData = packageData;

		if (purchasePackageData == null) {
			return;
		}

		// An already owned package is not bought again: the list is refreshed to drop it and a
		// notice is shown.
		if (Common.mainUserInfo.package[purchasePackageData.index]) {
            SetPackageShop();
            PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_ReBuyPackageDesc"), PopupType.MB_OK);
			return;
		}

		StartPurchase();
	}

	public void StartPurchase() {

		if (MainLobbyController._instance.packageShopContainer != null) {
			MainLobbyController._instance.loadingTopPanel.SetActive(true);
		}
		
		// Exactly one of the three callbacks is expected to follow, and each one depends on
		// purchasePackageData still being set.
		VelrovoIABManager.Instance.OnBuyPackageItem(purchasePackageData, SuccessPurchase, FailPurchase, CancelPurchase);
	}

	public void SuccessPurchase() {

		// Logs the purchase with the price and currency from the store's item details for this
		// itemId.
		FacebookManager.Instance.LogPurchase("BuyPackage", purchasePackageData.itemId,
		                                     (float)VelrovoGoogleIAB.Instance.itemDetailDatase[purchasePackageData.itemId].itemPrice,
		                                     VelrovoGoogleIAB.Instance.itemDetailDatase[purchasePackageData.itemId].itemCurrency);

		// When connected, the success popup waits for EndCloudSave, so purchasePackageData must
		// stay set until then; EndCloudSave clears it.
		if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {
			PurchasePackageCompleteAddItem ();
			GameCloudSaveManager.Instance.SaveToCloud (this.gameObject, "EndCloudSave", true);
		} else {
			
			PurchasePackageCompleteAddItem();
			
			if (MainLobbyController._instance.packageShopContainer != null) {
				MainLobbyController._instance.loadingTopPanel.SetActive(false);
			}
			
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), 
			                             "[00ff00]" + StringDatabase.GetString("PACKAGE_TITLE_" + purchasePackageData.index) + "[-]\n" + StringDatabase.GetString("UI_BuyDialogSuccess"), PopupType.MB_OK);

			SetPackageShop();
		}
	}
	
	/// <summary>
	/// With no network the popup calls back OnUnConnectInternetConfirm on this object; otherwise a
	/// generic failure message is shown.
	/// </summary>
	public void FailPurchase() {
		if (MainLobbyController._instance.packageShopContainer != null) {
			MainLobbyController._instance.loadingTopPanel.SetActive(false);
		}

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), PopupType.MB_OK, this.gameObject, "OnUnConnectInternetConfirm");
		} else {
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_PurchaseFail"), PopupType.MB_OK);
		}
		
		purchasePackageData = null;
	}
	
	public void CancelPurchase() {
		if (MainLobbyController._instance.packageShopContainer != null) {
			MainLobbyController._instance.loadingTopPanel.SetActive(false);
		}
		
		PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_PurchaseCancel"), PopupType.MB_OK);

		purchasePackageData = null;
	}

	/// <summary>
	/// Called by the cloud save with a result text, which is appended to the success message.
	/// </summary>
	public void EndCloudSave(string endCloudSaveResultDesc) {
		
		SetPackageShop();
		
		if (MainLobbyController._instance.packageShopContainer != null) {
			MainLobbyController._instance.loadingTopPanel.SetActive(false);
		}
		
		PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"),
		                             "[00ff00]" + StringDatabase.GetString("PACKAGE_TITLE_" + purchasePackageData.index) + "[-]\n" + StringDatabase.GetString("UI_BuyDialogSuccess") + " \n" + endCloudSaveResultDesc,
		                             PopupType.MB_OK);

		purchasePackageData = null;
	}

	/// <summary>
	/// Needs purchasePackageData to be set. Ownership is marked before the rewards are granted, and
	/// each reward is granted only when its value is positive. For a weapon, weaponvalue is passed
	/// as the item argument with a count of 1, while for TNT the item argument is 0 and tntvalue is
	/// the count.
	/// </summary>
	public void PurchasePackageCompleteAddItem() {
		Common.mainUserInfo.package[purchasePackageData.index] = true;

		if (purchasePackageData.goldvalue > 0) {
			Common.mainUserInfo.SetUserGold(purchasePackageData.goldvalue, "PackageShopGold_" + purchasePackageData.index);
		}
		if (purchasePackageData.cashvalue > 0) {
			Common.mainUserInfo.SetUserCash(purchasePackageData.cashvalue, "PackageShopCash_" + purchasePackageData.index);
		}
		if (purchasePackageData.weaponvalue > 0) {
			Common.mainUserInfo.BuyPackageItem(ItemType.Weapon, purchasePackageData.weaponvalue, 1);
		}
		if (purchasePackageData.tntvalue > 0) {
			Common.mainUserInfo.BuyPackageItem(ItemType.TNT, 0, purchasePackageData.tntvalue);
		}

		if (MainLobbyController._instance.packageShopContainer != null) {
			MainLobbyController._instance.UpdateUserInfo();
		}
	}

	public void OnClickPurchaseInfoButton() {
		Application.OpenURL("http://www.publisher.example/refundkr.html");
	}

	/// <summary>
	/// Toggles the hide-for-today choice: checking it stores today's date, and unchecking stores
	/// "Show", which never matches a date, so the shop shows again.
	/// </summary>
	public void OnTodayNoShow() {
		if (todayNoShowCheck.activeInHierarchy) {
			Prefs.SetString(PrefsKeys.PackageTodayNoShow, "Show");
			todayNoShowCheck.SetActive(false);
		} else {
			string result = System.DateTime.Now.ToString("yyyyMMdd");
			Prefs.SetString(PrefsKeys.PackageTodayNoShow, result);
			todayNoShowCheck.SetActive(true);
		}
	}
}
