/*
 * Rotates a cross-promotion banner through numbered entries. Each step picks a sprite named
 * cross_banner_icon_ plus the index, then fills either two title labels or one single label from
 * the titleName arrays. Clicking opens the Google market entry at the current index.
 */
using UnityEngine;
using System.Collections;

public class CrossMainBannerController : MonoBehaviour {

	public UISprite icon;
	public UILabel titleLabel_1;
	public UILabel titleLabel_2;
	public UILabel titleLabel_3;

	private string[] titleName_1 = {"MILITARY","SLING SHOT","ARCHERY BIG MATCH","SHOOTING KING"};
	private string[] titleName_2 = {"SHOOTING KING", "CHAMPIONSHIP"};

	string[] market_google_url ={
		"market://details?id=YOUR_ANDROID_PACKAGE_ID_1",
		"market://details?id=YOUR_ANDROID_PACKAGE_ID_2",
		"market://details?id=YOUR_ANDROID_PACKAGE_ID_3",
		"market://details?id=YOUR_ANDROID_PACKAGE_ID_4"
	};

	string[] market_apple_url ={
		"itms-apps://itunes.apple.com/app/idYOUR_APPLE_APP_ID_1",
		"itms-apps://itunes.apple.com/app/idYOUR_APPLE_APP_ID_2",
		"itms-apps://itunes.apple.com/app/idYOUR_APPLE_APP_ID_3",
		"itms-apps://itunes.apple.com/app/idYOUR_APPLE_APP_ID_4"
	};

	/// <summary>
	/// Starts at 1. Entries 0 and 1 use the two-line layout, reading titleName_2, which has only
	/// two names; higher indexes use the single label.
	/// </summary>
	private int crossMainBannerIndex = 1;

	void Awake(){
		icon.spriteName = "cross_banner_icon_" + crossMainBannerIndex;
		if(crossMainBannerIndex == 0 || crossMainBannerIndex == 1){
			titleLabel_1.gameObject.SetActive(true);
			titleLabel_2.gameObject.SetActive(true);
			titleLabel_3.gameObject.SetActive(false);
			titleLabel_1.text = titleName_1[crossMainBannerIndex].ToString();
			titleLabel_2.text = titleName_2[crossMainBannerIndex].ToString();
		}
		else{
			titleLabel_1.gameObject.SetActive(false);
			titleLabel_2.gameObject.SetActive(false);
			titleLabel_3.gameObject.SetActive(true);
			titleLabel_3.text = titleName_1[crossMainBannerIndex].ToString();
		}
	}

	public void UpdateCrossMainBanner(){
		// Advances 1→2→3, then wraps to 0 and is immediately bumped to 1. After the first update
		// the banner therefore cycles 1, 2, 3, and index 0 is not shown again.
		if(crossMainBannerIndex >= 3)
			crossMainBannerIndex = 0;
		else
			crossMainBannerIndex++;

		if(crossMainBannerIndex == 0)
			crossMainBannerIndex = 1;

		StartCoroutine(UpdateUI());
	}

	IEnumerator UpdateUI(){
		// The new content is applied half a second after UpdateCrossMainBanner is called, while
		// the index itself changes at once.
		yield return new WaitForSeconds(.5f);
		icon.spriteName = "cross_banner_icon_" + crossMainBannerIndex;
		
		if(crossMainBannerIndex == 0 || crossMainBannerIndex == 1){
			titleLabel_1.gameObject.SetActive(true);
			titleLabel_2.gameObject.SetActive(true);
			titleLabel_3.gameObject.SetActive(false);
			titleLabel_1.text = titleName_1[crossMainBannerIndex].ToString();
			titleLabel_2.text = titleName_2[crossMainBannerIndex].ToString();
		}
		else{
			titleLabel_1.gameObject.SetActive(false);
			titleLabel_2.gameObject.SetActive(false);
			titleLabel_3.gameObject.SetActive(true);
			titleLabel_3.text = titleName_1[crossMainBannerIndex].ToString();
		}
	}

	public void OnClickBanner(){
		// Uses the index at click time, which may already be the next banner during the
		// half-second delay.
		Application.OpenURL(market_google_url[this.crossMainBannerIndex]);
	}
}
