/*
 * Runs one stage in the map scene for the play mode stored in GameManager, using the shared
 * profile in Common.mainUserInfo and the stage in Common.nowStageData. Start resets the labels and
 * counters, prepares the stage and, in multiplayer, registers the packet handlers before
 * stageController.GameStart begins play. The stage and player call back into UpdateScore,
 * UpdateEnemyCount, UpdateBossHP, GameClear and GameOver. In multiplayer, each score, hit and end
 * is also sent to the other players, and their packets update the top bar. Each end path (clear,
 * game over, mini game clock, match end) checks and sets isEndGame, so only the first one grants a
 * reward and shows a result.
 */
using System.Collections;
using Assets.Scripts.Util;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The map scene's controller: starts the stage for the current play mode, keeps the score, the
/// enemy count and the boss HP on screen, and ends the run with its result (clear, game over, the
/// mini game's clock or the multiplayer match).
/// </summary>
public class InGameController : MonoBehaviour
{
    public StageController stageController;
    public PlayerController playerController;
    public MiniGameTopViewContainer miniGameTopViewContainer;
    public MultiTopViewContainer multiTopViewContainer;
    public MultiResultContainer multiResultContainer;
    public BarricadeDefenseAlarmController barricadeDefenseAlarmController;
    public GameObject loadingTopPanel;
    public GameObject tntWarnigAlarmUI;
    public UILabel scoreLabel;
    public UILabel enemyCountLabel;
    public UILabel bossHPLabel;
    public UILabel tntCountLabel;

    public GameObject resultContainer;
    public GameObject resultSuccessTitle;
    public GameObject resultFailTitle;
    public UISprite resultMedalSprite;
    public UILabel resultScoreLabel;
    public UILabel resultRewardLabel;

    /// <summary>
    /// Reset to 0 in Start and grown by UpdateScore. It is compared against the stage's medal
    /// thresholds and shown on the result panel.
    /// </summary>
    public int totalScore;
    /// <summary>
    /// Seconds that StageClear, StageOver and MultiResult wait before showing their result.
    /// </summary>
    public float resultDelay = 1f;
    /// <summary>
    /// Set by whichever end path runs first, so later end calls return early. It also stops the
    /// computer rival's shots in FixedUpdate.
    /// </summary>
    private bool isEndGame;
    /// <summary>
    /// Counts the TNT bought in this run; each purchase raises the next price in TntPrice.
    /// </summary>
    private int tntBuyCount;
    /// <summary>
    /// The local player's own result, stored by SendEndGame and used once CheckAllEndGame sees that
    /// every player has ended.
    /// </summary>
    private bool isMultiSuccess;

    void Start()
    {
        // Started straight from the map scene, as in the editor: the data and profile load here.
        if (!Prefs.init)
        {
            Prefs.Initialize();
            LocalStringDatabase.Initialize(Common.GetSystemLanguage());
            GameDataBase.GetInstance().LoadData();
            Common.mainUserInfo = new UserInfo();
            Common.mainUserInfo.LoadData();
        }
        // With no stage chosen before the scene loaded, the first stage is played.
        if (Common.nowStageData == null)
            Common.nowStageData = GameDataBase.GetInstance().GetStageData(0);

        // The totals are recomputed before the run, so GrantResult's reward boost matches the
        // cards equipped now.
        GameManager.Instance.SetTotalUserCurrentSurvivorsData();
        totalScore = 0;
        isEndGame = false;
        scoreLabel.text = "0";
        tntBuyCount = 0;
        tntCountLabel.text = Common.mainUserInfo.currentTNTCount.ToString();
        tntWarnigAlarmUI.SetActive(false);
        resultContainer.SetActive(false);
        multiResultContainer.gameObject.SetActive(false);
        // The live count and the total both start at the stage's zombie count, for example
        // "30/30".
        UpdateEnemyCount(Common.nowStageData.zombieCount, Common.nowStageData.zombieCount);

        GamePlayMode mode = GameManager.Instance.gamePlayMode;
        miniGameTopViewContainer.gameObject.SetActive(mode == GamePlayMode.Mini);
        multiTopViewContainer.gameObject.SetActive(mode == GamePlayMode.Multi);

        // The stage is prepared before the mode-specific setup, and GameStart runs only after the
        // multiplayer handlers are in place.
        stageController.Init(Common.nowStageData);
        if (mode == GamePlayMode.Mini)
        {
            miniGameTopViewContainer.Init(EndMiniGame);
            miniGameTopViewContainer.StartTimmer();
        }
        else if (mode == GamePlayMode.Multi)
        {
            multiTopViewContainer.Init(EndMulti);
            multiTopViewContainer.StartTimmer();
            UpdateBossHP(GameDataBase.GetInstance().multiBossHP, GameDataBase.GetInstance().multiBossHP);
            // Restarts the computer rival's shot clock for this match.
            MultiAIManager.Instance.aiBossShotTime = 0f;

            // What the other players send during a match against them.
            NetworkManager network = NetworkManager.Instance;
            // These handlers are registered only for a match against other players; in a match
            // against the computer no packets are expected.
            if (!MultiAIManager.Instance.isMultiAIStart)
            {
                network.SetEventRecvFunction(PacketHeader.HitBoss, OnRecvHitBoss);
                network.SetEventRecvFunction(PacketHeader.PlayerScore, OnRecvPlayerScore);
                network.SetEventRecvFunction(PacketHeader.PlayerHit, OnRecvPlayerHit);
                network.SetEventRecvFunction(PacketHeader.EndGame, OnRecvEndGame);
                network.OnDisconnectedRival = OnDisconnectedRival;
                // Both disconnect callbacks end the local match in the same way.
                network.OnDisconnected = network.OnPlayDisconnected = OnDisconnected;
            }
        }
        stageController.GameStart();
    }

