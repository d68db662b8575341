/*
 * Plays whole stages, the mini game and endless mode by tapping lobby and in-game handlers and
 * advancing engine time. Helpers kill zombies directly or through tap paths. The tests then check
 * results, medals, gold, stage progress, TNT stock, zombie kinds and survivor effects. StartStage
 * puts the profile values into Common.mainUserInfo before the lobby taps that start the stage.
 */
using System.Linq;
using UnityEngine;

public class StagePlayTests
{
    static ZombieMoveController[] Zombies()
    {
        // Only zombies whose isDie is false count, so killed zombies that are still in the scene
        // are left out.
        return Object.FindObjectsOfType<ZombieMoveController>().Where(z => !z.isDie).ToArray();
    }

    /// <summary>Plays on, shooting each zombie that comes within `range` of the barricade in the head.</summary>
    static void PlayShooting(float seconds, float range)
    {
        // The frame count is seconds divided by Engine.FrameTime, rounded up by the < test. After
        // each Step, every live zombie closer than range in z is hit for its whole hp and scored
        // as a headshot.
        for (int frame = 0; frame < seconds / Engine.FrameTime; frame++)
        {
            Engine.Step();
            foreach (ZombieMoveController zombie in Zombies().Where(z => z.transform.position.z < range))
            {
                zombie.HitBullet(zombie.hp);
                zombie.OnHitScore(zombie.headShotScore, true);
            }
        }
    }

    /// <summary>Starts a zombie of that prefab walking down a lane, as the stage spawns one.</summary>
    static ZombieMoveController Spawn(StageController stage, string prefab, int path)
    {
        // Parsing the prefab name as a ZombieType requires the prefab to be named after an enum
        // member. OnStart runs before StartMove.
        GameObject go = Object.Instantiate(Resources.Load("Prefabs/Zombie/" + prefab), Vector3.zero, Quaternion.identity, stage.walkers.transform) as GameObject;
        ZombieMoveController zombie = go.GetComponent<ZombieMoveController>();
        zombie.pathContainer = stage.zombieMovePath[path];
        zombie.zombieType = Assets.Scripts.Util.EnumUtil<ZombieType>.Parse(prefab);
        zombie.OnStart();
        zombie.StartMove();
        return zombie;
    }

    static InGameController StartStage(int stageIndex, int hp = 100, bool keepProfile = false)
    {
        // keepProfile lets a test change the profile after its own ToLobby, such as TNT count,
        // cash or survivors, without that change being reset.
        if (!keepProfile)
            Game.ToLobby();
        Common.mainUserInfo.currentStageIndex = stageIndex;
        Common.mainUserInfo.currentHP = hp;
        Game.Tap("Lobby/battleViewContainer", "OnClickStage");
        Game.Tap("Lobby/stageViewContainer", "OnQuickStartStage");
        Game.Tap("Lobby/stageViewContainer", "OnStartStage");
        // 1.2 s of engine time passes before Common.InGameController is read.
        Engine.Run(1.2f);
        return Common.InGameController;
    }

    [Fact]
    public void ClearingAStageGivesMedalGoldAndTheNextStage()
    {
        InGameController game = StartStage(1);
        Assert.Equal("Map_1", UnityEngine.SceneManagement.SceneManager.activeScene);
        Assert.Equal("4/4", game.enemyCountLabel.text);
        bool alarm = false;
        // The test steps until the first hit lowers hp from 100, and records whether the TNT
        // warning alarm was active on any of those frames.
        while (game.playerController.currentHp == 100)
        {
            Engine.Step();
            alarm |= game.tntWarnigAlarmUI.activeSelf;
        }
        Assert.True(alarm);
        Assert.Equal("90", game.playerController.hpLabel.text);
        PlayShooting(20f, 150f);
        Assert.True(game.resultContainer.activeSelf);
        Assert.Equal("Mark_SilverSkull", game.resultMedalSprite.spriteName);
        Assert.Equal(2, (int)Common.mainUserInfo.currentStageIndex);
        Assert.Equal(MedalType.Mark_SilverSkull, Common.mainUserInfo.currentMedalTypes[1]);
        // Clearing stage 1 with a silver medal is expected to raise currentStageIndex to 2, store
        // the medal at index 1 and give 240 gold.
        Assert.Equal(240, (int)Common.mainUserInfo.gold);

        Game.Tap("InGameController", "OnClickResultOK");
        Engine.Run(0.5f);
        Assert.Equal("240", Game.Text("Lobby/goldLabel"));
        Game.Tap("Lobby/battleViewContainer", "OnClickStage");
        Assert.Equal("3", Game.Text("Lobby/stageViewContainer/scrollView/0/2/stageNumberLabel"));
        Assert.Null(Game.Find("Lobby/stageViewContainer/Select/Pre"));
        Assert.NotNull(Game.Find("Lobby/stageViewContainer/Select/Next"));
    }

