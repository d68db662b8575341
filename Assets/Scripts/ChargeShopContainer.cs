/*
 * Runs the charge shop. SetShopData opens it on a chosen tab with an optional close callback, and
 * SetItems rebuilds the grid with one ChargeItemContainer per visible ShopData of the current
 * type, each wired to call OnPurchase. OnPurchase blocks buying during multiplayer, debits cash
 * and credits gold locally for gold items, and starts a store purchase for diamond items. The
 * store result arrives in SuccessPurchase, FailPurchase or CancelPurchase. purchaseShopData is the
 * shared in-flight item: OnPurchase sets it, and it is cleared once a result dialog is shown,
 * including in EndCloudSave after a cloud save.
 */
using Assets.Scripts.Util;
using UnityEngine;

public class ChargeShopContainer : MonoBehaviour {

	public UIGrid itemGrid;
	public UIScrollView scrollView;
	public UILabel goldLabel;
	public UILabel cashLabel;
	/// <summary>
	/// Indexed by (int)ChargeType, so the array order must match the enum values. Each button needs
	/// Select and NonSelect children.
	/// </summary>
	public GameObject[] mainButtons;
	public GameObject loadingTopPanel;
	public ChargeItemContainer chargeItemContainer;

	private ShopData.ChargeType chargeType;
    /// <summary>
    /// Public so ChargeItemContainer.OnCashCharge can reopen this shop with the same callback
    /// settings.
    /// </summary>
    public GameObject eventListenerObject;
    public string listenerFuncName;
    public ShopData purchaseShopData;
	public bool objDestroy;

	public GameObject purchaseInfoObj;

	void Awake(){
	}
	
    public void SetShopData(ShopData.ChargeType chargeType, GameObject eventListenerObject = null, string listenerFuncName = "", bool objDestroy = false){
        this.chargeType = chargeType;
        this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;
		this.objDestroy = objDestroy;

		// The purchase-info button is shown only when the system language is Korean.
		if(Common.GetSystemLanguage() == LanguageType.Korean)
			purchaseInfoObj.SetActive(true);
		else
			purchaseInfoObj.SetActive(false);

		// Runs the IAB manager's recovery check every time the shop is opened through SetShopData.
		VelrovoIABManager.Instance.CheckRecoveryPurchase();

		_SetShopData(chargeType, eventListenerObject, listenerFuncName, objDestroy);
    }

	void _SetShopData(ShopData.ChargeType chargeType, GameObject eventListenerObject = null, string listenerFuncName = "", bool objDestroy = false){
		if(!this.gameObject.activeInHierarchy)
			this.gameObject.SetActive(true);
		
		foreach(GameObject mainButton in mainButtons){
			mainButton.transform.Find("Select").gameObject.SetActive(false);
			mainButton.transform.Find("NonSelect").gameObject.SetActive(true);
		}

		mainButtons[(int)chargeType].transform.Find("Select").gameObject.SetActive(true);
		mainButtons[(int)chargeType].transform.Find("NonSelect").gameObject.SetActive(false);
		
		goldLabel.text = Common.mainUserInfo.gold.FormatComma();
		cashLabel.text = Common.mainUserInfo.cash.FormatComma();
		
		SetItems();
	}

	public void OnSelectedMainTab(GameObject selectedTab){
		// The tab's GameObject name must match a ChargeType name exactly; for example, a tab named
		// _Gold selects the gold items.
		chargeType = EnumUtil<ShopData.ChargeType>.Parse(selectedTab.name);
		
		foreach(GameObject mainButton in mainButtons){
			mainButton.transform.Find("Select").gameObject.SetActive(false);
			mainButton.transform.Find("NonSelect").gameObject.SetActive(true);
		}

		mainButtons[(int)chargeType].transform.Find("Select").gameObject.SetActive(true);
		mainButtons[(int)chargeType].transform.Find("NonSelect").gameObject.SetActive(false);
		
		SetItems();
	}

	public void OnClose(){
		gameObject.SetActive(false);
		SoundManager.Instance.PlaySFX("sys_back_button", 0);
        // The close callback is sent without an argument, unlike item purchases. When objDestroy
        // was passed as true, the shop object is destroyed after the listener is notified.
        if (eventListenerObject != null && listenerFuncName != string.Empty)
            eventListenerObject.SendMessage(this.listenerFuncName, SendMessageOptions.DontRequireReceiver);
        if (objDestroy)
            Destroy(gameObject);
    }
    