    void FixedUpdate()
    {
        // The computer rival shoots the boss on its own clock while the match runs.
        if (GameManager.Instance.gamePlayMode == GamePlayMode.Multi && MultiAIManager.Instance.isMultiAIStart
            && multiTopViewContainer.isStartTimmer && !isEndGame)
        {
            // Time accumulates, and the clock resets to 0 on each shot, so any time past the delay
            // is dropped. With a delay of 2, a clock reaching 2.02 fires one shot and starts again
            // from 0.
            MultiAIManager.Instance.aiBossShotTime += Time.deltaTime;
            if (MultiAIManager.Instance.aiBossShotTime >= GameDataBase.GetInstance().multi_AI_ShotDelayTime)
            {
                MultiAIManager.Instance.aiBossShotTime = 0f;
                MultiAIManager.Instance.AIBossShot();
            }
        }
    }

    public void UpdateScore(int score, bool isHeadShot, ZombieType zombieType, bool isSurvivorShot)
    {
        totalScore += score;
        scoreLabel.text = totalScore.FormatComma();
        // Any kill other than the boss sets the first-kill achievement flag.
        if (zombieType != ZombieType.Zombie_Boss)
            Common.mainUserInfo.achievementFirstKill = true;

        // The running total is sent, not the points just scored, so a receiver replaces the shown
        // score rather than adding to it.
        if (GameManager.Instance.gamePlayMode == GamePlayMode.Multi)
        {
            multiTopViewContainer.UpdatePlayerScore(NetworkManager.Instance.myPlayer.DisplayName, totalScore);
            Packet_PlayerScore packet = new Packet_PlayerScore();
            packet.header = PacketHeader.PlayerScore.ToString();
            packet.displayPlayerId = NetworkManager.Instance.myPlayer.DisplayName;
            packet.playerScore = totalScore;
            NetworkManager.Instance.SendPacket<Packet_PlayerScore>(packet);
        }
    }

    public void UpdateEnemyCount(int liveCount, int totalCount)
    {
        enemyCountLabel.text = liveCount + "/" + totalCount;
    }

    public void UpdateBossHP(int hp, int maxHp)
    {
        bossHPLabel.text = hp + "/" + maxHp;
    }