    /// <summary>The host's path to a walking zombie: its kind's name and its place among the active ones.</summary>
    static string PathOf(ZombieMoveController zombie)
    {
        // Only active siblings with the same name are counted, so the index matches the "[n]" form
        // used in Game paths. It is -1 if the zombie is not among them.
        Transform[] kind = zombie.transform.parent.Cast<Transform>().Where(t => t.name == zombie.name && t.gameObject.activeSelf).ToArray();
        return "Stage/Walkers/" + zombie.name + "[" + System.Array.IndexOf(kind, zombie.transform) + "]";
    }

    static void Shoot(ZombieMoveController zombie)
    {
        string path = PathOf(zombie);
        // The hit and the score are passed as strings, 100 damage and then 20 points as a
        // headshot.
        Game.Tap(path, "HitBullet", "100");
        Game.Tap(path, "OnHitScore", "20", "true");
    }

    [Fact]
    public void ShotsScoreAndABombZombieBlastHurtsThePlayer()
    {
        InGameController game = StartStage(10, 500);
        Assert.Null(Game.Find("InGameController/loadingTopPanel"));
        Assert.Null(Game.Find("InGameController/barricadeDefenseAlarmController"));
        ZombieMoveController[] walkers = null;
        while ((walkers = Zombies().Where(z => z.zombieType == ZombieType.Zombie_0 && z.transform.position.z < 180f).ToArray()).Length < 2)
            Engine.Step();
        // walkers[1] is shot before walkers[0]. PathOf counts only active siblings, so if a dead
        // zombie goes inactive, the earlier one's index is still correct.
        Shoot(walkers[1]);
        Shoot(walkers[0]);
        Assert.True(walkers[0].isDie && walkers[1].isDie);
        // The two shots, each scored at 20, are expected to show 60.
        Assert.Equal("60", game.scoreLabel.text);

        ZombieMoveController bomb = null;
        while ((bomb = Zombies().FirstOrDefault(z => z.zombieType == ZombieType.Zombie_Bomb && z.transform.position.z < 12f)) == null)
            Engine.Step();
        float hp = game.playerController.currentHp;
        Game.Tap(PathOf(bomb), "HitBullet", "100");
        Engine.Run(5f);
        // Within 5 s the player must have lost at least dieBombDamage, and the bomb's effect child
        // must be gone from the zombie.
        Assert.True(game.playerController.currentHp <= hp - bomb.dieBombDamage);
        Assert.DoesNotContain(bomb.transform.Cast<Transform>(), t => t.name == "Zombie_Bomb_Effect(Clone)");
    }

    [Fact]
    public void ClearingTheReviewStageAsksForARating()
    {
        InGameController game = StartStage(2);
        PlayShooting(30f, 150f);
        Assert.True(game.resultContainer.activeSelf);
        Assert.Equal(1, Prefs.GetInt(PrefsKeys.ReviewPopupShowCount, 0));
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.Equal(GameDataBase.GetInstance().marketUrl, Application.lastOpenedURL);
    }

    [Fact]
    public void RunningOutOfHpFailsWithTheFailGold()
    {
        InGameController game = StartStage(1, 20);
        Engine.Run(40f);
        Assert.True(game.resultContainer.activeSelf);
        Assert.True(game.resultFailTitle.activeSelf);
        Assert.Equal("0", game.playerController.hpLabel.text);
        // Failing stage 1 with 20 hp is expected to give 25 gold, keep the stage index at 1 and
        // leave MedalType.Size at index 1.
        Assert.Equal(25, (int)Common.mainUserInfo.gold);
        Assert.Equal(1, (int)Common.mainUserInfo.currentStageIndex);
        Assert.Equal(MedalType.Size, Common.mainUserInfo.currentMedalTypes[1]);
    }

