/*
 * Runs the multiplayer waiting room. On enable it clears rival state held in Common and
 * NetworkManager, then checks reachability and game-service sign-in; when not signed in it goes
 * through EndLoginCheck and a cloud save before retrying OnStartMultiPlay. Once connected it
 * registers network callbacks, fills the local player's slot, connects to a room and starts a
 * countdown. FixedUpdate drives the countdown, swaps in an AI rival when nobody has joined two
 * seconds before the end, and sends player info once the room is ready. Received info fills rival
 * slots through SetRivalPlayer, and leaving or disconnecting all route to OnLeaveRoom, which
 * deactivates this object.
 */
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;
using SA.Common.Pattern;
using Assets.Scripts.Util;
using UnityEngine;

public class LobbyMultiViewContainer : MonoBehaviour
{
	public GameObject waitRoomContainer;
	public UILabel roomStatusLabel;
	public GameObject leaveRoomButton;

	/// <summary>
	/// Slot 0 is the local player and slots 1 to 3 show rivalPlayer[0..2], so rival index i always
	/// maps to UI index i + 1 in the icon, name and flag arrays.
	/// </summary>
	public UITexture[] player_Icon;
	public UILabel[] player_NameLabel;
	public UISprite[] player_flag;

	/// <summary>
	/// Indexed like rivalPlayer (0 to 2), which is one lower than the icon, name and flag arrays.
	/// </summary>
	public GameObject[] player_waitObjects;
	public GameObject[] player_RollingSprite;
	
	/// <summary>
	/// Set true only when SetRivalPlayer hands off to the game; cleared on leave, on disconnect and
	/// in the AI fallback.
	/// </summary>
	public bool isReadyStart;

	public UISprite timmerSprite;
	public UILabel timmerLabel;
	/// <summary>
	/// Seconds left on the countdown, reset from MultiAIManager.multiAIWaitingTime.
	/// </summary>
	public float currentTime;
	public bool isStartTimmer;

	public GameObject waitingPlayerLoading;

	/// <summary>
	/// Counts how long the waiting overlay has stayed up after a real match; once it passes
	/// multiInGameEnterWaitingTime seconds, FixedUpdate leaves the room.
	/// </summary>
	private float multiInGameEnterWaitTimer = 0f;
	private int multiInGameEnterWaitingTime = 15;

	/// <summary>
	/// One-shot guard: set when player info is sent or the AI rival is chosen, so neither happens
	/// twice; cleared on re-entry, on leave, or when a disconnect leaves three or more empty rival
	/// slots.
	/// </summary>
	private bool isMatched = false;

	/// <summary>
	/// Taken from the first room participant whose id lacks "-1"; while it is set, every later
	/// participant goes to a rival slot.
	/// </summary>
	private GP_Participant mainPlayer = null;

	/// <summary>
	/// Tracks the looping search sound so that SetFindRivalSound does not start it a second time.
	/// </summary>
	private bool isFindRivalSound = false;
	private bool isSendReqStart = false;

	void Awake()
	{
		
	}

	void Start()
	{

	}

	void OnEnable()
	{
		// The loading panel stays up until OnStartMultiPlay passes its network checks and hides
		// it.
		MainLobbyController._instance.loadingTopPanel.SetActive(true);
		waitRoomContainer.SetActive(false);

		isMatched = false;

		// Rival data left from a previous match is cleared so that OnRecvPlayerInfo fills slots
		// again from index 0.
		for( int i = 0; i < Common.rivalUserInfo.Length; i++ )	{
			Common.rivalUserInfo[i] = null;
			Common.isSaveMultiRivalUserInfo[i] = false;
		}

		for( int i = 0; i < NetworkManager.Instance.rivalPlayer.Length; i++ )	{
			NetworkManager.Instance.rivalPlayer[i] = null;
		}

		multiInGameEnterWaitTimer = 0f;
		
		OnStartMultiPlay();
	}


	void OnDisable()
	{
		SetFindRivalSound(false);
	}
	
