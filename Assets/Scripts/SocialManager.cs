/*
 * Keeps achievement and leaderboard state for the Ultimate Mobile game service. Initialize must
 * run before any update: it registers every AchievementData and LeaderboardData from GameDataBase
 * with UltimateMobileSettings, builds the per-achievement trackers and records the first two
 * leaderboard names. When the service reports loaded achievements, completion flags are synced
 * once from the server. After that, UpdateAchievementDatas re-evaluates each unfinished
 * achievement against the current UserInfo and unlocks it when its condition is met, and
 * UpdateLeaderBoard submits one score per play mode.
 */
using UnityEngine;
using System.Collections.Generic;
using SA.Common.Pattern;

// 소셜시스템 관리

public class SocialManager : MonoBehaviour {

	private static SocialManager _instance;
	/// <summary>
	/// Lazily creates a persistent GameObject hosting the instance on first access. Awake therefore
	/// runs during AddComponent and subscribes to the achievements-loaded event.
	/// </summary>
	public static SocialManager Instance{
		get{
			if(_instance == null){
				GameObject sigletonObj = new GameObject("SocialManager");
				_instance = sigletonObj.AddComponent<SocialManager>();
				DontDestroyOnLoad(sigletonObj);
			}
			return _instance;
		}
	}

    private string LEADERBOARD_NAME_1 = string.Empty;
    private string LEADERBOARD_NAME_2 = string.Empty;

	/// <summary>
	/// Set once the server's completion states have been copied into the trackers; later load
	/// events are ignored.
	/// </summary>
	public bool isAchievemnetSync;

	private Dictionary<string,SocialAchievementData> socialAchievementDatas;

	/// <summary>
	/// Tracks one achievement: its service ids, the threshold completeValue, and whether it is
	/// already complete, so this tracker never unlocks it twice.
	/// </summary>
	public class SocialAchievementData{

		public SocialAchievementType achievementType = SocialAchievementType.Size;
		public string achievementId;
		public string iOSId;
		public string androidId;
		public int completeValue;
		public bool isComplete;

		public SocialAchievementData(SocialAchievementType achievementType,
			string achievementId, string iOSId, string androidId, int	completeValue){
			this.achievementType = achievementType;
			this.achievementId = achievementId;
			this.iOSId = iOSId;
			this.androidId = androidId;
			this.completeValue = completeValue;
		}

		public void UpdateDataValue(UserInfo userInfo){
			if(isComplete)
				return;

			bool isProgress = false;
			int completeSkullValueCount = 0;

			switch(achievementType){
			case SocialAchievementType.StageClear:
				if(userInfo.currentStageIndex >= completeValue)
					isProgress = true;
				break;
			case SocialAchievementType.Mark_BronzeSkull:
				// Counts medals whose enum value is at or above Mark_BronzeSkull, other than
				// MedalType.Size. For example, three such medals with completeValue 2 unlock the
				// achievement.
				for(int i = 0; i < userInfo.currentMedalTypes.Length; i++){
					if(MedalType.Mark_BronzeSkull <= userInfo.currentMedalTypes[i] 
						&& userInfo.currentMedalTypes[i] != MedalType.Size
					){
						completeSkullValueCount++;
					}
				}
				if(completeSkullValueCount >= completeValue)
					isProgress = true;
				break;
			case SocialAchievementType.Mark_SilverSkull:
				for(int i = 0; i < userInfo.currentMedalTypes.Length; i++){
					if(MedalType.Mark_SilverSkull <= userInfo.currentMedalTypes[i] 
						&& userInfo.currentMedalTypes[i] != MedalType.Size
					){
						completeSkullValueCount++;
					}
				}
				if(completeSkullValueCount >= completeValue)
					isProgress = true;
				break;
			case SocialAchievementType.Mark_GoldSkull:
				for(int i = 0; i < userInfo.currentMedalTypes.Length; i++){
					// The gold count includes only exact Mark_GoldSkull medals.
					if(userInfo.currentMedalTypes[i] == MedalType.Mark_GoldSkull 
						&& userInfo.currentMedalTypes[i] != MedalType.Size
					){
						completeSkullValueCount++;
					}
				}
				if(completeSkullValueCount >= completeValue)
					isProgress = true;
				break;
			case SocialAchievementType.FirstKill:
				if(userInfo.achievementFirstKill == true)
					isProgress = true;
				break;
			case SocialAchievementType.FirstDamage:
				if(userInfo.achievementFirstDamage == true)
					isProgress = true;
				break;
			case SocialAchievementType.SurvivorBuy:
				// Evaluated only once the player has reached the survivor-menu unlock stage. A
				// survivor counts as bought when its entry is above zero.
				if(Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().survivorMenuUnLockStageIndex){
					int buyCount = 0;
					for(int i = 0; i < userInfo.survivors.Length; i++){
						if(0 < userInfo.survivors[i])
							buyCount++;
					}
					if(buyCount >= completeValue)
	                    isProgress = true;
				}
				break;
			default:
				break;
			}

			// Marks the tracker complete locally, then asks the service to unlock it by the shared
			// achievement id.
			if(isProgress){
				isComplete = true;
				UM_GameServiceManager.Instance.UnlockAchievement(achievementId);
			}
		}
	}
		
