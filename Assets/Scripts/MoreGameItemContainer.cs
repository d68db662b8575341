/*
 * Fills one promoted-game tile with shared backgrounds from MoreGameManager and the package's own
 * texture, shows the got-it button only when that Android package is installed, and opens the
 * package's store page when clicked.
 */
using UnityEngine;

public class MoreGameItemContainer : MonoBehaviour
{
	public UITexture backBGTexture;
	public UITexture ItemBGTexture;
	public UITexture GotItTexture;
	public GameObject gotItButton;
	
	private MoreGamePackage moreGamePackage;

	private GameObject eventListenerObject = null;
	private string listenerFuncName = null;
	
	public void SetItem(MoreGamePackage moreGamePackage, GameObject eventListenerObject, string listenerFuncName)
	{
		this.moreGamePackage = moreGamePackage;
		this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;
		
		backBGTexture.mainTexture = MoreGameManager.Instance.itemBackBGTexture;
		ItemBGTexture.mainTexture = moreGamePackage.itemBGTexture;
		GotItTexture.mainTexture = MoreGameManager.Instance.gotItTexture;
		
		gotItButton.SetActive(PlatformToolsManager.Instance.IsAppInstalled(moreGamePackage.aosPackage));
	}
	
	public void OnClickItem()
	{
		// The market: URI opens the package's page in the device's store app rather than a
		// browser.
		Application.OpenURL("market://details?id=" + moreGamePackage.aosPackage);
	}
}
