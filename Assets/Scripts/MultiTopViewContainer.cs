/*
 * Builds and maintains the multiplayer scoreboard and the boss-fight countdown. Init creates one
 * MultiPlayerItemContainer for the local player and one for each saved rival, keyed by display
 * name in playerList. Score updates re-rank the rows by renaming their GameObjects; HP updates
 * detect when every player is dead; and FixedUpdate runs the timer, ending the game when it hits
 * zero. eventListenerFunction, set in Init, is called with (false, false) when all players are
 * dead, and its presence decides which end path the timer takes.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiTopViewContainer : MonoBehaviour {

	public UIGrid grid;

	/// <summary>
	/// Keys are participant display names, and the values are the rows under grid.
	/// </summary>
	public Dictionary<string, MultiPlayerItemContainer> playerList = new Dictionary<string, MultiPlayerItemContainer>();

	public UILabel timmerLabel;
	public float currentTime = 0;
	public float currentBossHP = 0;

	public bool isStartTimmer = false;
	System.Action<bool, bool> eventListenerFunction;

	/// <summary>
	/// Init must run before any update method, because those methods index playerList by display
	/// name and throw on an unknown key.
	/// </summary>
	public void Init(System.Action<bool, bool> eventListenerFunction) {
		this.eventListenerFunction = eventListenerFunction;
		playerList.Clear();
		ResetTimmer();

		GameObject itemContainer = Instantiate(Common.ResourceLoad("Prefabs/UI/MultiPlayerItemContainer"), Vector3.zero, Quaternion.identity, grid.transform) as GameObject;
		itemContainer.transform.localScale = Vector3.one;
		itemContainer.transform.localPosition = Vector3.zero;
		
		MultiPlayerItemContainer container = itemContainer.GetComponent<MultiPlayerItemContainer>();
		container.SetPlayer(true, 0, NetworkManager.Instance.myPlayer, Common.mainUserInfo);
		// Each row's name starts as its slot index and is replaced by its rank on the first sort.
		container.gameObject.name = "0";
		
		playerList.Add(NetworkManager.Instance.myPlayer.DisplayName, container);

		for(int j = 0; j < Common.rivalUserInfo.Length; j++) {
			if (Common.isSaveMultiRivalUserInfo[j]) {
				// A rival is shown only when its info was saved and its participant is present and
				// is not one of the three Dummy names.
				if (NetworkManager.Instance.rivalPlayer[j] != null &&
				    NetworkManager.Instance.rivalPlayer[j].DisplayName != "Dummy0" && NetworkManager.Instance.rivalPlayer[j].DisplayName != "Dummy1" && NetworkManager.Instance.rivalPlayer[j].DisplayName != "Dummy2") {
					GameObject rivalItemContainer = Instantiate(Common.ResourceLoad("Prefabs/UI/MultiPlayerItemContainer"), Vector3.zero, Quaternion.identity, grid.transform) as GameObject;
					rivalItemContainer.transform.localScale = Vector3.one;
					rivalItemContainer.transform.localPosition = Vector3.zero;
					
					MultiPlayerItemContainer rivalContainer = rivalItemContainer.GetComponent<MultiPlayerItemContainer>();
					rivalContainer.SetPlayer(false, j + 1, NetworkManager.Instance.rivalPlayer[j], Common.rivalUserInfo[j]);
					rivalContainer.gameObject.name = (j+1).ToString();
					
					playerList.Add(NetworkManager.Instance.rivalPlayer[j].DisplayName, rivalContainer);
				}
			}
		}
		currentBossHP = GameDataBase.GetInstance().multiBossHP;
		grid.repositionNow = true;
		grid.Reposition();

	}

	public void UpdatePlayerScore(string id, int score) {

		playerList[id].UpdateScore(score);

		PlayerListSort();
	}

	public void UpdatePlayerScorePlus(string id, int score) {
		playerList[id].UpdateScorePlus(score);
		
		PlayerListSort();
	}

	/// <summary>
	/// Counts how many players will be dead once this hit lands, using the target's projected HP
	/// and every other row's current HP, before the target row is updated. When the count equals
	/// the number of rows, the timer stops and the listener is told the match was lost.
	/// </summary>
	public void UpdatePlayerHP(string id, int damege, int hp) {
		int playerDeadCt = 0;
		foreach (MultiPlayerItemContainer mptc in playerList.Values) {
			// The row is matched by its name label, which SetPlayer fills with the display name,
			// or with "player" when the participant is null.
			if (mptc.playerName.text == id) {
				if (damege > 0) {
					if (mptc.currentHP - damege == hp && hp <= 0) {
						playerDeadCt++;
					} else if (mptc.currentHP - damege <= 0) {
						playerDeadCt++;
					}
				} else {
					if (mptc.currentHP + damege == hp && hp <= 0) {
						playerDeadCt++;
					} else if (mptc.currentHP + damege <= 0) {
						playerDeadCt++;
					}
				}
			} else {
				if (mptc.currentHP <= 0) {
					playerDeadCt++;
				}
			}
		}
		playerList[id].UpdataHP(damege, hp);

		if (playerDeadCt == playerList.Count) {
			isStartTimmer = false;
			eventListenerFunction(false, false);
		}
	}

	public void UpdateDisconnectedPlayerHP(string id) {
		// Passing currentHP as both damege and hp drops the row to 0: 250 minus 250 gives 0, which
		// marks it dead.
		playerList[id].UpdataHP(playerList[id].currentHP, playerList[id].currentHP);
		int playerDeadCt = 0;
		foreach (MultiPlayerItemContainer mptc in playerList.Values) {
			if (mptc.currentHP <= 0) {
				playerDeadCt++;
			}
		}
		if (playerDeadCt == playerList.Count) {
			isStartTimmer = false;
			eventListenerFunction(false, false);
		}
	}

	public void UpdateBossHP(int hp) {
		currentBossHP = hp;
		Common.InGameController.UpdateBossHP((int)currentBossHP, GameDataBase.GetInstance().multiBossHP);

		// Reaching zero boss HP ends the game as a win right away, but only outside AI mode.
		if (currentBossHP <= 0 && !MultiAIManager.Instance.isMultiAIStart) {
			Common.InGameController.SendEndGame(true);

		}
	}

	/// <summary>
	/// A row's rank is the number of other rows with a strictly higher score, so ties share a rank:
	/// scores 50, 50 and 30 give ranks 0, 0 and 2. The rank is also written as the GameObject name,
	/// and the grid is repositioned after the names change.
	/// </summary>
	private void PlayerListSort() {
		int rank = 0;
		foreach(MultiPlayerItemContainer container1 in playerList.Values) {
			foreach(MultiPlayerItemContainer container2 in playerList.Values) {
				if (container1.player.DisplayName != container2.player.DisplayName) {
					if (container1.score < container2.score) {
						rank++;
					}
				}
			}
			container1.rank = rank;
			
			playerList[container1.player.DisplayName].gameObject.name = rank.ToString();
			rank = 0;
		}

		grid.repositionNow = true;
		grid.Reposition();

	}

	public void ResetTimmer() {
		// The label shows the configured clear time as mm:ss: 125 seconds gives "02:05".
		int minute = Mathf.FloorToInt(GameDataBase.GetInstance().multiBossClearTime / 60);  
		int seconds = Mathf.FloorToInt(GameDataBase.GetInstance().multiBossClearTime % 60); 
		timmerLabel.text = minute.ToString("00") + ":" + seconds.ToString("00");
		currentTime = GameDataBase.GetInstance().multiBossClearTime;
		isStartTimmer = false;
		
		timmerLabel.color = Color.white;
	}
	
	public void StartTimmer() {
		isStartTimmer = true;
	}
	
	public void PauseTimmer() {
		isStartTimmer = false;
	}
	
	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the countdown moves in
	/// fixed steps.
	/// </summary>
	void FixedUpdate() {
		if (isStartTimmer) {
			currentTime -= Time.deltaTime;
			if (currentTime <= 0) {
				currentTime = 0;
			}
			int minute = Mathf.FloorToInt(currentTime / 60);  
			int seconds = Mathf.FloorToInt(currentTime % 60); 
			// Under one minute only the seconds are shown, as "45" rather than "00:45".
			if (minute > 0) {
				timmerLabel.text = minute.ToString("00") + ":" + seconds.ToString("00");
			} else {
				timmerLabel.text = seconds.ToString("00");
			}
			if (currentTime < 20) {
				// warning
				timmerLabel.color = Color.red;
			}
			// At zero the result is decided by boss HP. In AI mode both end flags are set and
			// EndMulti is called directly; with no listener the game ends as a win. The timer is
			// then stopped so this runs only once.
			if (currentTime <= 0) {
				if (eventListenerFunction != null) {
					if (!MultiAIManager.Instance.isMultiAIStart) {
						if (currentBossHP <= 0) {
							Common.InGameController.SendEndGame(true);
						} else {
							Common.InGameController.SendEndGame(false);
						}
					} else {
						if (currentBossHP <= 0) {						
							NetworkManager.Instance.isPlayerEndGame[0] = true;
							NetworkManager.Instance.isPlayerEndGame[1] = true;
							Common.InGameController.EndMulti(true, false);
						} else {
							NetworkManager.Instance.isPlayerEndGame[0] = true;
							NetworkManager.Instance.isPlayerEndGame[1] = true;
							Common.InGameController.EndMulti(false, false);
						}
					}
				} else {
					NetworkManager.Instance.isPlayerEndGame[0] = true;
					NetworkManager.Instance.isPlayerEndGame[1] = true;
					Common.InGameController.EndMulti(true, false);
				}
				isStartTimmer = false;
			}
		}
	}

	/// <summary>
	/// Adds 10 points to the row keyed "Dummy" plus the clicked object's name.
	/// </summary>
	public void OnClickDebugButton(GameObject objectName) {

		int rank = int.Parse(objectName.name);

		UpdatePlayerScorePlus("Dummy" + objectName.name, 10);
	}
	
	
	
}