	public void SetItems(){
		DestroyItems();
		// An item is created only for entries whose type equals the current tab and whose isShow
		// is true.
		for(int i = 0 ; i < GameDataBase.GetInstance().shopDatase.Count; i++){
			if(chargeType == GameDataBase.GetInstance().shopDatase[i].type ){
				if(GameDataBase.GetInstance().shopDatase[i].isShow){
                    // Loads the item prefab for each entry and parents it under the grid with
                    // NGUITools.AddChild. Each item reports back through SendMessage to OnPurchase
                    // on this object.
                    GameObject chargeItemContainerObj = Common.ResourceLoad("Prefabs/UI/ChargeItemContainer", FileType.prefab, true) as GameObject;
					ChargeItemContainer chargeItemContainer = NGUITools.AddChild(itemGrid.gameObject, chargeItemContainerObj).GetComponent<ChargeItemContainer>();
					chargeItemContainer.SetItem(GameDataBase.GetInstance().shopDatase[i], this.gameObject, "OnPurchase");
				}
			}
		}
		itemGrid.repositionNow = true;
		scrollView.ResetPosition();
	}

	public void DestroyItems(){
		int gridCount = itemGrid.GetChildList().Count;
		for(int i = 0; i < gridCount; i++){
			GameObject itemObj = itemGrid.GetChild(i).gameObject;
			itemGrid.RemoveChild(itemObj.transform);
			Destroy(itemObj);
		}
		itemGrid.GetChildList().Clear();
		itemGrid.repositionNow = true;
		scrollView.ResetPosition();
	}
	
