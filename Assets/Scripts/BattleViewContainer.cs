/*
 * Drives the battle-mode selection popup. Init shows the popup and, for each of three modes,
 * compares the player's current stage index with that mode's unlock stage from GameDataBase. It
 * hides the lock overlay once that stage is reached and otherwise labels the overlay with the
 * required stage. The click handlers hand off to MainLobbyController, which owns the stage view,
 * the loading panel, the game starts and the multiplayer view.
 */
using UnityEngine;

public class BattleViewContainer : MonoBehaviour {

	public GameObject lockObject_mini;
	public GameObject lockObject_infiniti;
	public GameObject lockObject_multi;

	public void Init(){
		gameObject.SetActive(true);
		
		// A mode unlocks when the current stage index is equal to or greater than its threshold.
		// For example, stage 5 with threshold 5 unlocks, while stage 4 shows the lock labelled
		// with the localized stage word followed by 5.
		if(Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().miniModeUnLockStageIndex){
			lockObject_mini.SetActive(false);
		}
		else{
			lockObject_mini.SetActive(true);
			// Each lock overlay must have a child named UnLockStageLabel that carries a UILabel.
			lockObject_mini.transform.Find("UnLockStageLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_Stage") + " " + GameDataBase.GetInstance().miniModeUnLockStageIndex;
		}

		if(Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().infinitiModeUnLockStageIndex){
			lockObject_infiniti.SetActive(false);
		}
		else{
			lockObject_infiniti.SetActive(true);
			lockObject_infiniti.transform.Find("UnLockStageLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_Stage") + " " + GameDataBase.GetInstance().infinitiModeUnLockStageIndex;
		}

		if(Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().multiUnLockStageIndex){
			lockObject_multi.SetActive(false);
		}
		else{
			lockObject_multi.SetActive(true);
			lockObject_multi.transform.Find("UnLockStageLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_Stage") + " " + GameDataBase.GetInstance().multiUnLockStageIndex;
		}
    }
    

	public void OnClickStage(){
		MainLobbyController._instance.stageViewContainer.gameObject.SetActive(true);
		MainLobbyController._instance.stageViewContainer.ResetViewContainer();
		OnClosePopup();
	}
	
	public void OnClickMiniGame(){
		// The loading panel is turned on before the game start call and is not hidden here.
		MainLobbyController._instance.loadingTopPanel.SetActive(true);
		MainLobbyController._instance.OnStartMiniGame();
	}

	public void OnClickInfiniti(){
		MainLobbyController._instance.loadingTopPanel.SetActive(true);
		MainLobbyController._instance.OnStartInfinitiGame();
	}

	public void OnClickMultiBoss(){
		MainLobbyController._instance.lobbyMultiViewContainer.gameObject.SetActive(true);
	}
	
	public void OnClosePopup(){
		gameObject.SetActive(false);
	}

}
