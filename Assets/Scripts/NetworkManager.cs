/*
 * Wraps the Google Play real-time multiplayer room in a singleton that is created on first use,
 * and turns its callbacks into flags and Action events for the lobby and game code. ConnectRoom
 * wires the room callbacks and starts matchmaking. The room-entry callbacks set isConnected, which
 * together with isFindingMatch gates both sending and receiving. Packets travel as UTF-8 JSON
 * whose "header" string is parsed to a PacketHeader and dispatched through the static
 * packetEventHandlers table, filled via SetEventRecvFunction. A LoadingComplete handshake starts
 * play once every present rival has reported. Whenever MultiAIManager.isMultiAIStart is set, the
 * handlers return early.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using SA.Common.Models;
using Assets.Scripts.Util;
using LitJson;

public class NetworkManager : MonoBehaviour
{
    private static NetworkManager _instance = null;

    public bool isConnected;                        // 연결 여부
    public GP_Participant myPlayer;                    // 자신
    /// <summary>
    /// Holds three rival slots that share their index with rivalScore and isRivalLoadingComplete. A
    /// null slot means no rival is there, and the loops skip it.
    /// </summary>
    public GP_Participant[] rivalPlayer = new GP_Participant[3];            // 상대

    /// <summary>
    /// Keeps the last Game Center connection state seen, so HandleActionPlayerStateChanged reacts
    /// only to a change rather than to repeated reports.
    /// </summary>
    public GK_PlayerConnectionState state;                //  Callback
    public bool isMatchStarted;

    public int myScore;
    public int[] rivalScore = new int[3];

    public bool isMyLoadingComplete;
    public bool[] isRivalLoadingComplete = new bool[3];

    /// <summary>
    /// Has four entries, one more than the rival arrays. ResetBattleInfo clears every entry, and
    /// MultiAIManager sets index 1 when the rival's HP runs out.
    /// </summary>
    public bool[] isPlayerEndGame = new bool[4];
    public bool isFindingMatch;
    public bool isAllUserLoadingComplete = false;

    bool isSendLoadingCompelte = false;

    /// <summary>
    /// The table is static, so it and its handlers outlive any one instance. InitializeNetwork
    /// pre-fills the keys, and SetEventRecvFunction replaces the values through the indexer.
    /// </summary>
    public static Dictionary<PacketHeader, Action<string>> packetEventHandlers = new Dictionary<PacketHeader, Action<string>>();

    public GP_RTM_Room roomInfo;

    /// <summary>
    /// Each event defaults to an empty delegate, so the handlers can invoke it without a null check
    /// when nobody has subscribed.
    /// </summary>
    public Action<GP_GamesStatusCodes> OnEnteredRoom = delegate { };
    public Action<GP_RTM_Result> OnLeavedRoom = delegate { };
    public Action OnPlayDisconnected = delegate { };
    public Action OnDisconnected = delegate { };
    public Action OnConnectedRival = delegate { };
    public Action<string> OnDisconnectedRival = delegate { };

    public static NetworkManager Instance
    {
        get
        {
            if (null == _instance)
            {
                //  씬에 존재하는 NetworkManager 들을 찾아서 변환합니다.
                _instance = FindObjectOfType<NetworkManager>();

                if (_instance)
                    return _instance;

                //  인스턴스가 필요한 경우에 자동적으로 동적 할당합니다.
                var manager = new GameObject("NetworkManager");
                _instance = manager.AddComponent(typeof(NetworkManager)) as NetworkManager;
                DontDestroyOnLoad(manager);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Clears match state only; unlike Awake, it leaves the handler table and the data subscription
    /// alone.
    /// </summary>
    public void Init()
    {
        ResetBattleInfo();
    }

    void Awake()
    {
        InitializeNetwork();
    }

    void InitializeNetwork()
    {
        isMyLoadingComplete = false;
        isAllUserLoadingComplete = false;
        for (int i = 0; i < 3; i++)
        {
            isRivalLoadingComplete[i] = false;
        }

        //서버에서 받는 함수 목록 추가
        if (packetEventHandlers.Count != 0)
        {
            // A non-empty table means an earlier instance already filled it and subscribed
            // OnGCDataReceived. Returning avoids a second subscription and a duplicate-key
            // exception from Add, but it also skips the ResetBattleInfo at the end.
            return;
        }
        // Registers a no-op handler for each PacketHeader from StartPacket while its integer value
        // is below 9. Dispatch then finds a key even for headers that no screen has claimed yet.
        for (PacketHeader initPacketHeader = PacketHeader.StartPacket; (int)initPacketHeader < 9; ++initPacketHeader)
        {
            packetEventHandlers.Add(initPacketHeader, delegate { });
        }

        GooglePlayRTM.ActionDataRecieved += OnGCDataReceived;      // 함수 연결
        SetEventRecvFunction(PacketHeader.LoadingComplete, OnRecvLoadingComplete); // 함수 연결

        ResetBattleInfo();
    }

    public void ResetBattleInfo()
    {
        isSendLoadingCompelte = false;

        isMyLoadingComplete = false;
        isAllUserLoadingComplete = false;
        for (int i = 0; i < 3; i++)
        {
            isRivalLoadingComplete[i] = false;
            rivalPlayer[i] = null;
            // Also clears the Common rival arrays, so those must hold at least three entries.
            Common.rivalUserInfo[i] = null;
            Common.isSaveMultiRivalUserInfo[i] = false;
        }

        for (int i = 0; i < isPlayerEndGame.Length; i++)
        {
            isPlayerEndGame[i] = false;
        }

        roomInfo = null;
        isConnected = false;
        isMatchStarted = false;
        state = GK_PlayerConnectionState.Undefined;

        ResetScore();
    }

    public void ResetScore()
    {
        for (int i = 0; i < 3; i++)
        {
            rivalScore[i] = 0;
        }
        myScore = 0;
    }

    public void LeaveRoom(bool isAllStop = false)
    {
        // The room is left and reinitialised before local state is cleared. ResetBattleInfo drops
        // isConnected, so later send and receive calls return at their first check.
        GooglePlayRTM.Instance.LeaveRoom();
        GooglePlayRTM.Instance.RoomInit();

        ResetBattleInfo();
        isFindingMatch = false;
    }


    public void StopMatchSearch()
    {
        if (isFindingMatch)
        {
            // Fills the room up to four with dummy participants. For example, 2 participants give
            // remainCount 2 and add dummies 0 and 1, while a room of four or more adds none.
            int remainCount = 4 - GooglePlayRTM.Instance.currentRoom.participants.Count;
            for (int i = 0; i < remainCount; i++)
            {
                GooglePlayRTM.Instance.currentRoom.AddDummyParticipant(i);
            }
        }
    }

    //  매치를 시작하기 전에 연결 상태를 초기화한다.
    public void ConnectRoom(GamePlayMode gamePlayMode)
    {
        GameManager.Instance.gamePlayMode = gamePlayMode;

        int roomVariant = 1;

        // Removing the handler before adding it stops repeated ConnectRoom calls from subscribing
        // OnPlayerDisconnected more than once.
        UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
        UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;

        // Plain assignment replaces whatever handler each room callback had before.
        GooglePlayRTM.ActionRoomCreated = OnActionRoomCreated;
        GooglePlayRTM.ActionRoomConnected = OnActionRoomConnected;
        GooglePlayRTM.ActionJoinedRoom = OnActionJoinedRoom;
        GooglePlayRTM.ActionLeftRoom = OnActionLeftRoom;
        GooglePlayRTM.ActionPeersConnected = OnActionPeersConnected;
        GooglePlayRTM.ActionPeersDisconnected = OnActionPeersDisconnected;

        GooglePlayRTM.ActionRoomUpdated = OnActionRoomUpdate;
        GooglePlayRTM.ActionRoomAutomatching = OnActionRoomAutomatching;

        GooglePlayRTM.Instance.SetVariant(roomVariant);
        GooglePlayRTM.Instance.FindMatch(3, 4);

        // Set after FindMatch. OnGCDataReceived and SendPacket leave the room when this flag is
        // false.
        isFindingMatch = true;
    }

    private void OnActionRoomCreated(GP_GamesStatusCodes code)
    {
        Debug.Log("OnActionRoomCreated");
        // In AI mode the room callback still arrives, but isConnected stays false, so no packet is
        // sent or handled.
        if (MultiAIManager.Instance.isMultiAIStart)
        {
            isConnected = false;
            return;
        }
        isConnected = true;
        OnEnteredRoom(code);
    }

    private void OnActionRoomConnected(GP_GamesStatusCodes code)
    {
        Debug.Log("OnActionRoomConnected " + code);
    }

    private void OnActionJoinedRoom(GP_GamesStatusCodes code)
    {
        Debug.Log("OnActionJoinedRoom");
        if (MultiAIManager.Instance.isMultiAIStart)
        {
            isConnected = false;
            return;
        }
        isConnected = true;
        OnEnteredRoom(code);
    }

    private void OnActionLeftRoom(GP_RTM_Result result)
    {
        Debug.Log("OnActionLeftRoom");
        OnLeavedRoom(result);
    }

    public void OnActionRoomUpdate(GP_RTM_Room roomInfo)
    {
        Debug.Log("OnActionRoomUpdate");
        this.roomInfo = roomInfo;
    }

    private void OnActionPeersConnected(string[] participantsIds)
    {
    }

    private void OnActionPeersDisconnected(string[] disParticipantsIds)
    {
        if (MultiAIManager.Instance.isMultiAIStart)
        {
            return;
        }

        foreach (string partcipantId in disParticipantsIds)
        {
            // myPlayer must be set by now. Losing our own id means this side dropped out.
            // Otherwise the first rival slot with that id is reported by display name, emptied and
            // has its loading flag cleared, which also lowers the count that OnRecvLoadingComplete
            // waits for.
            if (partcipantId == myPlayer.id)
            {
                isConnected = false;
                OnDisconnected();
            }
            else
            {
                for (int i = 0; i < rivalPlayer.Length; i++)
                {
                    if (rivalPlayer[i] != null)
                    {
                        if (rivalPlayer[i].id == partcipantId)
                        {
                            OnDisconnectedRival(rivalPlayer[i].DisplayName);
                            rivalPlayer[i] = null;
                            isRivalLoadingComplete[i] = false;
                            break;
                        }
                    }
                }
            }
        }
    }

    private void OnActionPeersDisconnected_ios(GK_Player player)
    {
        if (MultiAIManager.Instance.isMultiAIStart)
        {
            return;
        }
        OnDisconnectedRival(player.DisplayName);
    }

    private void OnPlayerDisconnected()
    {
        isConnected = false;
        OnPlayDisconnected();
    }

    private void OnActionRoomAutomatching()
    {
        Debug.Log("OnActionRoomAutomatching");
    }

    public void OnActionRoomConnecting()
    {
        Debug.Log("OnActionRoomConnecting");
    }

    public bool IsReadyStartGame()
    {
        // The game is ready only once the room status is ACTIVE.
        return GooglePlayRTM.Instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE;
    }

    public bool IsJoinedRoom()
    {
        return GooglePlayRTM.Instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING || GooglePlayRTM.Instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_VARIANT_DEFAULT;
    }

    public void SetEventRecvFunction(PacketHeader packetHeader, Action<string> handlerFunction)
    {
        // Indexer assignment overwrites the current handler, so each header has one handler at a
        // time.
        packetEventHandlers[packetHeader] = handlerFunction;
    }

    void OnGCDataReceived(GP_RTM_Network_Package package)
    {
        // Nothing is handled before a room is entered or during an AI match. Traffic that arrives
        // while no search is flagged makes this side leave the room.
        if (!isConnected || MultiAIManager.Instance.isMultiAIStart)
        {
            return;

        }
        if (!isFindingMatch)
        {
            LeaveRoom();
            return;
        }

        UTF8Encoding encoding = new UTF8Encoding();
        String messageStr = encoding.GetString(package.buffer);
        String playerId = package.participantId;

        // The whole JSON text is passed on rather than the parsed object, so each handler
        // deserialises its own packet type.
        JsonData jdata = JsonMapper.ToObject(messageStr);
        if (!packetEventHandlers.ContainsKey(EnumUtil<PacketHeader>.Parse((string)jdata["header"])))
        {
            Debug.LogError("not found packetHeader : " + (string)jdata["header"]);
            return;
        }
        packetEventHandlers[EnumUtil<PacketHeader>.Parse((string)jdata["header"])](messageStr);
    }

    public void SendPacket<T>(T packetBase)
    {
        if (!isConnected || MultiAIManager.Instance.isMultiAIStart)
        {
            return;
        }
        if (!isFindingMatch)
        {
            LeaveRoom();
            return;
        }
        // The packet is serialised with LitJson, encoded as UTF-8 and sent reliably to every
        // participant in the room.
        string json = JsonMapper.ToJson(packetBase);
        UTF8Encoding encoding = new UTF8Encoding();

        GooglePlayRTM.Instance.SendDataToAll(encoding.GetBytes(json), GP_RTM_PackageType.RELIABLE);
    }

    //게임 씬에서 데이터를 보냄 총 multiDataSetCount만큼 카운트 하면 씬 이동
    public void SendLoadingCompelte()
    {
        if (!isConnected || MultiAIManager.Instance.isMultiAIStart)
        {
            return;
        }
        Packet_LoadingCompelte packetLoadingComplete = new Packet_LoadingCompelte();
        packetLoadingComplete.header = PacketHeader.LoadingComplete.ToString();
        packetLoadingComplete.displayPlayerId = myPlayer.DisplayName;

        NetworkManager.Instance.SendPacket<Packet_LoadingCompelte>(packetLoadingComplete);
        // Records that our notice went out, so OnRecvLoadingComplete replies only once.
        isSendLoadingCompelte = true;
    }

    public void OnRecvLoadingComplete(string recvPacketStr)
    {
        if (!isConnected || MultiAIManager.Instance.isMultiAIStart)
        {
            return;
        }
        // Replying here means a peer that hears first still announces itself, so each side sends
        // its notice once.
        if (!isSendLoadingCompelte)
        {
            SendLoadingCompelte();
        }

        Packet_LoadingCompelte packetLoadingComplete = JsonMapper.ToObject<Packet_LoadingCompelte>(recvPacketStr);

        // existRival counts occupied rival slots, and completeCount counts the set loading flags.
        // Example: with rivals in slots 0 and 1, slot 0 already done and this packet from slot 1,
        // the counts give 2 == 2 and play starts. With no rivals both counts are 0, so play also
        // starts. Senders are matched by display name, not by participant id.
        int existRival = 0;
        int j;
        for (j = 0; j < rivalPlayer.Length; j++)
        {
            if (rivalPlayer[j] != null)
            {
                existRival++;
            }

            if (rivalPlayer[j] != null)
            {
                if (rivalPlayer[j].DisplayName == packetLoadingComplete.displayPlayerId)
                {
                    isRivalLoadingComplete[j] = true;
                }
            }
        }

        int completeCount = 0;
        for (int i = 0; i < isRivalLoadingComplete.Length; i++)
        {
            if (isRivalLoadingComplete[i])
            {
                completeCount++;
            }
        }

        if (existRival == completeCount)
        {
            isAllUserLoadingComplete = true;
        }
        else
        {
            isAllUserLoadingComplete = false;
        }

        if (isAllUserLoadingComplete)
        {
            // Runs the lobby's StartPlay coroutine on this component.
            StartCoroutine(MainLobbyController._instance.lobbyMultiViewContainer.StartPlay());
        }
    }

    void FixedUpdate()
    {
    }

    void HandleActionPlayerAcceptedInvitation(GK_MatchType math, GK_Invite invite)
    {
        SA.Common.Pattern.Singleton<GameCenter_RTM>.Instance.StartMatchWithInvite(invite);
    }

    void HandleActionPlayerRequestedMatchWithRecipients(GK_MatchType matchType, string[] recepientIds, GK_Player[] recepients)
    {
        if (matchType == GK_MatchType.Hosted)
        {
            string message = "Come play with me, bro.";
            // Both size arguments are the recipient count.
            SA.Common.Pattern.Singleton<GameCenter_RTM>.Instance.FindMatchWithNativeUI(recepientIds.Length, recepientIds.Length, message, recepientIds);
        }
    }

    void HandleActionPlayerStateChanged(GK_Player player, GK_PlayerConnectionState state, GK_RTM_Match match)
    {
        if (MultiAIManager.Instance.isMultiAIStart)
        {
            return;
        }
        //изменения старатуса игроков
        switch (state)
        {
            case GK_PlayerConnectionState.Connected:
                // Only a change into Connected acts. It raises OnConnectedRival and sends our
                // current HP and country code as SendPlayerInfo, and SendPacket still drops that
                // packet unless a search is flagged.
                if (this.state != GK_PlayerConnectionState.Connected)
                {
                    this.state = state;
                    isConnected = true;
                    OnConnectedRival();

                    Packet_PlayerInfo packetPlayerInfo = new Packet_PlayerInfo();
                    packetPlayerInfo.header = PacketHeader.SendPlayerInfo.ToString();
                    packetPlayerInfo.currentHP = Common.mainUserInfo.currentHP;
                    packetPlayerInfo.countryCode = Common.mainUserInfo.countryCode;

                    SendPacket<Packet_PlayerInfo>(packetPlayerInfo);
                }
                break;
            case GK_PlayerConnectionState.Disconnected:
                // A Disconnected report acts only when the stored state is Connected or Undefined,
                // so repeated reports raise OnDisconnectedRival once.
                if (this.state == GK_PlayerConnectionState.Connected ||
                    this.state == GK_PlayerConnectionState.Undefined)
                {
                    this.state = state;
                    OnDisconnectedRival(player.DisplayName);
                    isConnected = false;
                }
                break;
        }
    }

    void HandleActionMatchStarted(GK_RTM_MatchStartedResult result)
    {
        if (MultiAIManager.Instance.isMultiAIStart)
        {
            return;
        }
        // A failed start clears the flags only when both were already set.
        if (result.IsSucceeded)
        {
            isConnected = true;
            isMatchStarted = true;
        }
        else
        {
            if (isConnected)
            {
                if (isMatchStarted)
                {
                    isConnected = false;
                    isMatchStarted = false;
                }
            }
        }
    }

    void HandleActionDataReceived(GK_Player player, byte[] data)
    {
        if (!isConnected || MultiAIManager.Instance.isMultiAIStart)
        {
            return;
        }
        if (!isFindingMatch)
        {
            LeaveRoom();
            return;
        }
        UTF8Encoding encoding = new UTF8Encoding();
        String messageStr = encoding.GetString(data);

        JsonData jdata = JsonMapper.ToObject(messageStr);
        // Unlike OnGCDataReceived, the header key is checked first, and unknown headers are only
        // logged.
        if (FMUtil.JsonDataContainsKey(jdata, "header"))
        {
            if (packetEventHandlers.ContainsKey(EnumUtil<PacketHeader>.Parse((string)jdata["header"])))
            {
                packetEventHandlers[EnumUtil<PacketHeader>.Parse((string)jdata["header"])](messageStr);
            }
            else
            {
                ISN_Logger.Log("======================= not found packetHeader : " + (string)jdata["header"], LogType.Log);
            }
        }
        else
        {
            ISN_Logger.Log("======================= not found packetHeader", LogType.Log);
        }
    }

    void HandleActionMatchFailed(Error error)
    {
        if (!isConnected || MultiAIManager.Instance.isMultiAIStart)
        {
            return;
        }
        // A failure leaves the room only in a connected, non-AI match; the error is logged
        // afterwards.
        LeaveRoom();
        ISN_Logger.Log("Match Failed: " + error.Message, LogType.Log);
    }
}
