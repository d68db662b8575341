/*
 * Drives the multi boss mode from the lobby through matchmaking, the match and its result, with
 * the room service and network packets simulated. OpenRoom opens the waiting room. Match waits out
 * the 30-second room timer so the computer rival is used, while PeerMatch seats a participant and
 * feeds it JSON packets through FromPeer. Received packets go through NetworkManager, which
 * dispatches them by their header field. Sent packets are recorded in GooglePlayRTM.Instance.sent,
 * which tests clear before checking what was sent.
 */
using System.Linq;
using System.Text;
using UnityEngine;

public class MultiplayerTests
{
    const string Room = "Lobby/lobbyMultiViewContainer/";

    static void OpenRoom()
    {
        Game.ToLobby();
        Game.Tap("Lobby/battleViewContainer", "OnClickMultiBoss");
        Engine.Run(0.5f);
    }

    /// <summary>
    /// 32 s covers the 30-second room timer, the switch to the computer rival and the load of the
    /// multi map, as the first test traces step by step.
    /// </summary>
    static InGameController Match()
    {
        OpenRoom();
        Engine.Run(32f);
        return Common.InGameController;
    }

    [Fact]
    public void MatchmakingFallsBackToTheComputerRival()
    {
        // Opening the room connects and loads the saved UserInfo game. Seat 0 holds the local
        // player and flag, three wait markers show and the timer starts at 30.
        OpenRoom();
        Assert.Equal(UM_ConnectionState.CONNECTED, UM_GameServiceManager.Instance.ConnectionSate);
        Assert.True(UM_GameServiceManager.Instance.savedGames.ContainsKey("UserInfo"));
        Assert.Equal("Player", Game.Text(Room + "player_NameLabel_0"));
        Assert.Equal("flag_us", Game.Find(Room + "player_flag_0").GetComponent<UISprite>().spriteName);
        Assert.Equal(3, new[] { "Wait_1", "Wait_2", "Wait_3" }.Count(w => Game.Find(Room + "player_waitObjects/" + w) != null));
        Assert.Equal("30", Game.Text(Room + "timmerLabel"));
        // At 28.0 s into the room (0.5 + 27.5) seat 1 is still empty. 0.6 s later the computer
        // rival has started and fills seat 1.
        Engine.Run(27.5f);
        Assert.Equal("", Game.Text(Room + "player_NameLabel_1"));
        Engine.Run(0.6f);
        Assert.True(MultiAIManager.Instance.isMultiAIStart);
        Assert.NotEqual("", Game.Text(Room + "player_NameLabel_1"));
        Assert.NotNull(Game.Find(Room + "player_flag_1"));
        // 3.5 s later the multi map is loaded, and the boss starts with the 3,000 HP from the game
        // database.
        Engine.Run(3.5f);
        Assert.Equal("Map_Multi", UnityEngine.SceneManagement.SceneManager.activeScene);
        Assert.Equal(3000, GameDataBase.GetInstance().multiBossHP);
        Assert.Equal(3000f, Common.InGameController.stageController.bossZombieContainer.hp);
    }

    [Fact]
    public void LeavingTheRoomOrBeingOfflineClosesIt()
    {
        OpenRoom();
        // Leaving closes the room view and resets the room status to its default.
        Game.Tap("Lobby/lobbyMultiViewContainer", "OnLeaveRoom");
        Engine.Run(0.1f);
        Assert.Null(Game.Find("Lobby/lobbyMultiViewContainer"));
        Assert.Equal(GP_RTM_RoomStatus.ROOM_VARIANT_DEFAULT, GooglePlayRTM.Instance.currentRoom.status);

        Game.Tap("Lobby/battleViewContainer", "OnClickMultiBoss");
        Engine.Run(0.5f);
        int drops = 0;
        // A dropped player calls the disconnect handler once and shows a single popup, and OK
        // closes the room.
        NetworkManager.Instance.OnPlayDisconnected = () => drops++;
        UM_GameServiceManager.OnPlayerDisconnected();
        Assert.Equal(1, drops);
        Assert.Single(Object.FindObjectsOfType<PopupDialogController>());
        Game.Tap("PopupDialog", "OnClickOK");
        Engine.Run(0.1f);
        Assert.Null(Game.Find("Lobby/lobbyMultiViewContainer"));

        // Offline, the multi boss button shows only the network error and opens no room.
        DeviceSettings.online = false;
        Game.Tap("Lobby/battleViewContainer", "OnClickMultiBoss");
        Assert.Equal("Unable to connect to the network.", Game.Text("PopupDialog/messageLabel"));
        Game.Tap("PopupDialog", "OnClickOK");
        Assert.Null(Game.Find("Lobby/lobbyMultiViewContainer"));
    }