    [Fact]
    public void TntIsSpentOneBlastAtATimeThenBoughtForRisingDia()
    {
        Game.ToLobby();
        Common.mainUserInfo.currentTNTCount = 2;
        Common.mainUserInfo.cash = 25;
        InGameController game = StartStage(3, keepProfile: true);
        Assert.Equal("2", game.tntCountLabel.text);
        Engine.Run(13f);
        Game.Tap("InGameController", "OnClickTNT");
        // The second tap comes while the first blast is still active, and the count is expected to
        // drop only once, to 1.
        Game.Tap("InGameController", "OnClickTNT");
        Assert.Equal("1", game.tntCountLabel.text);
        Engine.Run(9.5f);
        Assert.Equal(100, (int)game.playerController.currentHp);
        Assert.True(game.totalScore > 0);
        Assert.False(game.stageController.tntBombController.isBomb);
        Game.Tap("InGameController", "OnClickTNT");
        Assert.Equal("0", game.tntCountLabel.text);
        Assert.True(game.stageController.tntBombController.isBomb);
        // LoadData re-reads the stored profile, which shows that the TNT count of 0 was saved and
        // not only displayed.
        Common.mainUserInfo.LoadData();
        Assert.Equal(0, (int)Common.mainUserInfo.currentTNTCount);

        // With no TNT left, each tap offers a purchase at a rising price, 10 and then 15 Dia.
        // Together these spend the 25 cash set above.
        foreach (int price in new[] { 10, 15 })
        {
            Engine.Run(9.5f);
            Game.Tap("InGameController", "OnClickTNT");
            Assert.Equal("Buy a TNT for " + price + " Dia?", Game.Text("PopupDialog/messageLabel"));
            Game.Tap("PopupDialog", "OnClickOK");
            Assert.True(game.stageController.tntBombController.isBomb);
        }
        Assert.Equal(0, (int)Common.mainUserInfo.cash);
        Engine.Run(9.5f);
        Game.Tap("InGameController", "OnClickTNT");
        // At 0 cash the dialog offers the shop, and confirming it starts no blast.
        Assert.Equal("Not enough Dia. Go to the shop?", Game.Text("PopupDialog/messageLabel"));
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.False(game.stageController.tntBombController.isBomb);
    }

    [Fact]
    public void ZombieKindsReviveExplodeAndObeyGimmicks()
    {
        InGameController game = StartStage(10);
        Engine.Run(0.1f);
        StageController stage = game.stageController;
        stage.isStart = false;

        ZombieMoveController walker = Spawn(stage, "Zombie_0", 0);
        Engine.Step();
        walker.HitBullet(30);
        // A non-lethal hit tints the body red, and the tint is expected back to white within 0.2
        // s.
        Assert.Equal(Color.red, walker.zombieObject.GetComponent<SkinnedMeshRenderer>().materials[0].color);
        Engine.Run(0.2f);
        Assert.Equal(Color.white, walker.zombieObject.GetComponent<SkinnedMeshRenderer>().materials[0].color);
        Assert.False(walker.isDie);

        ZombieMoveController revival = Spawn(stage, "Zombie_Revival", 1);
        Engine.Step();
        // A lethal hit on the revival kind sets isRevival. After 4 s it is alive again with 50 hp
        // and moves 30 units in one second, compared to whole units. A further 50 damage kills it.
        revival.HitBullet(100);
        Assert.True(revival.isRevival);
        Engine.Run(4f);
        Assert.False(revival.isDie);
        Assert.Equal(50f, revival.hp);
        float z = revival.transform.position.z;
        Engine.Run(1f);
        Assert.Equal(30f, z - revival.transform.position.z, 0);
        revival.HitBullet(50);
        Assert.True(revival.isDie);

        ZombieMoveController bomb = Spawn(stage, "Zombie_Bomb", 0);
        ZombieMoveController neighbour = Spawn(stage, "Zombie_0", 0);
        Engine.Step();
        neighbour.Pause();
        // The neighbour on the same lane is paused before the blast, and the blast is expected to
        // leave it at 50 hp.
        bomb.HitBullet(100);
        Engine.Run(4f);
        Assert.Equal(50f, neighbour.hp);

        stage.mapGimmickController[1].OnHitGimmick();
        ZombieMoveController stopped = Spawn(stage, "Zombie_0", 1);
        stopped.transform.position = new Vector3(0, 0, 160);
        Engine.Run(0.1f);
        // The gimmick's object on lane 1 is made active again after the zombie is placed at z 160,
        // and the zombie is then expected not to move for a whole second.
        stage.mapGimmickController[1].mapGimmickObject.gameObject.SetActive(true);
        Engine.Step();
        z = stopped.transform.position.z;
        Engine.Run(1f);
        Assert.Equal(z, stopped.transform.position.z);
    }

