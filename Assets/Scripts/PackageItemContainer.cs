/*
 * Fills one package card in the package shop, taking texture and text from packageData.index and a
 * price label, and forwards a buy click to a listener by SendMessage. The store's price is shown
 * only when online and when it is present and usable; otherwise the localized local price is
 * shown.
 */
using UnityEngine;
public class PackageItemContainer : MonoBehaviour {

	public UITexture mainTexture;
	public UILabel packageTitleLabel;
	public UILabel packageDescLabel;
	public UILabel priceInAppLabel;

	private GameObject eventListenerObject;
	private string listenerFuncName;

	private PackageData packageData;

	public void SetItem(PackageData packageData, GameObject eventListenerObject, string listenerFuncName) {

		this.packageData = packageData;

		this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;

		mainTexture.mainTexture = Common.ResourceLoad("Graphics/Texture/package" + packageData.index) as Texture;
		packageTitleLabel.text = StringDatabase.GetString("PACKAGE_TITLE_" + packageData.index);
		packageDescLabel.text = StringDatabase.GetString("PACKAGE_DESC_" + packageData.index);

		string price = string.Empty;
		// The store price is used only when the store's price table contains this itemId.
		if(VelrovoGoogleIAB.Instance.itemPrices.Count == 0 || !VelrovoGoogleIAB.Instance.itemPrices.ContainsKey(packageData.itemId)) {
			price = StringDatabase.GetString(packageData.localPrice);
		} else {
			price = VelrovoGoogleIAB.Instance.itemPrices[packageData.itemId];
		}

		if(Application.internetReachability == NetworkReachability.NotReachable) {
			priceInAppLabel.text = StringDatabase.GetString(packageData.localPrice);
		} else if(price == null || price == "0.99 $" || price == string.Empty || price == string.Empty || price == "Error") {
			priceInAppLabel.text = StringDatabase.GetString(packageData.localPrice);
		} else {
			priceInAppLabel.text = price;
		}

	}

	public void OnClickBuyItem() {
		ByuItem();
	}

	/// <summary>
	/// The listener receives packageData as its message argument; with DontRequireReceiver, a
	/// missing handler is silently skipped.
	/// </summary>
	public void ByuItem() {
		if (eventListenerObject != null && listenerFuncName != string.Empty) {
			eventListenerObject.SendMessage(listenerFuncName, packageData, SendMessageOptions.DontRequireReceiver);
		}
	}
}
