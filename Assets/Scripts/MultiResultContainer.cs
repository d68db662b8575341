/*
 * Shows the end-of-match results panel: the success or fail title and medal, one ranking slot per
 * scoreboard row, and, on success, an animated count-up of score, gold and bonus gold. The reward
 * gold is credited before the animation starts, so the counters only display it. The close button
 * appears at once on failure, and on success only when the coroutine finishes.
 */
using UnityEngine;
using System.Collections;

public class MultiResultContainer : MonoBehaviour {

	public GameObject successTitle;
	public GameObject failTitle;
	public GameObject successMedal;
	public GameObject failMedal;
	public GameObject info;
	public GameObject button;

	public GameObject[] playerRankingObj;

	public void SetResult(bool isSuccess) {

		button.SetActive(false);
		if (isSuccess) {
			successTitle.SetActive(true);
			successMedal.SetActive(true);
			failTitle.SetActive(false);
			failMedal.SetActive(false);

		} else {
			successTitle.SetActive(false);
			successMedal.SetActive(false);
			failTitle.SetActive(true);
			failMedal.SetActive(true);
		}


		// i counts the scoreboard rows, so slots from i to the end of playerRankingObj are shown
		// as empty afterwards.
		int i = 0;
		foreach (MultiPlayerItemContainer container in Common.InGameController.multiTopViewContainer.playerList.Values) {
			++i;
			// The slot index is the row's GameObject name, which MultiTopViewContainer sets to the
			// player's rank (0 for the top score); players with equal scores share a rank and so
			// write to the same slot.
			int rank = int.Parse(Common.InGameController.multiTopViewContainer.playerList[container.player.DisplayName].gameObject.name);
			
			playerRankingObj[rank].transform.Find("Player").gameObject.SetActive(true);
			playerRankingObj[rank].transform.Find("NonePlayer").gameObject.SetActive(false);
			playerRankingObj[rank].transform.Find("Player/playerName").GetComponent<UILabel>().text = container.playerName.text;

			playerRankingObj[rank].transform.Find("Player/playerIcon").GetComponent<UITexture>().mainTexture = container.playerIcon.mainTexture;

			playerRankingObj[rank].transform.Find("Player/Flag").GetComponent<UISprite>().spriteName = container.playerFlag.spriteName;
			playerRankingObj[rank].transform.Find("Player/Score/ScoreLabel").GetComponent<UILabel>().text = container.score.ToString("#,##0");
		}

		for (int j = i; j < playerRankingObj.Length; j++) {
			playerRankingObj[j].transform.Find("Player").gameObject.SetActive(false);
			playerRankingObj[j].transform.Find("NonePlayer").gameObject.SetActive(true);
		}

		// Labels start at "0" so the count-up animates from zero.
		info.transform.Find("ScoreLabel").GetComponent<UILabel>().text = "0";
		info.transform.Find("RewardLabel").GetComponent<UILabel>().text = "0";
		info.transform.Find("BOOSTRewardLabel").GetComponent<UILabel>().text = "0";
		this.gameObject.SetActive(true);

		if (isSuccess) {
			SoundManager.Instance.PlaySFX("std_clearstage");
			StartCoroutine(SetScore());
		} else {
			SoundManager.Instance.PlaySFX("std_failstage");
			button.SetActive(true);
		}

	}

	/// <summary>
	/// Each count-up advances at 2 × target per second, so it lasts about half a second whatever
	/// the size: with a totalScore of 1000 the rate is 2000 per second.
	/// </summary>
	IEnumerator SetScore() {
		float beforeScore = 0;
		float totalScore =  Common.InGameController.totalScore;

		float beforeRewardGold = 0;
		float rewardGold = totalScore;
		float beforeRewardGoldBonus = 0;
		// The bonus is a whole-number percentage of the gold: 1000 gold at 10 percent gives 100,
		// and 1100 is credited in one call.
		float rewardGoldBonus = (int)(rewardGold * GameManager.Instance.totalSurvivorsRewardPer / 100);
		Common.mainUserInfo.SetUserGold((int)(rewardGold + rewardGoldBonus), "MultiClearRewardGold");
		
		yield return new WaitForSeconds(0.6f);
		while(true) {
			float timer = 20 * (totalScore/10);
			beforeScore += Time.deltaTime * timer;
			
			// A totalScore of 0 fails this test on the first pass, so the loop exits at once and
			// only the final label is set.
			if (beforeScore < totalScore) {
				SoundManager.Instance.PlaySFX("sys_gageprogress");
				info.transform.Find("ScoreLabel").GetComponent<UILabel>().text = beforeScore.ToString("#,##0");
				yield return null;
			} else {
				break;
			}
			
		}
		// The final value is written after the loop, because the last loop step may overshoot and
		// is never displayed.
		info.transform.Find("ScoreLabel").GetComponent<UILabel>().text = totalScore.ToString("#,##0");
		yield return new WaitForSeconds(0.5f);
		
		// GOLD
		if (rewardGold > 0) {
			while(true) {
				float timer = 20 * (rewardGold/10);
				beforeRewardGold += Time.deltaTime * timer;
				
				if (beforeRewardGold < rewardGold) {
					SoundManager.Instance.PlaySFX("sys_coin");
					info.transform.Find("RewardLabel").GetComponent<UILabel>().text = beforeRewardGold.ToString("#,##0");
					yield return null;
				} else {
					break;
				}
				
			}
		}
		info.transform.Find("RewardLabel").GetComponent<UILabel>().text = rewardGold.ToString("#,##0");
		yield return new WaitForSeconds(0.5f);
		
		if (rewardGoldBonus > 0) {
			while(true) {
				float timer = 20 * (rewardGoldBonus/10);
				beforeRewardGoldBonus += Time.deltaTime * timer;
				
				if (beforeRewardGoldBonus < rewardGoldBonus) {
					info.transform.Find("BOOSTRewardLabel").GetComponent<UILabel>().text = beforeRewardGoldBonus.ToString("#,##0");
					yield return null;
				} else {
					break;
				}
			
			}
		}
		info.transform.Find("BOOSTRewardLabel").GetComponent<UILabel>().text = rewardGoldBonus.ToString("#,##0");
		yield return new WaitForSeconds(0.5f);

		// The room is left only in a real networked multiplayer game, not when AI opponents are
		// playing.
		if (GameManager.Instance.gamePlayMode == GamePlayMode.Multi && !MultiAIManager.Instance.isMultiAIStart) {
			NetworkManager.Instance.LeaveRoom(false);
		}

		button.SetActive(true);
	}
}