    [Fact]
    public void TheRivalShootsTheBossUntilTheClockRunsOut()
    {
        InGameController game = Match();
        MultiTopViewContainer top = game.multiTopViewContainer;
        string rival = NetworkManager.Instance.rivalPlayer[0].DisplayName;
        // The player list keeps insertion order: the local player first, then the rival.
        Assert.Equal(new[] { "Player", rival }, top.playerList.Keys);
        Engine.Run(20f);
        // After 20 s the rival has scored and damaged the boss. List objects carry their rank as
        // name, so the leading rival is 0 and the player 1.
        Assert.True(top.playerList[rival].score > 0);
        Assert.True(game.stageController.bossZombieContainer.hp < 3000f);
        Assert.Equal("0", top.playerList[rival].gameObject.name);
        Assert.Equal("1", top.playerList["Player"].gameObject.name);

        // While the boss is defending, a TNT bomb touching it leaves its HP unchanged.
        game.stageController.BossDefense(true);
        Engine.Run(1f);
        float hp = game.stageController.bossZombieContainer.hp;
        game.stageController.bossZombieContainer.OnTriggerEnter(game.stageController.tntBombController.tntBomb[0].GetComponent<Collider>());
        Assert.Equal(hp, game.stageController.bossZombieContainer.hp);

        // 75 s more ends the match as a loss. One multi play is counted, no gold is paid and the
        // result ranks the rival above the player.
        Engine.Run(75f);
        Assert.True(game.multiResultContainer.failTitle.activeSelf);
        Assert.Equal(1, (int)Common.mainUserInfo.multiPlayCount);
        Assert.Equal(0, (int)Common.mainUserInfo.gold);
        Assert.Equal(rival, game.multiResultContainer.playerRankingObj[0].transform.Find("Player/playerName").GetComponent<UILabel>().text);
        Assert.Equal("Player", game.multiResultContainer.playerRankingObj[1].transform.Find("Player/playerName").GetComponent<UILabel>().text);
        Game.Tap("InGameController", "OnClickResultOK");
        Engine.Run(0.5f);
        Assert.NotNull(Game.Find("Lobby"));
    }

    [Fact]
    public void KillingTheBossWinsScoreAndGold()
    {
        InGameController game = Match();
        Engine.Run(1f);
        ZombieMoveController boss = game.stageController.bossZombieContainer;
        // With the no-damage flag cleared, one hit equal to the boss HP kills it, and the 500
        // score makes totalScore at least 500.
        boss.isBossNoDamage = false;
        boss.HitBullet(boss.hp);
        boss.OnHitScore(500, true);
        Engine.Run(1.1f);
        Assert.True(game.multiResultContainer.successTitle.activeSelf);
        Engine.Run(10f);
        // After the success result, the gold paid equals the total score.
        Assert.Equal(game.totalScore, (int)Common.mainUserInfo.gold);
        Assert.True(game.totalScore >= 500);
        Assert.NotNull(Game.Find("InGameController/multiResultContainer/button"));
    }

    /// <summary>
    /// Wraps a JSON text as a packet from participant peer and hands it to the room as if received.
    /// </summary>
    static void FromPeer(string json)
    {
        GooglePlayRTM.Instance.Receive(new GP_RTM_Network_Package("peer", Encoding.UTF8.GetBytes(json)));
    }

