/*
 * Builds a panel of up to 12 promoted-game items picked at random, without repeats, from
 * MoreGameManager's package list, and wires each item to this panel's OnClose. Closing marks the
 * more-game screen as shown, notifies the listener by SendMessage and destroys the panel.
 */
using System;
using UnityEngine;

public class MoreGameContainer : MonoBehaviour
{
	public GameObject moreGameItemContainerPrefab;
	public UITexture mainBGTexture;
	public UITexture closeBGTexture;
	public UITexture moreBGTexture;
	public UITexture startBGTexture;
	public UIGrid itemGrid;

	private GameObject eventListenerObject = null;
	private string listenerFuncName = null;
	
	public void SetMoreGame(GameObject eventListenerObject, string listenerFuncName)
	{
		this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;
		
		mainBGTexture.mainTexture = MoreGameManager.Instance.mainBGTexture;
		closeBGTexture.mainTexture = MoreGameManager.Instance.closeBGTexture;
		moreBGTexture.mainTexture = MoreGameManager.Instance.moreBGTexture;
		startBGTexture.mainTexture = MoreGameManager.Instance.startBGTexture;
		
		int[] randomIndex;
		// The panel holds at most 12 items; a shorter package list gives one item per package.
		if( MoreGameManager.Instance.moreGamePackages.Count >= 12 ) {
			randomIndex = new int[12];
		}
		else {
			randomIndex = new int[MoreGameManager.Instance.moreGamePackages.Count];
		}

		// When a draw matches an earlier pick, i steps back so that slot is drawn again; with
		// fewer than 12 packages, every package appears once in random order.
		for( int i = 0; i < randomIndex.Length; i++ ) {
			randomIndex[i] = UnityEngine.Random.Range(0, MoreGameManager.Instance.moreGamePackages.Count);

			for( int j = 0; j < i; j++ ) {
				if( randomIndex[i] == randomIndex[j] ) {
					i--;
				}
			}
		}
		
		for( int i = 0; i < randomIndex.Length; i++ ) {
			GameObject itemObj = NGUITools.AddChild(itemGrid.gameObject, moreGameItemContainerPrefab);
			itemObj.GetComponent<MoreGameItemContainer>().SetItem(MoreGameManager.Instance.moreGamePackages[randomIndex[i]], gameObject, "OnClose");
		}
		
		itemGrid.Reposition();
	}
	
	public void OnClickMore()
	{
		PlatformToolsManager.Instance.OpenMoregame();
	}

	public void OnClose()
	{
		GameManager.Instance.isFirstShowMoreGame = true;
		
		// The listener is notified only when it is set; DontRequireReceiver avoids an error if it
		// lacks the method.
		if( eventListenerObject != null && listenerFuncName != string.Empty ) {
			eventListenerObject.SendMessage(listenerFuncName, SendMessageOptions.DontRequireReceiver);
		}
		
		Destroy(gameObject);
	}
}