	public void OnPurchase(ShopData shopData){
        purchaseShopData = shopData;

		if(this.purchaseShopData == null){
			return;
		}
		
		// Nothing can be bought while the game is in multiplayer mode; only a message is shown.
		if(GameManager.Instance.gamePlayMode == GamePlayMode.Multi){
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_MultiplayingItemCanNotBuyDesc"), PopupType.MB_OK, null, string.Empty, string.Empty, string.Empty);
		}
		else{
			if(this.purchaseShopData.type == ShopData.ChargeType._Dia){
				StartPurchase();				                
			} 
			else if(this.purchaseShopData.type == ShopData.ChargeType._Gold){
				// Gold is bought with cash: the price is passed negated to debit cash, then
				// totalValue is credited as gold. For example, price 100 and totalValue 1,200 give
				// cash -100 and gold +1,200.
				Common.mainUserInfo.SetUserCash(this.purchaseShopData.price * -1, "ChargeShopGold");
				Common.mainUserInfo.SetUserGold(this.purchaseShopData.totalValue, "ChargeShopGold");
				FacebookManager.Instance.LogAppEventBuyItem("ChargeShopGold", "Gold", "ChargeGold " + this.purchaseShopData.totalValue, this.purchaseShopData.price);
				// When connected to the game service, the success dialog waits for the cloud save
				// callback EndCloudSave, which also clears purchaseShopData. Otherwise the dialog
				// is shown and the item is cleared at once.
				if(UM_GameServiceManager.Instance.ConnectionSate== UM_ConnectionState.CONNECTED){
					loadingTopPanel.SetActive(true);
					GameCloudSaveManager.Instance.SaveToCloud(this.gameObject, "EndCloudSave", true);
				}
				else{
					PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), "[00ff00]" + shopData.totalValue.ToString("#,##0") + StringDatabase.GetString("UI_Gold") + "[-]\n" + StringDatabase.GetString("UI_BuyDialogSuccess"), PopupType.MB_OK, null, string.Empty, string.Empty, string.Empty);
					this.purchaseShopData = null;
				}
				MainLobbyController._instance.UpdateUserInfo();
				UpdateUserCoin();
			}
		}
	}
	
	public void StartPurchase(){
        loadingTopPanel.SetActive(true);
        // The loading panel stays up until a callback hides it: FailPurchase, CancelPurchase, the
        // offline SuccessPurchase branch, or EndCloudSave after a connected success.
        VelrovoIABManager.Instance.OnBuyItem(this.purchaseShopData, SuccessPurchase, FailPurchase, CancelPurchase);        
    }
    
	public void SuccessPurchase(){
		// Logs the store's price and currency for this item id, so the id must have an entry in
		// itemDetailDatase.
		FacebookManager.Instance.LogPurchase("ChargeShopDia", this.purchaseShopData.itemId, VelrovoGoogleIAB.Instance.itemDetailDatase[this.purchaseShopData.itemId].itemPrice, VelrovoGoogleIAB.Instance.itemDetailDatase[this.purchaseShopData.itemId].itemCurrency);
		// Cash is credited in both branches. Only the connected branch defers the dialog, the
		// panel hiding and the label refresh to EndCloudSave.
		if(UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED){
			Common.mainUserInfo.SetUserCash(this.purchaseShopData.totalValue, "ChargeShopCash");
			GameCloudSaveManager.Instance.SaveToCloud(this.gameObject, "EndCloudSave", true);
		}
		else{
			loadingTopPanel.SetActive(false);
			Common.mainUserInfo.SetUserCash(this.purchaseShopData.totalValue, "ChargeShopCash");
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), "[00ff00]" + this.purchaseShopData.totalValue.ToString("#,##0") + StringDatabase.GetString("UI_Cash") + "[-]\n" + StringDatabase.GetString("UI_BuyDialogSuccess"), PopupType.MB_OK, null, string.Empty, string.Empty, string.Empty);
			MainLobbyController._instance.UpdateUserInfo();
			UpdateUserCoin();
		}		
    }

	public void FailPurchase(){
		loadingTopPanel.SetActive(false);
		// With no network, the dialog calls back OnUnConnectInternetConfirm on this object when
		// confirmed. Other failures show a plain failure message.
		if(Application.internetReachability == NetworkReachability.NotReachable){
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), PopupType.MB_OK, this.gameObject, "OnUnConnectInternetConfirm", string.Empty, string.Empty, false);
		}
		else{
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_PurchaseFail"), PopupType.MB_OK, null, string.Empty, string.Empty, string.Empty);
		}
		this.purchaseShopData = null;
    }

    public void CancelPurchase(){
		loadingTopPanel.SetActive(false);
		PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_PurchaseCancel"), PopupType.MB_OK, null, string.Empty, string.Empty, string.Empty);
		this.purchaseShopData = null;
    }

	public void EndCloudSave(string endCloudSaveResultDesc){
		loadingTopPanel.SetActive(false);
		// Relies on purchaseShopData still being set, which holds because the cloud-save paths
		// leave it for this method to clear. The message appends the save result text after the
		// success line.
		if(this.purchaseShopData.type == ShopData.ChargeType._Dia){
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), "[00ff00]" + this.purchaseShopData.totalValue.ToString("#,##0") + StringDatabase.GetString("UI_Cash") + "[-]\n" + StringDatabase.GetString("UI_BuyDialogSuccess") + " \n" + endCloudSaveResultDesc, PopupType.MB_OK, null, string.Empty, string.Empty, string.Empty);		
		}
		else if(this.purchaseShopData.type == ShopData.ChargeType._Gold){
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), "[00ff00]" + this.purchaseShopData.totalValue.ToString("#,##0") + StringDatabase.GetString("UI_Gold") + "[-]\n" + StringDatabase.GetString("UI_BuyDialogSuccess") + " \n" + endCloudSaveResultDesc, PopupType.MB_OK, null, string.Empty, string.Empty, string.Empty);		
		}
		this.purchaseShopData = null;
		MainLobbyController._instance.UpdateUserInfo();
		UpdateUserCoin();
	}

	/// <summary>
	/// Refreshes only the shop's own cash and gold labels; the lobby is refreshed separately
	/// through MainLobbyController.
	/// </summary>
	public void UpdateUserCoin(){
		cashLabel.text = Common.mainUserInfo.cash.FormatComma();
		goldLabel.text = Common.mainUserInfo.gold.FormatComma();
	}

	public void OnClickPurchaseInfoButton(){
		Application.OpenURL("http://www.publisher.example/refundkr.html");
	}
}