    /// <summary>A match against another player: the peer is seated, sends its info and its loading.</summary>
    static InGameController PeerMatch()
    {
        // The 30 s after the peer's info lets the room timer run out. Once the peer reports
        // LoadingComplete, the map loads within 2 s with nothing sent meanwhile, as the cleared
        // sent list shows.
        OpenRoom();
        GooglePlayRTM.Instance.Seat(new GP_Participant("peer", "peer", "2", "", "", "Rival"));
        Engine.Run(0.1f);
        FromPeer("{\"header\":\"SendPlayerInfo\",\"currentHP\":100,\"countryCode\":\"kr\"}");
        Engine.Run(30f);
        FromPeer("{\"header\":\"LoadingComplete\",\"displayPlayerId\":\"Rival\"}");
        GooglePlayRTM.Instance.sent.Clear();
        Engine.Run(2f);
        Assert.Equal("Map_Multi", UnityEngine.SceneManagement.SceneManager.activeScene);
        Assert.Empty(GooglePlayRTM.Instance.sent);
        return Common.InGameController;
    }

    [Fact]
    public void ARivalsHitsScoreAndHpReachTheMap()
    {
        InGameController game = PeerMatch();
        Assert.Equal("3000/3000", game.bossHPLabel.text);
        Assert.False(MultiAIManager.Instance.isMultiAIStart);
        // Each packet names the rival by display id. HitBoss sets the boss HP to the sent 2700,
        // and PlayerScore and PlayerHit set the rival's score to 120 and HP to 90, which puts the
        // rival first in the ranking.
        FromPeer("{\"header\":\"HitBoss\",\"displayPlayerId\":\"Rival\",\"damege\":300,\"bossHP\":2700}");
        FromPeer("{\"header\":\"PlayerScore\",\"displayPlayerId\":\"Rival\",\"playerScore\":120}");
        FromPeer("{\"header\":\"PlayerHit\",\"displayPlayerId\":\"Rival\",\"damege\":10,\"playerHP\":90}");
        Assert.Equal(2700f, game.stageController.bossZombieContainer.hp);
        Assert.Equal("2700/3000", game.bossHPLabel.text);
        MultiPlayerItemContainer rival = game.multiTopViewContainer.playerList["Rival"];
        Assert.Equal(120, rival.score);
        Assert.Equal(90, rival.currentHP);
        Assert.Equal("0", rival.gameObject.name);
    }

    [Fact]
    public void APeerMatchEndsWhenEveryPlayerHasEnded()
    {
        InGameController game = PeerMatch();
        // After 92 s the clock reads 00 and the local EndGame is sent. The result still waits
        // until the peer sends its own EndGame.
        Engine.Run(92f);
        Assert.Equal("00", game.multiTopViewContainer.timmerLabel.text);
        Assert.Contains(GooglePlayRTM.Instance.sent, packet => Encoding.UTF8.GetString(packet).Contains("\"EndGame\""));
        Assert.False(game.multiResultContainer.gameObject.activeSelf);
        FromPeer("{\"header\":\"EndGame\",\"displayPlayerId\":\"Rival\",\"isSuccess\":false}");
        Engine.Run(1.1f);
        Assert.True(game.multiResultContainer.gameObject.activeSelf && game.multiResultContainer.failTitle.activeSelf);
        Assert.Equal(1, (int)Common.mainUserInfo.multiPlayCount);

        // When the peer leaves, its HP drops to 0 and the match still ends by the clock, with the
        // result shown after 93 s.
        game = PeerMatch();
        GooglePlayRTM.Instance.Leave("peer");
        Engine.Run(0.1f);
        Assert.Equal(0, game.multiTopViewContainer.playerList["Rival"].currentHP);
        Engine.Run(93f);
        Assert.True(game.multiResultContainer.gameObject.activeSelf);
        Assert.Equal(1, (int)Common.mainUserInfo.multiPlayCount);

        // When the local player leaves, the result appears within 1.2 s.
        game = PeerMatch();
        GooglePlayRTM.Instance.Leave(NetworkManager.Instance.myPlayer.id);
        Engine.Run(1.2f);
        Assert.True(game.multiResultContainer.gameObject.activeSelf);
    }