	public void OnStartMultiPlay()
	{
		leaveRoomButton.SetActive(true);
		if( waitingPlayerLoading.activeInHierarchy )	{
			waitingPlayerLoading.SetActive(false);
		}

		// With no network, the popup's confirm calls OnUnConnectInternetConfirm, which leaves the
		// room.
		if( Application.internetReachability == NetworkReachability.NotReachable ) {
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), 
			                             StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), 
			                             PopupType.MB_OK, 
			                             gameObject,
			                             "OnUnConnectInternetConfirm",
			                             string.Empty,
			                             string.Empty,
			                             false,
			                             string.Empty);
			
			
			return;
		}
		
		// Not signed in: LoginCheck calls back EndLoginCheck, which saves to the cloud and then
		// re-enters this method.
		if (Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED ) {
			MainLobbyController._instance.loadingTopPanel.SetActive(true);
			LoginManager.Instance.LoginCheck(MainLobbyController._instance.loadingTopPanel,
			                                 gameObject,
			                                 "EndLoginCheck",
			                                 true);

			return;
		}

		player_flag[0].gameObject.SetActive(false);
		mainPlayer = null;

		isReadyStart = false;

		MultiAIManager.Instance.isMultiAIStart = false;
 
		NetworkManager.Instance.ResetBattleInfo();
		isMatched = false;
		multiInGameEnterWaitTimer = 0f;

		roomStatusLabel.text = StringDatabase.GetString("UI_MultiReadyTitle");

		// Removed first, so calling this method again does not add the handler twice.
		UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
		UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
		// These callbacks are assigned, not added, so they replace any handler that held them
		// before.
		NetworkManager.Instance.OnDisconnected = OnDisconnected;
		NetworkManager.Instance.OnConnectedRival = OnConnectedRival;
		NetworkManager.Instance.OnDisconnectedRival = OnDisconnectedRival;
		NetworkManager.Instance.SetEventRecvFunction(PacketHeader.SendPlayerInfo, OnRecvPlayerInfo);

		player_flag[0].gameObject.SetActive(true);
		
		player_Icon[0].mainTexture = Common.ResourceLoad("Graphics/Texture/man_icon_blue", FileType.prefab) as Texture;
		
		player_flag[0].spriteName = CountryCodeDatabase.GetNationalFlagName(Common.mainUserInfo.countryCode);
		// Rival slots 1 to 3 start with the placeholder icon and no flag or name until
		// SetRivalPlayer fills them.
		for( int i = 1; i <= 3; i++ )	{
			player_Icon[i].mainTexture = Common.ResourceLoad("Graphics/Texture/man_icon_red", FileType.prefab) as Texture;
			player_flag[i].gameObject.SetActive(false);
			player_NameLabel[i].text = string.Empty;
		}
		
		MainLobbyController._instance.loadingTopPanel.SetActive(false);		
		waitRoomContainer.SetActive(true);
		
		for( int i = 0; i < 3; i++ )	{
			player_RollingSprite[i].SetActive(true);
			player_waitObjects[i].SetActive(true);
		}
		
		NetworkManager.Instance.OnEnteredRoom = OnEnteredRoom;
		NetworkManager.Instance.OnLeavedRoom = OnLeavedRoom;

		// The handler unsubscribes itself when the photo arrives, so each pass here adds one
		// subscription that a single load uses up.
		Singleton<GooglePlayManager>.Instance.player.BigPhotoLoaded += OnActionPlayer1Icon_Loaded;
		Singleton<GooglePlayManager>.Instance.player.LoadImage();
		UIHelper.ResetForwardTweener(waitRoomContainer, true);
		player_NameLabel[0].text = Singleton<GooglePlayManager>.Instance.player.name;
		// Connecting comes after the room callbacks are assigned, so OnEnteredRoom receives the
		// result.
		NetworkManager.Instance.ConnectRoom(GamePlayMode.Multi); 
		
		SetFindRivalSound(true);
		
		// ResetTimmer also starts the countdown.
		ResetTimmer();
	}

	/// <summary>
	/// Turning the sound on is ignored while it already plays; turning it off always stops it and
	/// clears the flag.
	/// </summary>
	private void SetFindRivalSound(bool isOn)
	{
		if (isOn && isFindRivalSound)
			return;
		
		if (isOn) {
			SoundManager.Instance.PlaySFX ("sys_find_rival", 0.0f, true);
		} else {
			SoundManager.Instance.StopSFX ("sys_find_rival");
		}
		
		isFindRivalSound = isOn;
	}

	public void OnActionPlayer1Icon_Loaded(Texture2D iconTexture)
	{
		Singleton<GooglePlayManager>.Instance.player.BigPhotoLoaded -= OnActionPlayer1Icon_Loaded;
		
		player_Icon[0].mainTexture = iconTexture;
	}
	
	/// <summary>
	/// Each rival slot has its own handler, because the handler must know which icon to set and
	/// which participant to unsubscribe from.
	/// </summary>
	public void OnActionPlayer1Icon_Loaded_rival_1(Texture2D iconTexture)
	{
		NetworkManager.Instance.rivalPlayer[0].BigPhotoLoaded -= OnActionPlayer1Icon_Loaded_rival_1;
		
		player_Icon[1].mainTexture = iconTexture;
	}
	
	public void OnActionPlayer1Icon_Loaded_rival_2(Texture2D iconTexture)
	{
		NetworkManager.Instance.rivalPlayer[1].BigPhotoLoaded -= OnActionPlayer1Icon_Loaded_rival_2;
		
		player_Icon[2].mainTexture = iconTexture;
	}
	
	public void OnActionPlayer1Icon_Loaded_rival_3(Texture2D iconTexture)
	{
		NetworkManager.Instance.rivalPlayer[2].BigPhotoLoaded -= OnActionPlayer1Icon_Loaded_rival_3;
		
		player_Icon[3].mainTexture = iconTexture;
	}
	
	private void HandleOnPlayerPhotoLoaded(GK_UserPhotoLoadResult result) {
		// A failed load keeps the current icon texture.
		if(result.IsSucceeded) {
			player_Icon[0].mainTexture = GameCenterManager.Player.BigPhoto;
		}
	}

	/// <summary>
	/// Ignored while an AI match is under way. Otherwise it resets the match state and deactivates
	/// this object, which runs OnDisable and stops the search sound.
	/// </summary>
	public void OnLeaveRoom()
	{
		if( MultiAIManager.Instance.isMultiAIStart )	{
			return;
		}

		NetworkManager.Instance.LeaveRoom(false);
		SetFindRivalSound(false);
		isReadyStart = false;
		GameManager.Instance.gamePlayMode = GamePlayMode.Size;
		isMatched = false;
		multiInGameEnterWaitTimer = 0f;

		MultiAIManager.Instance.isMultiAIStart = false;

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Subscribed in OnStartMultiPlay; the popup's confirm leads to OnLeaveRoom.
	/// </summary>
	private void OnPlayerDisconnected()
	{
		isReadyStart = false;
		SetFindRivalSound(false);
		GameManager.Instance.gamePlayMode = GamePlayMode.Size;

		PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), 
		                             StringDatabase.GetString("SYSTEM_MSG_ConnectionClosed"), 
		                             PopupType.MB_OK, 
		                             gameObject,
		                             "OnUnConnectInternetConfirm",
		                             string.Empty,
		                             string.Empty,
		                             false,
		                             string.Empty);
		
	}

	public void StartCloudSave()
	{
		MainLobbyController._instance.loadingTopPanel.SetActive(true);
		GameCloudSaveManager.Instance.SaveToCloud(gameObject,
		                                          "EndCloudSave",
		                                          true);
		
	}
	
	/// <summary>
	/// The result text is not inspected, so multiplayer restarts whatever the save outcome.
	/// </summary>
	public void EndCloudSave(string endCloudSaveResultDesc)
	{
		MainLobbyController._instance.loadingTopPanel.SetActive(false);
		
		EndCloudSaveStartMultiPlay();
	}

	public void EndCloudSaveStartMultiPlay()
	{
		OnStartMultiPlay();		
	}
	
	/// <summary>
	/// Called back by LoginManager.LoginCheck. On success the cloud save runs and its callback
	/// re-enters OnStartMultiPlay, which then passes the connection check.
	/// </summary>
	public void EndLoginCheck()
	{
		if( Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED ) {
			string body = string.Empty;
			
			body = StringDatabase.GetString("SYSTEM_MSG_GooglePlayUnableConnect");
			
			MainLobbyController._instance.loadingTopPanel.SetActive(false);
			PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), 
			                             body, 
			                             PopupType.MB_OK, 
			                             gameObject,
			                             "OnUnConnectInternetConfirm",
			                             string.Empty,
			                             string.Empty,
			                             false,
			                             string.Empty);
			return;
		}
		
		StartCloudSave();
	}

	public void OnUnConnectInternetConfirm()
	{
		OnLeaveRoom();
	}

	void FixedUpdate() {
		if( !gameObject.activeInHierarchy ) {
			return;
		}

		if( isStartTimmer ){
			// Example: with a waiting time of 10 and 4 seconds left, the fill is 0.4 and the label
			// reads "4".
			currentTime -= Time.deltaTime;
			if(currentTime <= 0.0f){
				currentTime = 0.0f;
			}
			
			timmerSprite.fillAmount = (currentTime / MultiAIManager.Instance.multiAIWaitingTime);
			timmerLabel.text = currentTime.ToString("0");
			
			// With two seconds left, all three rival slots empty and no match, an AI rival is set
			// up; AIReady sets isMatched, so this runs only once.
			if( currentTime <= 2.0f && !MultiAIManager.Instance.isMultiAIStart &&
			   NetworkManager.Instance.rivalPlayer[0] == null && NetworkManager.Instance.rivalPlayer[1] == null &&
			   NetworkManager.Instance.rivalPlayer[2] == null && !isMatched )	{
				AIReady();
			}
			
			// At zero an AI match loads through AIStart; otherwise ReadyPlay reports loading
			// complete to the network.
			if( currentTime <= 0.0f ) {
				isStartTimmer = false;
				if( MultiAIManager.Instance.isMultiAIStart )	{
					AIStart();
				}
				else {
					ReadyPlay();
				}
			}
		}


		// After a real match, if the waiting overlay stays up longer than
		// multiInGameEnterWaitingTime, the room is left and both overlays are hidden.
		if( gameObject.activeInHierarchy && NetworkManager.Instance.myPlayer != null ) {
			if( isMatched && !MultiAIManager.Instance.isMultiAIStart ) {
				if( waitingPlayerLoading.activeInHierarchy ) {
					// 전투 진입대기상태 
					multiInGameEnterWaitTimer += Time.deltaTime;
					if( multiInGameEnterWaitTimer > multiInGameEnterWaitingTime ) {
						OnLeaveRoom();
						multiInGameEnterWaitTimer = 0f;
						if( MainLobbyController._instance.loadingTopPanel.activeInHierarchy ) {
							MainLobbyController._instance.loadingTopPanel.SetActive(false);
						}

						if( waitingPlayerLoading.activeInHierarchy ) {
							waitingPlayerLoading.SetActive(false);
						}
					}
				}
			}
		}
		
		if( Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED ) {
			// Player info goes out once per match: the room must be ready and hold more than one
			// participant, and isMatched then blocks repeats.
			if( NetworkManager.Instance.IsReadyStartGame() && 
			   Singleton<GooglePlayRTM>.Instance.currentRoom.participants.Count > 1 &&
			   !MultiAIManager.Instance.isMultiAIStart && !isMatched ) {
				isMatched = true;
				
				MultiAIManager.Instance.isMultiAIStart = false;
				OnSendPlayerInfo();
			}
		}	
	}

	/// <summary>
	/// Only HP and country code travel in the packet; names and photos come from the room
	/// participants in SetRivalPlayer.
	/// </summary>
	public void OnSendPlayerInfo()
	{
		Packet_PlayerInfo playerPacket = new Packet_PlayerInfo();
		playerPacket.header = PacketHeader.SendPlayerInfo.ToString();
		playerPacket.currentHP = Common.mainUserInfo.currentHP;
		playerPacket.countryCode = Common.mainUserInfo.countryCode;
		
		NetworkManager.Instance.SendPacket<Packet_PlayerInfo>(playerPacket);
	}

	/// <summary>
	/// Each packet takes the first rival slot not yet marked saved. If every slot is marked, the
	/// data is not stored, but the display is still refreshed.
	/// </summary>
	public void OnRecvPlayerInfo(string recvPacketStr)
	{
		Packet_PlayerInfo recvPacket = LitJson.JsonMapper.ToObject<Packet_PlayerInfo>(recvPacketStr);
		for( int i = 0; i < Common.rivalUserInfo.Length; i++ ) {
			if( !Common.isSaveMultiRivalUserInfo[i] ) {
				Common.rivalUserInfo[i] = new UserInfo();
				Common.rivalUserInfo[i].currentHP = recvPacket.currentHP;
				Common.rivalUserInfo[i].countryCode = recvPacket.countryCode;
				Common.isSaveMultiRivalUserInfo[i] = true;
				break;
			}
		}

		SetRivalPlayer();
	}

	/// <summary>
	/// Walks the room participants in order. The first whose playerId lacks "-1" becomes the local
	/// player while mainPlayer is unset, and each other participant fills the rival slot at
	/// rivalIndex if that slot is empty. Example: participants A, B and C with nothing set give
	/// mainPlayer A, rival 0 B and rival 1 C.
	/// </summary>
	public void SetRivalPlayer()
	{
		int rivalIndex = 0;
		GP_Participant rivalParticpant;
		
		for(int i = 0; i < Singleton<GooglePlayRTM>.Instance.currentRoom.participants.Count; i++) {
			rivalParticpant = Singleton<GooglePlayRTM>.Instance.currentRoom.participants[i]; 

			if( !rivalParticpant.playerId.Contains("-1") && mainPlayer == null ) {
				mainPlayer = NetworkManager.Instance.myPlayer = rivalParticpant;

				// The photo load starts only when no big photo is present yet.
				if( mainPlayer != null && null == mainPlayer.BigPhoto ) {
					mainPlayer.LoadBigPhoto();
				}
			} 
			else if( NetworkManager.Instance.rivalPlayer[rivalIndex] == null ) {
				NetworkManager.Instance.rivalPlayer[rivalIndex] = rivalParticpant;
				
				if( NetworkManager.Instance.rivalPlayer[rivalIndex] != null && null == NetworkManager.Instance.rivalPlayer[rivalIndex].BigPhoto ) {
					NetworkManager.Instance.rivalPlayer[rivalIndex].LoadBigPhoto();
					if( rivalIndex == 0 ) {
						NetworkManager.Instance.rivalPlayer[rivalIndex].BigPhotoLoaded += OnActionPlayer1Icon_Loaded_rival_1;
					}
					else if( rivalIndex == 1 ){
						NetworkManager.Instance.rivalPlayer[rivalIndex].BigPhotoLoaded += OnActionPlayer1Icon_Loaded_rival_2;
					}
					else if( rivalIndex == 2 ){
						NetworkManager.Instance.rivalPlayer[rivalIndex].BigPhotoLoaded += OnActionPlayer1Icon_Loaded_rival_3;
					}
				}
				
				rivalIndex++;	
			}
		}

		// Counts the rivals shown in the UI, skipping empty slots and participants whose display
		// name is Dummy0, Dummy1 or Dummy2.
		int waitPlayerCount = 0;
		for( int i = 0; i < NetworkManager.Instance.rivalPlayer.Length; i++ ) {
			if( NetworkManager.Instance.rivalPlayer[i] != null && NetworkManager.Instance.rivalPlayer[i].DisplayName != "Dummy0" && 
			    NetworkManager.Instance.rivalPlayer[i].DisplayName != "Dummy1" && NetworkManager.Instance.rivalPlayer[i].DisplayName != "Dummy2" ) {
				waitPlayerCount++;
				player_waitObjects[i].SetActive(false);
				player_RollingSprite[i].SetActive(false);
				
				player_NameLabel[i + 1].text = NetworkManager.Instance.rivalPlayer[i].DisplayName;
				if( null != NetworkManager.Instance.rivalPlayer[i].SmallPhoto ) {
					player_Icon[i + 1].mainTexture = NetworkManager.Instance.rivalPlayer[i].SmallPhoto;
				}
				
				// The big photo wins when present; otherwise the placeholder icon is set.
				if( null != NetworkManager.Instance.rivalPlayer[i].BigPhoto ) {
					player_Icon[i + 1].mainTexture = NetworkManager.Instance.rivalPlayer[i].BigPhoto;
				}
				else {
					player_Icon[i + 1].mainTexture = Common.ResourceLoad("Graphics/Texture/man_icon_red", FileType.prefab) as Texture;
				}

				// Each slot's flag is set once: it is skipped when already active, when the
				// rival's info has not arrived, or when its country code is empty.
				if( Common.rivalUserInfo[i] != null && 
				   Common.rivalUserInfo[i] != null &&
				   !player_flag[i + 1].gameObject.activeInHierarchy &&
				   Common.rivalUserInfo[i].countryCode != string.Empty ) {
					player_flag[i + 1].gameObject.SetActive(true);
					player_flag[i + 1].spriteName = CountryCodeDatabase.GetNationalFlagName(Common.rivalUserInfo[i].countryCode);
				}
			}
		}

		// Reaching four shown rivals stops the search, hides the leave button and hands off to the
		// lobby to start the game; below that the status shows the waiting title.
		if( waitPlayerCount >= 4 ) {
			SoundManager.Instance.StopSFX("sys_find_rival");
			leaveRoomButton.SetActive(false);
			SetFindRivalSound(false);
			isReadyStart = true;
			NetworkManager.Instance.StopMatchSearch();
			MainLobbyController._instance.OnStartMultiGame();
		} else {
			roomStatusLabel.text = StringDatabase.GetString("UI_MultiWaitingStartTitle");
		}
	}
	
	public void OnEnteredRoom(GP_GamesStatusCodes retCode){
		// A non-OK result leaves the status label unchanged.
		if( retCode != GP_GamesStatusCodes.STATUS_OK )	{
			return;
		}
		
		roomStatusLabel.text = StringDatabase.GetString("SYSTEM_MSG_FindingRival");

	}
	
	public void OnLeavedRoom(GP_RTM_Result retCode){
		
		// Only a successful leave resets this view.
		if( retCode.status != GP_GamesStatusCodes.STATUS_OK )	{
			return;
		}
		
		OnLeaveRoom();

		SetFindRivalSound(false);
	}
	
	public void OnEnteredRoom_GK(GK_RTM_MatchStartedResult result){
		if(result.IsSucceeded) {
			roomStatusLabel.text = StringDatabase.GetString("SYSTEM_MSG_FindingRival");
		} 
		else {
			// On failure the popup's confirm calls OnLeaveRoom.
			PopupDialogController.Create(StringDatabase.GetString("SYSTEM_MSG_Error"), 
			                             StringDatabase.GetString("SYSTEM_MSG_CanNotStartTheBattle"), 
			                             PopupType.MB_OK, 
			                             gameObject,
			                             "OnLeaveRoom",
			                             string.Empty,
			                             string.Empty,
			                             false,
			                             string.Empty);
			return;
		}
	}
	
	public void OnLeavedRoom_GK()
	{
		isReadyStart = false;
		
		// This popup is given no listener object.
		PopupDialogController.Create(StringDatabase.GetString("SYSTEM_MSG_Error"), 
		                             StringDatabase.GetString("SYSTEM_MSG_BattleRoomOut"), 
		                             PopupType.MB_OK, 
		                             null,
		                             "OnLeaveRoom",
		                             string.Empty,
		                             string.Empty,
		                             false,
		                             string.Empty);
		
		SetFindRivalSound(false);
	}
	
	public void OnDisconnected()
	{
		PopupDialogController.Create(StringDatabase.GetString("SYSTEM_MSG_Error"), 
		                             StringDatabase.GetString("SYSTEM_MSG_DisconnectedServer"), 
		                             PopupType.MB_OK, 
		                             gameObject,
		                             "OnLeaveRoom",
		                             string.Empty,
		                             string.Empty,
		                             false,
		                             string.Empty);
	}
	
	/// <summary>
	/// Finds the rival by display name, not by participant id, clears its slot and records its UI
	/// index (rival index + 1), so 0 means not found.
	/// </summary>
	public void OnDisconnectedRival(string disParticipantsIds)
	{
		int disconnetPlayerIndex = 0;

		for( int i = 0; i < NetworkManager.Instance.rivalPlayer.Length; i++ ) {
			if( NetworkManager.Instance.rivalPlayer[i] != null && NetworkManager.Instance.rivalPlayer[i].DisplayName == disParticipantsIds ) {
				NetworkManager.Instance.rivalPlayer[i] = null;
				disconnetPlayerIndex = i + 1;
				break;
			}
		}

		// Counts the empty rival slots after the removal; three or more clears isMatched, so
		// matching can trigger again.
		int currRivalCount = 0;
		for( int i = 0; i < NetworkManager.Instance.rivalPlayer.Length; i++ ) {
			if( NetworkManager.Instance.rivalPlayer[i] == null ) {
				currRivalCount++;
			}
		}
		
		for( int i = 0; i < Singleton<GooglePlayRTM>.Instance.currentRoom.participants.Count; i++ ) {
			if( Singleton<GooglePlayRTM>.Instance.currentRoom.participants[i].DisplayName == disParticipantsIds ) {
				Singleton<GooglePlayRTM>.Instance.currentRoom.participants.RemoveAt(i);
			}
		}
		
		// For an unknown name the room list is still pruned, but no UI slot changes.
		if( disconnetPlayerIndex == 0 ) {
			return;
		}
		
		player_RollingSprite[disconnetPlayerIndex - 1].SetActive(true);
		
		if( currRivalCount >= 3 ) {
			isMatched = false;
		}

		// Clearing the saved flag lets the next player-info packet reuse that rival info slot.
		Common.isSaveMultiRivalUserInfo[disconnetPlayerIndex - 1] = false;

        player_waitObjects[disconnetPlayerIndex - 1].SetActive(true);
        player_flag[disconnetPlayerIndex].gameObject.SetActive(false);
        player_NameLabel[disconnetPlayerIndex].text = string.Empty;
        player_Icon[disconnetPlayerIndex].mainTexture = Common.ResourceLoad("Graphics/Texture/man_icon_red", FileType.prefab) as Texture;
	}
	
	public void OnConnectedRival(){
	}
	
	public void OnChargeButton()
	{
		MainLobbyController._instance.chargeShopContainer.SetShopData(ShopData.ChargeType._Gold, MainLobbyController._instance.gameObject, "UpdateUserInfo", false);
	}

	/// <summary>
	/// Leaves the network room and builds local participants for the player and an AI rival, so
	/// later code finds filled slots. The rival info gets HP 100 and the AI's country; isConnected
	/// is cleared and rival 0's loading is marked complete, so the match goes ahead without network
	/// peers.
	/// </summary>
	private void AIReady()
	{
		MultiAIManager.Instance.isMultiAIStart = true;
		
		NetworkManager.Instance.LeaveRoom(false);
		isReadyStart = false;
		isMatched = true;
		
		player_waitObjects[0].SetActive(false);
		player_RollingSprite[0].SetActive(false);
		
		Common.isSaveMultiRivalUserInfo[0] = true;
		Common.rivalUserInfo[0] = new UserInfo();
		Common.rivalUserInfo[0].currentHP = 100;
		Common.rivalUserInfo[0].countryCode = MultiAIManager.Instance.GetAIPlaterCountryCode();

        NetworkManager.Instance.isConnected = false;
        NetworkManager.Instance.isRivalLoadingComplete[0] = true;
        NetworkManager.Instance.myPlayer = new GP_Participant(Singleton<GooglePlayManager>.Instance.player.name,
                                                              Singleton<GooglePlayManager>.Instance.player.name, "6", "", "", Singleton<GooglePlayManager>.Instance.player.name);
        // Reuses the icon already shown for the local player.
        NetworkManager.Instance.myPlayer.BigPhoto = player_Icon[0].mainTexture as Texture2D;
        string aiName = MultiAIManager.Instance.GetAIPlaterName();
        NetworkManager.Instance.rivalPlayer[0] = new GP_Participant(aiName, aiName, "6", "", "", aiName);
        NetworkManager.Instance.rivalPlayer[0].BigPhoto = MultiAIManager.Instance.GetAIPlaterIcon();

		player_NameLabel[1].text = NetworkManager.Instance.rivalPlayer[0].DisplayName;
		player_Icon[1].mainTexture = NetworkManager.Instance.rivalPlayer[0].BigPhoto;
		
		player_flag[1].gameObject.SetActive(true);
		player_flag[1].spriteName = CountryCodeDatabase.GetNationalFlagName(Common.rivalUserInfo[0].countryCode);
		
		roomStatusLabel.text = StringDatabase.GetString("UI_MultiWaitingStartTitle");

		SoundManager.Instance.StopSFX ("sys_find_rival");
	}

	/// <summary>
	/// The AI path loads the game locally through StartPlay, whereas ReadyPlay only notifies the
	/// network.
	/// </summary>
	private void AIStart()
	{
		waitingPlayerLoading.SetActive(true);
		leaveRoomButton.SetActive(false);
		
		for( int i = 0; i < 3; i++ )	{
			player_waitObjects[i].SetActive(false);
			player_RollingSprite[i].SetActive(false);
		}
		
		SetFindRivalSound(false);
		
		StartCoroutine(StartPlay());
	}
	
	public void ReadyPlay()
	{
		waitingPlayerLoading.SetActive(true);
		leaveRoomButton.SetActive(false);
		
		for( int i = 0; i < 3; i++ )	{
			player_waitObjects[i].SetActive(false);
			player_RollingSprite[i].SetActive(false);
		}
		
		NetworkManager.Instance.SendLoadingCompelte();
	}

	/// <summary>
	/// Stops the search and waits one second with the loading overlay visible before the lobby
	/// starts the game.
	/// </summary>
	public IEnumerator StartPlay()
	{
		SoundManager.Instance.StopSFX ("sys_find_rival");
		
		isStartTimmer = false;
		
		if( !waitingPlayerLoading.activeInHierarchy ) {
			waitingPlayerLoading.SetActive(true);
		}
		
		leaveRoomButton.SetActive(false);
		
		for( int i = 0; i < 3; i++ )	{
			player_waitObjects[i].SetActive(false);
			player_RollingSprite[i].SetActive(false);
		}
		
		NetworkManager.Instance.StopMatchSearch();
		
		yield return new WaitForSeconds(1.0f);
		
		MainLobbyController._instance.OnStartMultiGame();
	}
	
	/// <summary>
	/// Restores full fill, green colour and the full waiting time, then restarts counting at once;
	/// FixedUpdate counts only while isStartTimmer is set.
	/// </summary>
	public void ResetTimmer()
	{
		timmerSprite.fillAmount = 1.0f;
		timmerLabel.text = MultiAIManager.Instance.multiAIWaitingTime.ToString();
		currentTime = MultiAIManager.Instance.multiAIWaitingTime;
		isStartTimmer = false;
		timmerSprite.color = FMUtil.ColorPercentFromBinary(29, 223, 33);
		timmerLabel.color = Color.white;
		StartTimmer();
	}
	
	public void StartTimmer()
	{
		isStartTimmer = true;
	}
	
	public void PauseTimmer()
	{
		isStartTimmer = false;
	}
}