    [Fact]
    public void TutorialWaitsForThePlayer()
    {
        Game.Start("Map_1");
        Engine.Run(5f);
        StageController stage = Common.InGameController.stageController;
        Assert.True(stage.isTutorial);
        // Five seconds into Map_1 the only live zombie is the tutorial kind, and BombGimmick does
        // not exist yet. Tapping isStageTutorialClear is expected to bring both within 3 s.
        Assert.Equal(new[] { ZombieType.Zombie_Tutorial }, Zombies().Select(z => z.zombieType));
        Assert.Null(Game.Find("Stage/BombGimmick"));
        Game.Tap("Stage", "isStageTutorialClear");
        Engine.Run(3f);
        Assert.NotNull(Game.Find("Stage/BombGimmick"));
        Assert.Contains(ZombieType.Zombie_0, Zombies().Select(z => z.zombieType));
    }

    [Fact]
    public void MiniGameRunsOnItsClock()
    {
        Game.ToLobby();
        Game.Tap("Lobby/battleViewContainer", "OnClickMiniGame");
        Engine.Run(1.2f);
        InGameController game = Common.InGameController;
        Assert.Equal("Map_Mini", UnityEngine.SceneManagement.SceneManager.activeScene);
        // The timer reads 59 after 1.2 s and 19 after 41.2 s, when it is expected to be red. The
        // result is shown after 61.2 s, and one Step later no live zombies remain.
        Assert.Equal("59", game.miniGameTopViewContainer.timmerLabel.text);
        Engine.Run(40f);
        Assert.Equal("19", game.miniGameTopViewContainer.timmerLabel.text);
        Assert.Equal(Color.red, game.miniGameTopViewContainer.timmerLabel.color);
        Assert.Equal(100, (int)game.playerController.currentHp);
        Engine.Run(20f);
        Assert.True(game.resultContainer.activeSelf);
        Engine.Step();
        Assert.Empty(Zombies());
    }

    [Fact]
    public void AZombieTheDeadZoneTakesMidFlashIsReusedAtItsOwnSpeedAndFlashesAgain()
    {
        Game.ToLobby();
        Game.Tap("Lobby/battleViewContainer", "OnClickMiniGame");
        Engine.Run(1.2f);
        ZombieMoveController revived = Spawn(Common.InGameController.stageController, "Zombie_Revival", 1);
        Engine.Step();
        revived.HitBullet(100);
        // The zombie is killed so that it revives, then left to walk until z is at most 5, then
        // hit again. Within 0.12 s it is expected to be inactive.
        Engine.Run(2.5f);
        while (revived.transform.position.z > 5f)
            Engine.Step();
        revived.HitBullet(10);
        Engine.Run(0.12f);
        Assert.False(revived.gameObject.activeSelf);

        SkinnedMeshRenderer body = revived.zombieObject.GetComponent<SkinnedMeshRenderer>();
        revived.gameObject.SetActive(true);
        body.materials[0].color = Color.white;
        // The inactive zombie is brought back by hand: it is reactivated, its tint reset to white
        // and OnStart called. It is expected to have a speed of 10 and to turn red again on a hit.
        revived.OnStart();
        Assert.Equal(10f, revived.speed);
        revived.HitBullet(10);
        Assert.Equal(Color.red, body.materials[0].color);
    }