    [Fact]
    public void ARivalWhoLeavesTheRoomClearsOnlyItsOwnInfo()
    {
        OpenRoom();
        // Two peers are seated and both send their info, then Bob leaves before loading. Carl
        // keeps the second info's HP 60 and later gets the score 500.
        GooglePlayRTM.Instance.Seat(new GP_Participant("bob", "bob", "2", "", "", "Bob"));
        GooglePlayRTM.Instance.Seat(new GP_Participant("carl", "carl", "2", "", "", "Carl"));
        Engine.Run(0.1f);
        FromPeer("{\"header\":\"SendPlayerInfo\",\"currentHP\":80,\"countryCode\":\"DE\"}");
        FromPeer("{\"header\":\"SendPlayerInfo\",\"currentHP\":60,\"countryCode\":\"FR\"}");
        GooglePlayRTM.Instance.Leave("bob");
        Engine.Run(30f);
        FromPeer("{\"header\":\"LoadingComplete\",\"displayPlayerId\":\"Carl\"}");
        Engine.Run(2f);
        FromPeer("{\"header\":\"PlayerScore\",\"displayPlayerId\":\"Carl\",\"playerScore\":500}");
        MultiPlayerItemContainer carl = Common.InGameController.multiTopViewContainer.playerList["Carl"];
        Assert.Equal(500, carl.score);
        Assert.Equal(60, carl.currentHP);
    }

    [Fact]
    public void PacketsGoThroughTheRoomAndAreDispatchedByHeader()
    {
        OpenRoom();
        NetworkManager network = NetworkManager.Instance;
        Packet_PlayerScore score = new Packet_PlayerScore { header = PacketHeader.PlayerScore.ToString(), displayPlayerId = "Player", playerScore = 5 };
        GooglePlayRTM.Instance.sent.Clear();
        Assert.True(network.isConnected);
        // Only the first send reaches the room. The other two go out while the computer rival is
        // running and while the network is marked disconnected, and are dropped, so one packet is
        // recorded.
        network.SendPacket(score);
        Assert.Contains("\"playerScore\":5", Encoding.UTF8.GetString(GooglePlayRTM.Instance.sent.Single()));
        MultiAIManager.Instance.isMultiAIStart = true;
        network.SendPacket(score);
        MultiAIManager.Instance.isMultiAIStart = false;
        network.isConnected = false;
        network.SendPacket(score);
        Assert.Single(GooglePlayRTM.Instance.sent);
        network.isConnected = true;

        string received = null;
        // A handler registered for EmoticonChat gets the received JSON, while a header with no
        // handler reaches none.
        network.SetEventRecvFunction(PacketHeader.EmoticonChat, packet => received = packet);
        GooglePlayRTM.Instance.Receive(new GP_RTM_Network_Package("rival", Encoding.UTF8.GetBytes("{\"header\":\"EmoticonChat\",\"emoticonIndex\":2}")));
        Assert.Contains("emoticonIndex", received);
        received = null;
        GooglePlayRTM.Instance.Receive(new GP_RTM_Network_Package("rival", Encoding.UTF8.GetBytes("{\"header\":\"Unknown\"}")));
        Assert.Null(received);

        // With rival and local player set, the rival's LoadingComplete marks it loaded and all
        // players loaded. The local LoadingComplete is then sent, and the multi map follows within
        // 2 s.
        network.rivalPlayer[0] = new GP_Participant("rival", "rival", "2", "", "", "Rival");
        network.myPlayer = new GP_Participant("local", "local", "2", "", "", "Player");
        GooglePlayRTM.Instance.Receive(new GP_RTM_Network_Package("rival", Encoding.UTF8.GetBytes("{\"header\":\"LoadingComplete\",\"displayPlayerId\":\"Rival\"}")));
        Assert.True(network.isRivalLoadingComplete[0]);
        Assert.True(network.isAllUserLoadingComplete);
        Assert.Contains("LoadingComplete", Encoding.UTF8.GetString(GooglePlayRTM.Instance.sent.Last()));
        Engine.Run(2f);
        Assert.Equal("Map_Multi", UnityEngine.SceneManagement.SceneManager.activeScene);
    }
}
