/*
 * Renders one shop entry and forwards a buy request to the object registered in SetItem. SetItem
 * must run first: it stores the ShopData and the listener/method pair, then fills the labels.
 * Diamond entries show a store-localized price and gold entries show a cash price. OnClickBuyItem
 * routes gold purchases through a confirmation dialog, or through a not-enough-cash dialog whose
 * OK calls OnCashCharge. Diamond purchases go straight to ByuItem, which messages the listener
 * with the ShopData.
 */
using Assets.Scripts.Util;
using UnityEngine;

public class ChargeItemContainer : MonoBehaviour {

    private ShopData shopData;

    public GameObject bonusValue;
	public UISprite valueIcon;
	public UISprite priceIcon;
	public UILabel valueLabel;
	public UILabel bonusLabel;
	public UILabel priceCashLabel;
	public UILabel priceInAppLabel;

    private GameObject eventListenerObject;
    private string listenerFuncName;

    public void SetItem(ShopData shopData, GameObject eventListenerObject, string listenerFuncName){
		this.shopData = shopData;
        this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;
		
		// The bonus line appears only for a positive bonus and shows the base value plus the bonus
		// value highlighted with NGUI color markup.
		if(0 < shopData.bonus){
			bonusValue.SetActive(true);
			bonusLabel.text = "(" + shopData.value.FormatComma() + " + [FFB900FF]" + shopData.bonusValue.FormatComma() +"[-])";
		}
		else
			bonusValue.SetActive(false);

		if(shopData.type == ShopData.ChargeType._Dia){ 
			valueIcon.spriteName = "Mark_Dia";
			priceIcon.gameObject.SetActive(false);
			priceCashLabel.gameObject.SetActive(false);
			priceInAppLabel.gameObject.SetActive(true);
			string localizePrice = string.Empty;
			// Prefers the store's fetched price for this item id. With no fetched prices, or no
			// entry for this id, it falls back to the localized price key from the string
			// database.
			if(VelrovoGoogleIAB.Instance.itemPrices.Count == 0 || !VelrovoGoogleIAB.Instance.itemPrices.ContainsKey(shopData.itemId))
				localizePrice = StringDatabase.GetString(shopData.localPrice);
			else
				localizePrice = VelrovoGoogleIAB.Instance.itemPrices[shopData.itemId];

			// Offline always shows the local price. Online, a null or empty price, the listed
			// placeholder price and "Error" also fall back to it.
			if(Application.internetReachability == NetworkReachability.NotReachable)
				priceInAppLabel.text = StringDatabase.GetString(shopData.localPrice);
			else{
				if(localizePrice == null || localizePrice == "0.99 $" || localizePrice == string.Empty || localizePrice == string.Empty || localizePrice == "Error")
					priceInAppLabel.text = StringDatabase.GetString(shopData.localPrice);
				else
					priceInAppLabel.text = localizePrice;
			}
		}
		else if(shopData.type == ShopData.ChargeType._Gold){
			valueIcon.spriteName = "Mark_Gold";
			priceIcon.gameObject.SetActive(true);
			priceCashLabel.gameObject.SetActive(true);
			priceInAppLabel.gameObject.SetActive(false);
			priceCashLabel.text = shopData.price.FormatComma();
		}

		valueLabel.text = shopData.totalValue.FormatComma();
	}

	public void OnClickBuyItem(){
		// Gold entries are paid for with cash, so the price is checked against the player's cash.
		if(shopData.type == ShopData.ChargeType._Gold && shopData.price > Common.mainUserInfo.cash){
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_NotEnoughCashDesc"), PopupType.MB_OKCancle, this.gameObject, "OnCashCharge", string.Empty, string.Empty);
		}
		else{
			string descString = string.Empty;
			if(shopData.type == ShopData.ChargeType._Gold){
				descString = string.Format (StringDatabase.GetString ("UI_ShopBuyGoldDesc"), shopData.totalValue.FormatComma ());
				PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), descString, PopupType.MB_OKCancle, this.gameObject, "ByuItem",string.Empty, string.Empty);
			}
			else
				ByuItem();
		}
	}

	public void ByuItem(){
        if(eventListenerObject != null && this.listenerFuncName != string.Empty)
            eventListenerObject.SendMessage(this.listenerFuncName, shopData, SendMessageOptions.DontRequireReceiver);
	}
	
	public void OnCashCharge(){
		// Assumes the listener object carries a ChargeShopContainer. Reopens it on the diamond tab
		// while keeping that container's own callback and destroy flag.
		ChargeShopContainer chargeShopContainer = eventListenerObject.GetComponent<ChargeShopContainer>();
		chargeShopContainer.SetShopData(ShopData.ChargeType._Dia, chargeShopContainer.eventListenerObject, chargeShopContainer.listenerFuncName, chargeShopContainer.objDestroy);
    }
}