	void Awake(){
		UM_GameServiceManager.ActionAchievementsInfoLoaded += ActionLoadAchievementsInfo;
	}

	public void Initialize(){
		UltimateMobileSettings.Instance.Achievements.Clear();
		socialAchievementDatas = new Dictionary<string, SocialAchievementData>();
		// Set Achievement
		foreach(AchievementData achievementData in GameDataBase.GetInstance().achievementDatase){
			// Keyed by the data's name; Dictionary.Add throws an ArgumentException on a duplicate
			// name.
			socialAchievementDatas.Add(achievementData.name, new SocialAchievementData(achievementData.type, achievementData.socialId, achievementData.iosCode, achievementData.aosCode, achievementData.completeValue));
		}

		foreach(SocialAchievementData socialAchivementData in socialAchievementDatas.Values){
			UM_Achievement adr_Achievement = new UM_Achievement();
			adr_Achievement.id = socialAchivementData.achievementId;
			adr_Achievement.IOSId = socialAchivementData.iOSId;
			adr_Achievement.AndroidId = socialAchivementData.androidId;
			UltimateMobileSettings.Instance.AddAchievement(adr_Achievement);
		}

		// Set LeaderBoard
		UltimateMobileSettings.Instance.Leaderboards.Clear();
        int index = 0;
        foreach(LeaderboardData leaderBoardData in GameDataBase.GetInstance().leaderboardDatase){
            UM_Leaderboard adr_Leaderboard = new UM_Leaderboard();
            adr_Leaderboard.id = leaderBoardData.name;
            adr_Leaderboard.IOSId = leaderBoardData.iosCode;
            adr_Leaderboard.AndroidId = leaderBoardData.aosCode;
            UltimateMobileSettings.Instance.AddLeaderboard(adr_Leaderboard);

            // Only the first two leaderboard entries are remembered, used for the infinite-mode
            // and multiplayer submissions respectively.
            if(index == 0)
                LEADERBOARD_NAME_1 = leaderBoardData.name;
            else if(index == 1)
                LEADERBOARD_NAME_2 = leaderBoardData.name;

            index++;
        }
	}

	private void ActionLoadAchievementsInfo(UM_Result result){
		if(result.IsSucceeded)	{
			if(!isAchievemnetSync){
				foreach(SocialAchievementData socialAchivementData in socialAchievementDatas.Values){
					// An achievement counts as complete when the service reports its progress in
					// steps as exactly 1.
					socialAchivementData.isComplete = UM_GameServiceManager.Instance.GetAchievementProgressInSteps(socialAchivementData.achievementId) == 1;
				}

				isAchievemnetSync = true;
			}
		}
	}

	public void UpdateAchievementDatas(){
		// Does nothing unless the service is connected and a main user exists. Requires Initialize
		// to have built the trackers.
		if(UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
			return;

		UserInfo userInfo = Common.mainUserInfo;
		if(userInfo == null)
			return;
		
		foreach(SocialAchievementData socialAchivementData in socialAchievementDatas.Values){
			socialAchivementData.UpdateDataValue(userInfo);
		}
	}

	public void UpdateLeaderBoard(GamePlayMode gamePlayMode){
		if(UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
			return;
		
        // Infiniti submits the best score to the first leaderboard and Multi submits the play
        // count to the second; other modes submit nothing.
        if(gamePlayMode == GamePlayMode.Infiniti)
			UM_GameServiceManager.Instance.SubmitScore(LEADERBOARD_NAME_1, Common.mainUserInfo.infinitiModeBestScore);
        else if(gamePlayMode == GamePlayMode.Multi)
            UM_GameServiceManager.Instance.SubmitScore(LEADERBOARD_NAME_2, Common.mainUserInfo.multiPlayCount);
	}
}
