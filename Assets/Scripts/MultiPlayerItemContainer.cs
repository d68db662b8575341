/*
 * Drives one player's row on the multiplayer scoreboard: SetPlayer fills the row once, and later
 * score and HP updates change its labels until the player's HP reaches 0, after which every update
 * is ignored. A row reaching 0 HP shows the death background and, outside AI mode, ends the game
 * as a loss.
 */
using UnityEngine;

public class MultiPlayerItemContainer : MonoBehaviour {

	public UITexture playerIcon;
	public UISprite playerFlag;
	public UISprite bgLine;
	public UISprite myBgLine;
	public UISprite playerDieBG;
	public UILabel playerName;
	public UILabel playerScore;
	public UILabel playerHP;

	public UserInfo playerUserinfo;

	public int score;
	public int rank;
	public int currentHP;

	public GP_Participant player;

	/// <summary>
	/// rank is only stored here; MultiTopViewContainer later overwrites it on each sort. With no
	/// participant the name falls back to "player", and the flag falls back to the "none" sprite
	/// when the country code gives an empty name.
	/// </summary>
	public void SetPlayer(bool isMainPlayer, int rank,  GP_Participant player, UserInfo playerUserinfo) {

		this.rank = rank;
		this.player = player;
		this.playerUserinfo = playerUserinfo;

		playerDieBG.gameObject.SetActive(false);

		this.score = 0;


		if (isMainPlayer) {
			bgLine.gameObject.SetActive(false);
			myBgLine.gameObject.SetActive(true);
		} else {
			bgLine.gameObject.SetActive(true);
			myBgLine.gameObject.SetActive(false);
		}
		playerScore.text = this.score.ToString("#,##0");

		if (player == null) {
			playerName.text = "player";
		} else {
			playerName.text = player.DisplayName;
		}

		this.currentHP = playerUserinfo.currentHP;
		playerHP.text = this.currentHP.ToString("#,##0");

		if (player != null && player.BigPhoto != null) {
			playerIcon.mainTexture = player.BigPhoto;
		}
		string spriteName = CountryCodeDatabase.GetNationalFlagName(playerUserinfo.countryCode);
		if (spriteName != string.Empty) {
			playerFlag.spriteName = spriteName;
		} else {
			playerFlag.spriteName = "none";
		}
	}

	public void UpdateScore(int score) {
		// The row is frozen once dead, so a dead player's score stays at its last value.
		if (currentHP <= 0) {
			return;
		}

		this.score = score;
		playerScore.text = this.score.ToString("#,##0");

	}

	/// <summary>
	/// For nonzero damege both branches leave currentHP at currentHP minus damege (100 and 30 give
	/// 70 whether hp is 70 or 50), and a negative damege is added the same way (100 and -20 give
	/// 80); hp is used directly only when damege is 0.
	/// </summary>
	public void UpdataHP(int damege, int hp) {

		if (currentHP <= 0) {
			return;
		}

		if (damege > 0) {
			if (currentHP - damege == hp) {
				currentHP = hp;
			} else {
				currentHP -= damege;
			}

		} else if (damege == 0) {
			currentHP = hp;
		} else {

			if (currentHP + damege == hp){
				currentHP = hp;
			}else {
				currentHP +=damege;
			}
		}

		// The value is clamped at 0 so the label reads "0", which is the test below that triggers
		// the game end.
		if (currentHP <= 0) {
			currentHP = 0;
			playerDieBG.gameObject.SetActive(true);
		}

		playerHP.text = currentHP.ToString("#,##0");
		if (playerHP.text == "0") {
			playerDieBG.gameObject.SetActive(true);

			if (!MultiAIManager.Instance.isMultiAIStart) {
				Common.InGameController.SendEndGame(false);
			}
		}
	}

	public void UpdateScorePlus(int score) {
		if (currentHP <= 0) {
			return;
		}
		
		this.score += score;
		playerScore.text = this.score.ToString("#,##0");
	}
}