    /// <summary>
    /// The TNT button: while no blast is under way, sets off an owned TNT; with none left, offers
    /// one for Dia, dearer with each one bought in this run.
    /// </summary>
    public void OnClickTNT()
    {
        // A press during a blast is ignored and uses no TNT.
        if (stageController.tntBombController.isBomb)
            return;
        if (Common.mainUserInfo.currentTNTCount > 0)
        {
            Common.mainUserInfo.currentTNTCount -= 1;
            // The profile is saved at once, so the spent TNT stays spent even if the run is left.
            Common.mainUserInfo.SaveData();
            tntCountLabel.text = Common.mainUserInfo.currentTNTCount.ToString();
            stageController.tntBombController.TntBomb();
            return;
        }
        int price = TntPrice();
        // Without enough cash, only a message is shown and nothing is bought.
        if (price > Common.mainUserInfo.cash)
        {
            PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_NotEnoughCashDesc"), PopupType.MB_OK);
            return;
        }
        // Pressing OK sends OnBuyTNT to this object by name.
        PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"),
            string.Format(StringDatabase.GetString("UI_BuyInGameTNTDesc"), price), PopupType.MB_OKCancle, gameObject, "OnBuyTNT");
    }

    private int TntPrice()
    {
        // With a base price of 10 and a step of 5, the price is 10 for the first purchase, 15 for
        // the second and 20 for the third.
        return GameDataBase.GetInstance().inGameTNTBuyPrice + GameDataBase.GetInstance().inGameTNTBuyUpPrice * tntBuyCount;
    }

    public void OnBuyTNT()
    {
        // The price is taken before tntBuyCount grows, so the charge matches the price the dialog
        // showed.
        Common.mainUserInfo.SetUserCash(-TntPrice(), "InGameBuyTNT");
        tntBuyCount++;
        Common.mainUserInfo.currentTNTCount += 1;
        // The TNT count is now above zero, so this call uses the bought TNT right away. If a blast
        // is under way, the TNT is kept.
        OnClickTNT();
    }

    public void OnTntWarringlarmUI(bool isShow)
    {
        tntWarnigAlarmUI.SetActive(isShow);
        // The alarm coroutine starts only when the warning is shown; hiding it starts nothing.
        if (isShow)
            StartCoroutine(barricadeDefenseAlarmController.StartAlarm());
    }

    /// <summary>
    /// Every zombie is gone with HP left: the medal the score reaches, its gold, and the next stage.
    /// </summary>
    public void GameClear()
    {
        // A mini game has no medals, so a clear ends it the same way its clock does. EndMiniGame
        // does its own isEndGame check.
        if (GameManager.Instance.gamePlayMode == GamePlayMode.Mini)
        {
            EndMiniGame();
            return;
        }
        if (isEndGame)
            return;
        isEndGame = true;
        StartCoroutine(StageClear());
    }

    /// <summary>
    /// The result waits for the last zombie's fall, so that the shot that killed it scores.
    /// </summary>
    private IEnumerator StageClear()
    {
        yield return new WaitForSeconds(resultDelay);
        StageData stageData = Common.nowStageData;
        // MedalType.Size stands for no medal here, with no gold.
        MedalType medal = MedalType.Size;
        int rewardGold = 0;
        // The thresholds are checked from the highest down. With score0/1/2 of 1000/2000/3000, a
        // score of 2500 earns silver and rewardGold1, while 800 earns no medal and 0 gold.
        if (totalScore >= stageData.score2)
        {
            medal = MedalType.Mark_GoldSkull;
            rewardGold = stageData.rewardGold2;
        }
        else if (totalScore >= stageData.score1)
        {
            medal = MedalType.Mark_SilverSkull;
            rewardGold = stageData.rewardGold1;
        }
        else if (totalScore >= stageData.score0)
        {
            medal = MedalType.Mark_BronzeSkull;
            rewardGold = stageData.rewardGold0;
        }

        UserInfo userInfo = Common.mainUserInfo;
        int stageIndex = stageData.index;
        MedalType savedMedal = userInfo.currentMedalTypes[stageIndex];
        // A medal is recorded only if one was earned and the stage had none, or it ranks higher in
        // MedalType's order than the saved one. A worse replay leaves the saved medal.
        if (medal != MedalType.Size && (savedMedal == MedalType.Size || medal > savedMedal))
            userInfo.currentMedalTypes[stageIndex] = medal;
        // The next stage unlocks only when the furthest reached stage is cleared; replaying an
        // earlier one leaves the progress as it is.
        if (stageIndex == userInfo.currentStageIndex)
            userInfo.currentStageIndex = stageIndex + 1;
        if (stageIndex == 0)
            userInfo.isClearStageTuto = true;

        GrantResult(true, medal, rewardGold);

        // At the configured stage, the review prompt is offered and its show count in the prefs
        // goes up by one each time.
        if (stageIndex == GameDataBase.GetInstance().showReviewPopupStageClearIndex)
        {
            Prefs.SetInt(PrefsKeys.ReviewPopupShowCount, Prefs.GetInt(PrefsKeys.ReviewPopupShowCount, 0) + 1);
            PopupDialogController.Create(StringDatabase.GetString("UI_ReviewTitle"), StringDatabase.GetString("UI_ReviewDesc"),
                PopupType.MB_OKCancle, gameObject, "OnReview");
        }
    }

    public void OnReview()
    {
        Application.OpenURL(GameDataBase.GetInstance().marketUrl);
    }

    /// <summary>
    /// HP ran out: the stage's fail gold; in endless mode the best score is kept.
    /// </summary>
    public void GameOver()
    {
        if (isEndGame)
            return;
        isEndGame = true;
        StartCoroutine(StageOver());
    }

    private IEnumerator StageOver()
    {
        yield return new WaitForSeconds(resultDelay);
        UserInfo userInfo = Common.mainUserInfo;
        // The endless mode grants no fail gold. Other modes grant the stage's failRewardGold.
        int rewardGold = GameManager.Instance.gamePlayMode == GamePlayMode.Infiniti ? 0 : Common.nowStageData.failRewardGold;
        // The best score is replaced only by a strictly higher one.
        if (GameManager.Instance.gamePlayMode == GamePlayMode.Infiniti && totalScore > userInfo.infinitiModeBestScore)
            userInfo.infinitiModeBestScore = totalScore;

        GrantResult(false, MedalType.Size, rewardGold);
    }

    /// <summary>
    /// Grants the run's gold with the equipped survivors' reward boost (a whole-number percentage,
    /// as the multiplayer result adds it), then shows the result.
    /// </summary>
    private void GrantResult(bool isSuccess, MedalType medal, int rewardGold)
    {
        // The boost is added on top of the base gold and truncated. For example, 200 gold at 15
        // gives 200 + 30 = 230, and 150 at 15 gives 150 + 22 = 172.
        rewardGold += (int)(rewardGold * GameManager.Instance.totalSurvivorsRewardPer / 100);
        Common.mainUserInfo.SetUserGold(rewardGold, isSuccess ? "StageClearRewardGold" : "StageFailRewardGold");
        // Achievements and the leaderboard update after the gold is granted and before the result
        // panel opens.
        SocialManager.Instance.UpdateAchievementDatas();
        SocialManager.Instance.UpdateLeaderBoard(GameManager.Instance.gamePlayMode);
        SoundManager.Instance.PlaySFX(isSuccess ? "std_clearstage" : "std_failstage");
        ShowResult(isSuccess, medal, rewardGold);
    }

    /// <summary>
    /// The mini game's clock ran out: the zombies are cleared and the result shows.
    /// </summary>
    public void EndMiniGame()
    {
        if (isEndGame)
            return;
        isEndGame = true;

        // The clock stops first, so it cannot end the game a second time; the mini game grants no
        // medal and no gold.
        miniGameTopViewContainer.PauseTimmer();
        stageController.DestroyMiniGame();
        Common.mainUserInfo.SaveData();
        SoundManager.Instance.PlaySFX("std_clearstage");
        ShowResult(true, MedalType.Size, 0);
    }

    private void ShowResult(bool isSuccess, MedalType medal, int rewardGold)
    {
        tntWarnigAlarmUI.SetActive(false);
        resultSuccessTitle.SetActive(isSuccess);
        resultFailTitle.SetActive(!isSuccess);
        // With no medal, the sprite is hidden, though its name is still set.
        resultMedalSprite.gameObject.SetActive(medal != MedalType.Size);
        resultMedalSprite.spriteName = medal.ToString();
        resultScoreLabel.text = totalScore.FormatComma();
        resultRewardLabel.text = rewardGold.FormatComma();
        resultContainer.SetActive(true);
    }

    /// <summary>
    /// The result's button: back to the lobby.
    /// </summary>
    public void OnClickResultOK()
    {
        // The loading panel covers the screen while the lobby loads.
        loadingTopPanel.SetActive(true);
        StartCoroutine(GoLobby());
    }

    private IEnumerator GoLobby()
    {
        // Single mode replaces this scene entirely with the lobby.
        AsyncOperation asyncSceneOper = SceneManager.LoadSceneAsync("Lobby", LoadSceneMode.Single);
        while (!asyncSceneOper.isDone)
            yield return null;
    }

    public void SendHitBoss(int damage, int bossHP)
    {
        Packet_HitBoss packet = new Packet_HitBoss();
        packet.header = PacketHeader.HitBoss.ToString();
        packet.displayPlayerId = NetworkManager.Instance.myPlayer.DisplayName;
        packet.damege = damage;
        packet.bossHP = bossHP;
        NetworkManager.Instance.SendPacket<Packet_HitBoss>(packet);
    }

    public void SendEndGame(bool isSuccess)
    {
        isMultiSuccess = isSuccess;
        // Slot 0 of the end flags belongs to the local player; rivals use their slot + 1.
        NetworkManager.Instance.isPlayerEndGame[0] = true;
        Packet_EndGame packet = new Packet_EndGame();
        packet.header = PacketHeader.EndGame.ToString();
        packet.displayPlayerId = NetworkManager.Instance.myPlayer.DisplayName;
        packet.isSuccess = isSuccess;
        NetworkManager.Instance.SendPacket<Packet_EndGame>(packet);
        // If every rival has already ended, this call ends the match at once.
        CheckAllEndGame();
    }

    private void OnRecvHitBoss(string recvPacketStr)
    {
        Packet_HitBoss packet = JsonMapper.ToObject<Packet_HitBoss>(recvPacketStr);
        // The rival's damage and the boss HP it reported are passed to the local boss.
        stageController.BossShoot(false, packet.damege, packet.bossHP, true, false);
    }

    private void OnRecvPlayerScore(string recvPacketStr)
    {
        Packet_PlayerScore packet = JsonMapper.ToObject<Packet_PlayerScore>(recvPacketStr);
        multiTopViewContainer.UpdatePlayerScore(packet.displayPlayerId, packet.playerScore);
    }

    private void OnRecvPlayerHit(string recvPacketStr)
    {
        Packet_PlayerHit packet = JsonMapper.ToObject<Packet_PlayerHit>(recvPacketStr);
        multiTopViewContainer.UpdatePlayerHP(packet.displayPlayerId, packet.damege, packet.playerHP);
    }

    private void OnRecvEndGame(string recvPacketStr)
    {
        SetRivalEndGame(JsonMapper.ToObject<Packet_EndGame>(recvPacketStr).displayPlayerId);
        CheckAllEndGame();
    }

    /// <summary>
    /// A rival who drops out is marked on the top bar and no longer waited for.
    /// </summary>
    private void OnDisconnectedRival(string displayName)
    {
        // The drop is marked only for a rival shown on the top bar, but the rival is always
        // counted as ended.
        if (multiTopViewContainer.playerList.ContainsKey(displayName))
            multiTopViewContainer.UpdateDisconnectedPlayerHP(displayName);
        SetRivalEndGame(displayName);
        CheckAllEndGame();
    }

    private void OnDisconnected()
    {
        // On losing its own connection, the player wins only if the boss HP on the top bar has
        // reached zero.
        EndMulti(multiTopViewContainer.currentBossHP <= 0, true);
    }

    /// <summary>
    /// A rival's end flag is its slot + 1; slot 0 is the local player's.
    /// </summary>
    private void SetRivalEndGame(string displayName)
    {
        // Rivals are matched by display name and empty slots are skipped. For example, a match in
        // slot 1 sets end flag 2.
        for (int i = 0; i < NetworkManager.Instance.rivalPlayer.Length; i++)
            if (NetworkManager.Instance.rivalPlayer[i] != null && NetworkManager.Instance.rivalPlayer[i].DisplayName == displayName)
                NetworkManager.Instance.isPlayerEndGame[i + 1] = true;
    }

    /// <summary>
    /// The match ends once the local player and every rival on the top bar have ended, with the
    /// result the local player reported.
    /// </summary>
    private void CheckAllEndGame()
    {
        NetworkManager network = NetworkManager.Instance;
        // Nothing ends until the local player has sent an end.
        if (!network.isPlayerEndGame[0])
            return;
        // A rival missing from the top bar is not waited for.
        for (int i = 0; i < network.rivalPlayer.Length; i++)
            if (network.rivalPlayer[i] != null && multiTopViewContainer.playerList.ContainsKey(network.rivalPlayer[i].DisplayName) && !network.isPlayerEndGame[i + 1])
                return;
        EndMulti(isMultiSuccess);
    }

    /// <summary>
    /// The match is over: the clock and the boss stop and the result shows; a play is counted.
    /// </summary>
    public void EndMulti(bool isSuccess, bool isDisconnected = false)
    {
        if (isEndGame)
            return;
        isEndGame = true;

        // The clock and the boss stop at once; the result follows after resultDelay.
        multiTopViewContainer.PauseTimmer();
        stageController.DestroyBoss();
        StartCoroutine(MultiResult(isSuccess));
    }

    private IEnumerator MultiResult(bool isSuccess)
    {
        yield return new WaitForSeconds(resultDelay);
        tntWarnigAlarmUI.SetActive(false);
        multiResultContainer.SetResult(isSuccess);
        // The play count and the leaderboard are updated whatever the result or the cause of the
        // end.
        Common.mainUserInfo.multiPlayCount += 1;
        Common.mainUserInfo.SaveData();
        SocialManager.Instance.UpdateLeaderBoard(GamePlayMode.Multi);
    }
}
