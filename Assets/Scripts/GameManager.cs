using UnityEngine;

/// <summary>
/// Game-wide state that outlives scene loads: the play mode, the lobby menu to open on return, the
/// cross-promotion banner, the more-games flag, the interstitial count, the string language and
/// the equipped survivors' totals.
/// </summary>
public class GameManager : MonoBehaviour
{
    private static GameManager _instance;

    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("GameManager");
                _instance = go.AddComponent<GameManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    public GamePlayMode gamePlayMode = GamePlayMode.None;
    public SelectedLobbyType jumpSelectedLobbyMenuType = SelectedLobbyType.Size;

    public Texture2D crossPromotionBannerImage = null;
    public string crossPromotionBannerImage_url = string.Empty;
    public string crossPromotionBannerLink_url = string.Empty;
    public bool crossPromotionBannerShowed = true;
    public bool isFirstShowMoreGame = false;
    public int showedInterstitialAdCount = 0;

    public LanguageType defalutLanguage = LanguageType.English;

    public float totalSurvivorsShortPer;
    public float totalSurvivorsLongPer;
    public float totalSurvivorsRewardPer;
    public float totalSurvivorsMinusTimeShort;
    public float totalSurvivorsMinusTimeLong;

    void Awake()
    {
        defalutLanguage = Common.GetSystemLanguage();
    }

    /// <summary>
    /// Sums the equipped cards' abilities. The shot times are the default times less the cards'
    /// minus times.
    /// </summary>
    public void SetTotalUserCurrentSurvivorsData()
    {
        totalSurvivorsShortPer = 0;
        totalSurvivorsLongPer = 0;
        totalSurvivorsRewardPer = 0;
        float minusTimeShort = 0;
        float minusTimeLong = 0;

        for (int i = 0; i < Common.mainUserInfo.currentSurvivors.Length; i++)
        {
            int cardIndex = Common.mainUserInfo.currentSurvivors[i];
            if (cardIndex < 0)
                continue;

            SurvivorCardData card = GameDataBase.GetInstance().GetSurvivorCardData(cardIndex);
            totalSurvivorsShortPer += card.shortPer;
            totalSurvivorsLongPer += card.longPer;
            totalSurvivorsRewardPer += card.rewardPer;
            minusTimeShort += card.shotMinusTimeShort;
            minusTimeLong += card.shotMinusTimeLong;
        }

        totalSurvivorsMinusTimeShort = GameDataBase.GetInstance().survivorsShotDefaultTimeShort - minusTimeShort;
        totalSurvivorsMinusTimeLong = GameDataBase.GetInstance().survivorsShotDefaultTimeLong - minusTimeLong;
    }
}