    [Fact]
    public void EndlessWavesEndInGameOverKeepingTheBestScore()
    {
        Game.ToLobby();
        Common.mainUserInfo.currentHP = 40;
        Game.Tap("Lobby/battleViewContainer", "OnClickInfiniti");
        Engine.Run(1.2f);
        InGameController game = Common.InGameController;
        // The test shoots for 12 s and then stops, so zombies reach the player for up to 60 s.
        // With 40 hp this ends in game over.
        PlayShooting(12f, 120f);
        Engine.Run(60f);
        Assert.True(game.resultContainer.activeSelf);
        Assert.True(game.resultFailTitle.activeSelf);
        Assert.True(game.totalScore > 0);
        Assert.Equal(game.totalScore, (int)Common.mainUserInfo.infinitiModeBestScore);
        int score = game.totalScore;
        // A TNT tap after game over is expected to clear the zombies without adding to the score.
        Game.Tap("InGameController", "OnClickTNT");
        Engine.Run(10f);
        Assert.Empty(Zombies());
        Assert.Equal(score, game.totalScore);
    }

    [Fact]
    public void EquippedSurvivorsAddTheirRewardBoostToTheStageGold()
    {
        Game.ToLobby();
        Common.mainUserInfo.currentSurvivors[0] = 3;
        InGameController game = StartStage(0, keepProfile: true);
        // Both values are zeroed after the stage starts. With 3 in the first survivor slot, the
        // gold-medal reward is then expected to be 330, both in the result and in the lobby.
        GameManager.Instance.totalSurvivorsShortPer = GameManager.Instance.totalSurvivorsLongPer = 0;
        PlayShooting(30f, 150f);
        Assert.Equal("Mark_GoldSkull", game.resultMedalSprite.spriteName);
        Assert.Equal("330", game.resultRewardLabel.text);
        Game.Tap("InGameController", "OnClickResultOK");
        Engine.Run(0.5f);
        Assert.Equal("330", Game.Text("Lobby/goldLabel"));
    }

    [Fact]
    public void ClearingTheLastStageLeavesEveryStageCleared()
    {
        InGameController game = StartStage(19, 1000);
        PlayShooting(60f, 150f);
        Assert.True(game.resultSuccessTitle.activeSelf);
        Assert.Equal(20, (int)Common.mainUserInfo.currentStageIndex);
        Game.Tap("InGameController", "OnClickResultOK");
        Engine.Run(0.5f);
        Game.Tap("Lobby/battleViewContainer", "OnClickStage");
        // After stage 19 is cleared the index is 20. The stage list is expected at x -720, and
        // quick start shows STAGE 20.
        Assert.Equal(-720f, Game.Find("Lobby/stageViewContainer/scrollView").transform.localPosition.x);
        Game.Tap("Lobby/stageViewContainer", "OnQuickStartStage");
        Assert.Equal("STAGE 20", Game.Text("Lobby/stageViewContainer/stageInfoPopup/TopBG/TitleBG/Label"));
    }
}

public class SurvivorShotTests
{
    [Fact]
    public void SurvivorsShootZombiesInTheirZones()
    {
        Game.ToLobby();
        // Five in the first survivor slot is expected to give totalSurvivorsLongPer a value of 30
        // once the stage starts. The test then raises it to 100 and sets
        // totalSurvivorsMinusTimeLong to 0.5, and expects a score within 10 s even though the test
        // fires no shot.
        Common.mainUserInfo.currentSurvivors[0] = 5;
        Game.Tap("Lobby/battleViewContainer", "OnClickStage");
        Game.Tap("Lobby/stageViewContainer", "OnQuickStartStage");
        Game.Tap("Lobby/stageViewContainer", "OnStartStage");
        Engine.Run(1.2f);
        InGameController game = Common.InGameController;
        Assert.Equal(30f, GameManager.Instance.totalSurvivorsLongPer);
        GameManager.Instance.totalSurvivorsLongPer = 100;
        GameManager.Instance.totalSurvivorsMinusTimeLong = 0.5f;
        Engine.Run(10f);
        Assert.True(game.totalScore > 0);
    }
}
