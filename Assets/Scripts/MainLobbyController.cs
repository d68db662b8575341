/*
 * Drives the main lobby screen. On first load it starts the shared managers and loads the user
 * data, then fits the UI root to the screen and keeps the gold and cash labels, menu locks, ad
 * banner and free-reward-video button in step with the saved user state. Menu buttons go through
 * SelectedMainLobbyButton, which closes any open panel and initializes the chosen one, and the
 * Escape key closes the topmost open overlay in a fixed priority order. Stage, mini, infinite and
 * multiplayer starts each fill a StageData and hand it to ChangeScene, which loads the map scene
 * asynchronously. Popups, cloud save, login and the shop report back by method name on this
 * GameObject, so those public method names are part of the contract.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Assets.Scripts.Util;
using Facebook.Unity;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Diagnostics;

public class MainLobbyController : MonoBehaviour {

	/// <summary>
	/// Assigned in every Awake, so code that reaches the lobby through it sees whichever controller
	/// woke last.
	/// </summary>
	public static MainLobbyController _instance;

	/// <summary>
	/// These overlays cover the weapon, survivor and store buttons, and CheckButtomMenuUnLock shows
	/// or hides them from the saved stage index.
	/// </summary>
	public GameObject lockMenuWeapon;
	public GameObject lockMenuSurvivor;
	public GameObject lockMenuStore;

	public GameObject[] chargeButton;
	/// <summary>
	/// Full-screen loading cover. Escape is ignored while it is active, and many flows show it
	/// before an asynchronous step and hide it in their callback.
	/// </summary>
	public GameObject loadingTopPanel;
	public GameObject[] mainLobbyButtons;

	public StageViewContainer stageViewContainer;
	public BattleViewContainer battleViewContainer;
	public WeaponViewContainer weaponViewContainer;
	public SurvivorsViewContainer survivorsViewContainer;
	public LobbyMultiViewContainer lobbyMultiViewContainer;

	public SettingContainer settingContainer;
	public ChargeShopContainer chargeShopContainer;
	public ItemShopContainer itemShopContainer;
	public PackageShopContainer packageShopContainer;

	public GameObject miniGameButton;

	public UIPanel crossPromotionBannerPanel;
	public UITexture crossPromotionBannerTexture;

	public UILabel goldLabel;
	public UILabel cashLabel;

	public UILabel rewardVideoRemainTimeLabel;
	public GameObject freeCoinButton;

	/// <summary>
	/// True while the free-coin button may be used. While it is false, FixedUpdate keeps
	/// recomputing the cooldown, and AddRewardAds sets it false again after each paid ad outcome.
	/// </summary>
	private bool isPossibleShowRewardVideo = false;
	/// <summary>
	/// Holds the outcome of the current rewarded ad. On success rewardVideoPrice is a cash amount,
	/// on failure it is a gold amount, and it is 0 when the ad was only closed.
	/// </summary>
	private	bool isRewardAdsSuccess = false;
	private int rewardVideoPrice = 0;

	/// <summary>
	/// Name of the method that the login check or cloud-save popup should call on this GameObject
	/// afterwards. It stays empty until a leaderboard or achievement request needs a login first.
	/// </summary>
	private string moveSocialMenu = string.Empty;

	public UIRoot uiRoot;
	public UIAnchor topAnchor;
	public UIAnchor topLeftAnchor;
	public UIAnchor topRightAnchor;
	public UIAnchor bottomAnchor;
	public UIAnchor bottomRightAnchor;
	public UIAnchor crossBannertopRightAnchor;

	public GameObject noAdBannerBG;

	/// <summary>
	/// SelectedLobbyType.Size serves as "no menu selected". Awake sets it, so the first
	/// SelectedMainLobbyButton call from Start is not skipped as a repeat.
	/// </summary>
	public SelectedLobbyType selectedLobbyType;

	/// <summary>
	/// When true, SelectedMainLobbyButton rebuilds the menu even if the same button is pressed
	/// again, and it is cleared after one use.
	/// </summary>
	public bool stageListReset = false;

	private void Awake()
	{
		//최초 기동때 한번만
		if (!Prefs.init) {
			// The startup chain runs only while Prefs.init is false. Within it, game data is
			// loaded before the user record and before the ad, network and multiplayer managers
			// start.
			Prefs.Initialize ();
			LoginManager.Instance.Initialize();
			LocalStringDatabase.Initialize(Common.GetSystemLanguage());
			GameDataBase.GetInstance().LoadData();
			SoundManager.Instance.InitializeBGM ();

			if (!SoundManager.Instance.IsPlayBGM ()) {
				SoundManager.Instance.PlayBGM (BGMSound.bgm_mainlobby);
			}

			// A new UserInfo replaces Common.mainUserInfo and is filled by LoadData before Start
			// reads it.
			Common.mainUserInfo = new UserInfo ();
			Common.mainUserInfo.LoadData ();

			AdMobMediationManager.Instance.Initialize ();
			NetworkManager.Instance.Init ();
			MultiAIManager.Instance.Initialize ();
		}

		_instance = this;
		selectedLobbyType = SelectedLobbyType.Size;
		isRewardAdsSuccess = false;
		rewardVideoPrice = 0;

		//광고창 세팅
		freeCoinButton.transform.Find("FreeCoinDescLabel").GetComponent<UILabel>().text = string.Format(StringDatabase.GetString("UI_FreeCoinDesc"), FMUtil.FormatComma(GameDataBase.GetInstance().rewardVideoPrice));
		AdMobMediationManager.Instance.CheckLoadReward();

		// On iPhone X devices the root fits width, the top anchors move 120 pixels down and the
		// bottom anchors move 100 pixels up, which keeps widgets clear of the top and bottom
		// screen edges.
		if( PlatformToolsManager.Instance.isiPhoneXDevice == true ) {
			uiRoot.fitWidth = true;
			uiRoot.fitHeight = false;

			//앵커 위치 보정
			//Top
			topAnchor.pixelOffset = new Vector2(0, -120);
			//TopLeft
			topLeftAnchor.pixelOffset = new Vector2(0, -120);
			//TopRight
			topRightAnchor.pixelOffset = new Vector2(0, -120);
			//Bottom
			bottomAnchor.pixelOffset = new Vector2(0, 100);
			//BottomRight
			bottomRightAnchor.pixelOffset = new Vector2(0, 100);
		} else {
			//위치조정
			if( (float)Screen.height / Screen.width > 16f / 9 ) {
				// Screens taller than 16:9 fit width and the rest fit height. For example,
				// 1080x2340 gives 2340/1080 ≈ 2.17 > 1.78, so width fits; 1080x1920 equals 16/9,
				// is not greater, and falls to fitHeight.
				uiRoot.fitWidth = true;
				uiRoot.fitHeight = false;
			} else {
				uiRoot.fitWidth = false;
				uiRoot.fitHeight = true;
			}
		}
	}

	private void Start()
	{
		// The menu lock overlays are set from the saved stage index before the lobby is shown.
		CheckButtomMenuUnLock();

		if( Common.mainUserInfo.isNoAdPurchased ) {
			noAdBannerBG.SetActive(true);
		} else {
			noAdBannerBG.SetActive(false);
		}

		//Multi 초기화
		MultiAIManager.Instance.isMultiAIStart = false;

		Common.mainUserInfo.countryCode = Common.userCountryCode;
		if ( !SoundManager.Instance.IsPlayBGM () ) {
			SoundManager.Instance.PlayBGM (BGMSound.bgm_mainlobby);
		}

		//유저정보표시
		UpdateUserInfo ();

		//교차프로모션
		crossPromotionBannerPanel.gameObject.SetActive(false);

		// On a first launch this runs while isFirstPlay is still true, because the flag is cleared
		// only further down in Start. That first launch therefore goes straight to the ad banner
		// and shows no promotion.
		CheckFirstShowMoreGame ();

		// A DateTime.MinValue timestamp means no rewarded video has been watched yet, so the
		// free-coin button is offered at once. Otherwise FixedUpdate works out the remaining
		// cooldown.
		if ( Common.mainUserInfo.GetShowRewardVideoTime () == System.DateTime.MinValue ) {
			isPossibleShowRewardVideo = true;
			rewardVideoRemainTimeLabel.gameObject.SetActive(false);
			freeCoinButton.gameObject.SetActive(true);
			miniGameButton.gameObject.SetActive(false);
		} else {
			isPossibleShowRewardVideo = false;
		}

		bool isShowInterstitial = false;

		//삭제고객 2항목 방어코드
		if (Prefs.GetInt (PrefsKeys.ReviewPopupShowCount, 0) <= 0) {
			isShowInterstitial = false;
		}

		if (isShowInterstitial) {
			if (!Common.mainUserInfo.isNoAdPurchased) {
				loadingTopPanel.SetActive (true);
				AdMobMediationManager.Instance.ShowInterstitial(CloseInterstitial);
				UnityEngine.Debug.Log (">>>>>>>>>>>>>>>>>>>>>>>>>>>> Show Interstitial");
			}
		}

		// Size is used as the no-mode value while the lobby is open; the start methods below
		// replace it with a real mode.
		GameManager.Instance.gamePlayMode = GamePlayMode.Size;

		packageShopContainer.PackageShopInitialize (false, false);

		if (Prefs.GetBoolean (PrefsKeys.isFirstPlay, true)) {
			Prefs.SetBoolean (PrefsKeys.isFirstPlay, false);
		}

		// mainLobbyButtons[0] becomes the starting menu, unless
		// GameManager.jumpSelectedLobbyMenuType holds a target, in which case that menu opens
		// instead.
		SelectedMainLobbyButton (mainLobbyButtons [0]);    
	}

	/// <summary>
	/// Shows the downloaded cross-promotion banner only when an image and a link URL are present
	/// and it has not been shown yet. Otherwise it hides the panel and falls back to the ad banner,
	/// or to the no-ad background for users who bought ad removal.
	/// </summary>
	void CrossPromotionBanner() {
		//교차프로모션
		//교차프로모션 데이터가 없거나, 이미 한번 로비로 돌아와서 보여줬다면
		if ( (null != GameManager.Instance.crossPromotionBannerImage)
			 && (false == GameManager.Instance.crossPromotionBannerShowed)
			 && (GameManager.Instance.crossPromotionBannerImage_url != string.Empty ) ){
			crossPromotionBannerTexture.mainTexture = GameManager.Instance.crossPromotionBannerImage;
			crossPromotionBannerPanel.gameObject.SetActive(true);
		} else {
			crossPromotionBannerPanel.gameObject.SetActive(false);

			//크로스배너종료시 배너 광고 표시 - 삭제 유저 읽기
			if (!Common.mainUserInfo.isNoAdPurchased) {
				noAdBannerBG.SetActive (false);	
				AdMobMediationManager.Instance.LoadBanner ();	
			} else {
				noAdBannerBG.SetActive (true);
			}
		}
	}

	void FixedUpdate() 
	{
		// Polling stops once the cooldown has run out and resumes when AddRewardAds starts a new
		// one.
		if ( !isPossibleShowRewardVideo ) {
			UpdateRewardAdsTime ();
		}
	}

	/// <summary>
	/// Remaining time is the last watch time plus timePerRewardVideo minutes, minus now, all in
	/// UTC. For example, with a watch at 10:00:00, timePerRewardVideo 30 and now 10:25:30, the
	/// label shows "04:30" beside the mini-game button. At 10:30:00 both parts reach 0 and the
	/// free-coin button returns.
	/// </summary>
	void UpdateRewardAdsTime()
	{
		System.DateTime showDateTimeTotal;
		System.DateTime showDateTime = Common.mainUserInfo.GetShowRewardVideoTime ();
		showDateTimeTotal = showDateTime.AddMinutes (GameDataBase.GetInstance ().timePerRewardVideo);
		System.TimeSpan showDateTimeSpan = showDateTimeTotal - System.DateTime.UtcNow;

		// Only the minutes and seconds components of the span are tested and shown. A span that is
		// already past due has both at or below zero.
		if (showDateTimeSpan.Minutes <= 0 && showDateTimeSpan.Seconds <= 0) {
			isPossibleShowRewardVideo = true;
			rewardVideoRemainTimeLabel.gameObject.SetActive (false);
			miniGameButton.gameObject.SetActive (false);
			freeCoinButton.gameObject.SetActive (true);
		} else {
			isPossibleShowRewardVideo = false;
			rewardVideoRemainTimeLabel.text = string.Format ("{0:D2}:{1:D2}", showDateTimeSpan.Minutes, showDateTimeSpan.Seconds);
			rewardVideoRemainTimeLabel.gameObject.SetActive (true);
			miniGameButton.gameObject.SetActive (true);
			freeCoinButton.gameObject.SetActive (false);
		}
	}

	void Update()
	{
		//Esc키 동일 적용
		if (Input.GetKeyDown(KeyCode.Escape)) {
			//GDPR변경 이전에 넘어오면 프로그램 종료되는것 방지
			if ( loadingTopPanel.activeInHierarchy || AdMobMediationManager.Instance.isPlayInterstitial ) {
				return;
			}

			// Checks run from the topmost overlay downward, and only the first open one handles
			// the key. A new panel must therefore be placed above every panel it can cover.
			PopupDialogController popupDialogGO = FindObjectOfType<PopupDialogController>();
			MoreGameContainer moreGameContainer = FindObjectOfType<MoreGameContainer>();
			
			if( popupDialogGO != null ) {
				popupDialogGO.AndroidBackKey ();
			} else if (moreGameContainer != null) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				moreGameContainer.OnClose ();
			} else if (crossPromotionBannerPanel.gameObject.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				OnClickCrossPromotionBannerClose ();
			} else if (packageShopContainer.gameObject.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				packageShopContainer.OnClose ();
			} else if (settingContainer.gdprController.settingGDPRAppCloseObject.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				settingContainer.gdprController.OnClickCloseAppQuit ();
			} else if (settingContainer.gdprController.settingGDPRCheckObject.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				settingContainer.gdprController.OnCloseSettingGDPRCheckObject ();
			} else if (settingContainer.languageTypeSelect.gameObject.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				settingContainer.OnCloseLanguageTypeSelect ();
			} else if (settingContainer.gameObject.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				settingContainer.OnClickCloseSetting ();
			} else if (chargeShopContainer.gameObject.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				chargeShopContainer.OnClose ();
			} else if (stageViewContainer.stageInfoPopup.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				stageViewContainer.OnCloseStageInfoPopup ();
			} else if (stageViewContainer.gameObject.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				stageViewContainer.OnCloseStagePopup ();
			} else if (survivorsViewContainer.tutorialObject.activeInHierarchy) {
				//튜토리얼 처리방식 조정
				if ( survivorsViewContainer.tutoPopup1.activeInHierarchy || survivorsViewContainer.tutoPopup2.activeInHierarchy || survivorsViewContainer.tutoPopup3.activeInHierarchy ) {
					// While a survivor tutorial popup is up and the tutorial is not yet cleared,
					// Escape does nothing, so the back key cannot skip it. Otherwise the key
					// advances the tutorial through OnNextTuto4.
					if (Common.mainUserInfo.isClearSurvivorTuto == false) {
						return;
					}
				}
				SoundManager.Instance.PlaySFX ("sys_back_button");
				survivorsViewContainer.OnNextTuto4 ();
			} else if (survivorsViewContainer.abilityInfoObject.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				survivorsViewContainer.OnClickCloseAbilityInfo ();
			}  else if (survivorsViewContainer.composeDisplayPanel.gameObject.activeInHierarchy) {
				// The compose result panel closes on Escape only once its "Button" child is
				// visible.
				if (survivorsViewContainer.composeDisplayPanel.transform.Find ("Button").gameObject.activeInHierarchy) {
					SoundManager.Instance.PlaySFX ("sys_back_button");
					survivorsViewContainer.OnCloseComposeDisplayPanel ();
				}
			} else if (itemShopContainer.gachaDisplayPanel.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				itemShopContainer.OnCloseGachaDisplayPanel ();
			} else if ( lobbyMultiViewContainer.gameObject.activeInHierarchy) {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				lobbyMultiViewContainer.OnLeaveRoom ();
			} else {
				// With nothing open, Escape asks for confirmation, and the OK answer calls
				// OnConfirmApplicationQuit by name.
				SoundManager.Instance.PlaySFX ("sys_back_button");
				PopupDialogController.Create (StringDatabase.GetString("UI_ApplicationQuitTitle") , StringDatabase.GetString("UI_ApplicationQuitMsg"), 
					PopupType.MB_OKCancle, gameObject, "OnConfirmApplicationQuit" , string.Empty, string.Empty, true);
			}
		}
	}

	/// <summary>
	/// The charge shop calls this by name, and it also runs directly after ad rewards are added.
	/// </summary>
	public void UpdateUserInfo()
	{
		goldLabel.text = FMUtil.FormatComma(Common.mainUserInfo.gold);
		cashLabel.text = FMUtil.FormatComma(Common.mainUserInfo.cash);
	}

	/// <summary>
	/// Button GameObject names must match SelectedLobbyType member names. The name is parsed into
	/// the enum here and later compared with it to place the SelectLine highlight.
	/// </summary>
	public void SelectedMainLobbyButton(GameObject selectedButton)
	{	
		//main 메뉴 버튼 활성화
		//현재 메뉴와 눌린버튼이 같으면 아무것도 하지 않음
		if (!stageListReset) {
			// Pressing the current menu's button again does nothing, unless stageListReset forces
			// a rebuild.
			if (selectedLobbyType == EnumUtil<SelectedLobbyType>.Parse (selectedButton.name)) {
				return;
			}
		}

		//무기상점에서 돌아왔을경우
		if ( GameManager.Instance.jumpSelectedLobbyMenuType != SelectedLobbyType.Size ) {
			// A pending jump target in GameManager overrides the pressed button. It is reset to
			// Size at the end, so it applies only once.
			selectedLobbyType = GameManager.Instance.jumpSelectedLobbyMenuType;
		} else {
			selectedLobbyType = EnumUtil<SelectedLobbyType>.Parse (selectedButton.name);
		}
		
		// Stage popups stay open only when Battle is chosen. Every other open container is closed
		// before Init runs, including the one being reopened.
		if( selectedLobbyType != SelectedLobbyType.Battle ) {
			if (stageViewContainer.stageInfoPopup.activeInHierarchy) {
				stageViewContainer.OnCloseStageInfoPopup ();
			}

			if (stageViewContainer.gameObject.activeInHierarchy) {
				stageViewContainer.OnCloseStagePopup ();
			}
		}

		if (battleViewContainer.gameObject.activeInHierarchy) {
			battleViewContainer.OnClosePopup ();
		}
		
		if (weaponViewContainer.gameObject.activeInHierarchy) {
			weaponViewContainer.OnClose();
		}
		
		if (survivorsViewContainer.gameObject.activeInHierarchy) {
			survivorsViewContainer.OnClose();
		}
		
		if (itemShopContainer.gameObject.activeInHierarchy) {
			itemShopContainer.OnClose ();
		}

		// Store opens both the package shop and the item shop. Any other enum value initializes no
		// view.
		if( selectedLobbyType == SelectedLobbyType.Battle ) {
			battleViewContainer.Init();
		} else if( selectedLobbyType == SelectedLobbyType.Weapon ) {
			weaponViewContainer.Init();
		} else if( selectedLobbyType == SelectedLobbyType.Survivor ) {
			survivorsViewContainer.Init();
		} else if( selectedLobbyType == SelectedLobbyType.Store ) {
			packageShopContainer.PackageShopInitialize(true, false);
			itemShopContainer.Init();
		}

		// The SelectLine child is switched on only for the button whose name equals the selected
		// type, which may be a jumped-to type rather than the pressed one.
		for( int i=0; i<mainLobbyButtons.Length; i++) {
			if( mainLobbyButtons[i].name == selectedLobbyType.ToString() ) {
				mainLobbyButtons[i].transform.Find ("SelectLine").gameObject.SetActive(true);
			} else {
				mainLobbyButtons[i].transform.Find ("SelectLine").gameObject.SetActive(false);
			}
		}

		if (stageListReset) {
			stageListReset = false;
		}

		GameManager.Instance.jumpSelectedLobbyMenuType = SelectedLobbyType.Size;
	}

	#region Change Scene
	/// <summary>
	/// Survivor data is gathered first, and the chosen stage becomes Common.nowStageData before the
	/// scene load starts.
	/// </summary>
	public void OnEnterStage(StageData selectedStageData)
	{
		loadingTopPanel.SetActive (true);
		GameManager.Instance.SetTotalUserCurrentSurvivorsData ();
		Common.nowStageData = selectedStageData;
		GameManager.Instance.gamePlayMode = GamePlayMode.Single;
		StartCoroutine(ChangeScene(selectedStageData));
	}

	/// <summary>
	/// Wraps the mini-game definition in a StageData with every reward, score and map-point field
	/// set to zero, so ChangeScene can load it like a normal stage.
	/// </summary>
	public void OnStartMiniGame()
	{
		//현재 조작법이 없으므로 인게임으로 바로 이동
		loadingTopPanel.SetActive (true);
		Common.miniGameData = GameDataBase.GetInstance ().singleMiniData;

		StageData tempStageData = new StageData ();

		GameManager.Instance.gamePlayMode = GamePlayMode.Mini;
		tempStageData.index = Common.miniGameData.index;
		tempStageData.stageGroup = 0;
		tempStageData.stageName = Common.miniGameData.stageName;
		tempStageData.stagePrefName = Common.miniGameData.stagePrefName;
		tempStageData.mapSceneName = Common.miniGameData.mapSceneName;
		tempStageData.failRewardGold = 0;
		tempStageData.rewardGold0 = 0;
		tempStageData.rewardGold1 = 0;
		tempStageData.rewardGold2 = 0;
		tempStageData.score0 = 0;
		tempStageData.score1 = 0;
		tempStageData.score2 = 0;
		tempStageData.zombieCount = Common.miniGameData.zombieCount;
		tempStageData.zombieCreateDelayTimeMin = Common.miniGameData.zombieCreateDelayTimeMin;
		tempStageData.zombieCreateDelayTimeMax = Common.miniGameData.zombieCreateDelayTimeMax;
		tempStageData.zombieGroupIndex = Common.miniGameData.zombieGroupIndex;
		tempStageData.stagePointLevel = 0;
		tempStageData.stagePointScale = 0f;
		tempStageData.stagePointPoz_X = 0f;
		tempStageData.stagePointPoz_Y = 0f;

		StartCoroutine(ChangeScene(tempStageData));
	}

	/// <summary>
	/// Works the same way as the mini-game start, but uses entry 0 of infinitiGameDatase and the
	/// Infiniti mode.
	/// </summary>
	public void OnStartInfinitiGame()
	{
		//현재 조작법이 없으므로 인게임으로 바로 이동
		loadingTopPanel.SetActive (true);
		Common.infinitiGameData = GameDataBase.GetInstance ().infinitiGameDatase [0];
		
		StageData tempStageData = new StageData ();
		
		GameManager.Instance.gamePlayMode = GamePlayMode.Infiniti;
		tempStageData.index = Common.infinitiGameData.index;
		tempStageData.stageGroup = 0;
		tempStageData.stageName = Common.infinitiGameData.stageName;
		tempStageData.stagePrefName = Common.infinitiGameData.stagePrefName;
		tempStageData.mapSceneName = Common.infinitiGameData.mapSceneName;
		tempStageData.failRewardGold = 0;
		tempStageData.rewardGold0 = 0;
		tempStageData.rewardGold1 = 0;
		tempStageData.rewardGold2 = 0;
		tempStageData.score0 = 0;
		tempStageData.score1 = 0;
		tempStageData.score2 = 0;
		tempStageData.zombieCount = Common.infinitiGameData.zombieCount;
		tempStageData.zombieCreateDelayTimeMin = Common.infinitiGameData.zombieCreateDelayTimeMin;
		tempStageData.zombieCreateDelayTimeMax = Common.infinitiGameData.zombieCreateDelayTimeMax;
		tempStageData.zombieGroupIndex = Common.infinitiGameData.zombieGroupIndex;
		tempStageData.stagePointLevel = 0;
		tempStageData.stagePointScale = 0f;
		tempStageData.stagePointPoz_X = 0f;
		tempStageData.stagePointPoz_Y = 0f;
		
		StartCoroutine(ChangeScene(tempStageData));
	}

	public void OnStartMultiGame()
	{
		loadingTopPanel.SetActive (true);

		//MasterClient에서만 처리 ( 레벨디자인 문서 : doc/008-1.defence_list_of_monster_by_life_in_level.xlsx ) 변경시 참고 할 것
		int count = 0;
		// Counts the players whose loading flag is set. The boss row is count − 1, so with 3 of 4
		// flags set the row at index 2 is read.
		for (int i=0; i<NetworkManager.Instance.isRivalLoadingComplete.Length; i++) {
			if( NetworkManager.Instance.isRivalLoadingComplete[i] ) {
				count++;
			}
		}

		// Boss HP, clear time and defense timings are copied into GameDataBase so they are in
		// place before the map scene loads.
		MultiBossData multiBoosData = GameDataBase.GetInstance().GetMultiBossData( count - 1 );
		GameDataBase.GetInstance().multiBossHP = multiBoosData.hp;
		GameDataBase.GetInstance().multiBossClearTime = multiBoosData.clearTime;
		GameDataBase.GetInstance().multiBossDefenseIdleTime = multiBoosData.defenseIdleTime;
		GameDataBase.GetInstance().multiBossDefenseDelayTime = multiBoosData.defenseDelayTime;

		// Multiplayer uses entry 0 of multiGameDatase with the same zeroed reward fields.
		Common.multiGameData = GameDataBase.GetInstance ().multiGameDatase [0];

		StageData tempStageData = new StageData ();
		
		GameManager.Instance.gamePlayMode = GamePlayMode.Multi;
		tempStageData.index = Common.multiGameData.index;
		tempStageData.stageGroup = 0;
		tempStageData.stageName = Common.multiGameData.stageName;
		tempStageData.stagePrefName = Common.multiGameData.stagePrefName;
		tempStageData.mapSceneName = Common.multiGameData.mapSceneName;
		tempStageData.failRewardGold = 0;
		tempStageData.rewardGold0 = 0;
		tempStageData.rewardGold1 = 0;
		tempStageData.rewardGold2 = 0;
		tempStageData.score0 = 0;
		tempStageData.score1 = 0;
		tempStageData.score2 = 0;
		tempStageData.zombieCount = Common.multiGameData.zombieCount;
		tempStageData.zombieCreateDelayTimeMin = Common.multiGameData.zombieCreateDelayTimeMin;
		tempStageData.zombieCreateDelayTimeMax = Common.multiGameData.zombieCreateDelayTimeMax;
		tempStageData.zombieGroupIndex = Common.multiGameData.zombieGroupIndex;
		tempStageData.stagePointLevel = 0;
		tempStageData.stagePointScale = 0f;
		tempStageData.stagePointPoz_X = 0f;
		tempStageData.stagePointPoz_Y = 0f;
		
		StartCoroutine(ChangeScene(tempStageData));
	}
	
	/// <summary>
	/// Guarantees at least one TNT and saves it, then loads the map scene asynchronously with
	/// activation held back.
	/// </summary>
	private IEnumerator ChangeScene (StageData stageData)
	{
		//TNT가 1개 미만이면 1개 개수로 변경
		if( Common.mainUserInfo.currentTNTCount <= 0 ) {
			Common.mainUserInfo.currentTNTCount =1;
			Common.mainUserInfo.SaveData();	
		}
		
		//멀티시에 자신이 로딩 완료한것은 네트워크에서 보게된다.
		if ( !lobbyMultiViewContainer.waitingPlayerLoading ) {
			loadingTopPanel.SetActive(true);
		}

		// Gives the loading panel half a second on screen before loading begins.
		yield return new WaitForSeconds (0.5f);
		
		AsyncOperation asyncSceneOper = SceneManager.LoadSceneAsync (stageData.mapSceneName, LoadSceneMode.Single);
		// With activation disabled, Unity holds progress at 0.9, so the loop waits for that value
		// rather than isDone. It then stores the stage data, allows activation and stops the lobby
		// music. LoadSceneMode.Single unloads the lobby, and this controller with it, once the new
		// scene activates.
		asyncSceneOper.allowSceneActivation = false;
		
		while (!asyncSceneOper.isDone) {		
			if (asyncSceneOper.progress >= 0.9f) {    
				Common.nowStageData = stageData;
				asyncSceneOper.allowSceneActivation = true;
				SoundManager.Instance.StopBGM();
				break;
			}

			yield return null;
		}
	}
	#endregion

	#region CrossPromotionBanner Listener
	/// <summary>
	/// Opens the promotion link and then closes the banner the same way the close button does, so
	/// it is not shown again.
	/// </summary>
	public void OnClickCrossPromotionBanner()
	{
		Application.OpenURL (GameManager.Instance.crossPromotionBannerLink_url);

		OnClickCrossPromotionBannerClose ();	//크로스 배너 종료
	}

	/// <summary>
	/// Clearing these GameManager fields makes CrossPromotionBanner hide the panel on later lobby
	/// visits, and the ad banner or no-ad background takes its place.
	/// </summary>
	public void OnClickCrossPromotionBannerClose()
	{
		crossPromotionBannerPanel.gameObject.SetActive(false);
		GameManager.Instance.crossPromotionBannerShowed = true;
		GameManager.Instance.crossPromotionBannerImage_url = string.Empty;
		GameManager.Instance.crossPromotionBannerImage = null;
		GameManager.Instance.crossPromotionBannerLink_url = string.Empty;

		//크로스배너종료시 배너 광고 표시 - 삭제 유저 읽기
		if (!Common.mainUserInfo.isNoAdPurchased) {
			noAdBannerBG.SetActive (false);	
			AdMobMediationManager.Instance.LoadBanner ();	
		} else {
			noAdBannerBG.SetActive (true);
		}
	}
	#endregion

	#region Charge Button Listener
	/// <summary>
	/// The button's name must be a ShopData.ChargeType member. UpdateUserInfo is passed as the
	/// callback name so the labels refresh.
	/// </summary>
	public void OnChargeButton(GameObject button)
	{
		chargeShopContainer.SetShopData(EnumUtil<ShopData.ChargeType>.Parse(button.name.ToString()) ,gameObject, "UpdateUserInfo", false);
	}
	#endregion

	#region Social Button Listener
	/// <summary>
	/// Does nothing unless the game service is connected. The result text is delivered to
	/// EndSocialCloudSave.
	/// </summary>
	public void StartSocialCloudSave()
	{
		if ( SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED ) {
			return;
		}
		//로딩창 보여 주도록 할것
		loadingTopPanel.SetActive (true);
		GameCloudSaveManager.Instance.SaveToCloud (gameObject, "EndSocialCloudSave", true);
	}

	public void EndSocialCloudSave(string endCloudSaveResultDesc)
	{
		loadingTopPanel.SetActive (false);
		
		// The popup's callback is moveSocialMenu, which is empty unless a leaderboard or
		// achievement request stored a method name.
		PopupDialogController.Create (StringDatabase.GetString("UI_DialogTitleMessage"), endCloudSaveResultDesc,  PopupType.MB_OK, gameObject, moveSocialMenu ); 
	}
	
	/// <summary>
	/// Offline, it shows a network error. When connected it opens the leaderboard at once;
	/// otherwise it stores the method name in moveSocialMenu and hands it to LoginCheck with the
	/// loading panel. Achievements below follow the same path.
	/// </summary>
	public void OnShowLeaderboard(){
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			PopupDialogController.Create (StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"),  PopupType.MB_OK, null ); 
			return;
		}

		//로그인 체크
		if ( SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED ) {
			StartShowLeaderboard ();
		} else {
			moveSocialMenu = "StartShowLeaderboard";
			LoginManager.Instance.LoginCheck(loadingTopPanel, gameObject, moveSocialMenu);
		}
	}

	public void StartShowLeaderboard()
	{
		SA.Common.Pattern.Singleton<UM_GameServiceManager> 
			.Instance.ShowLeaderBoardsUI ();
	}
	
	public void OnShowAchievement() {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			PopupDialogController.Create (StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"),  PopupType.MB_OK, null ); 
			return;
		}

		//로그인 체크
		if ( SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED ) {
			StartShowAchievement ();
		} else {
			moveSocialMenu = "StartShowAchievement";
			LoginManager.Instance.LoginCheck(loadingTopPanel, gameObject, moveSocialMenu);
		}
	}

	public void StartShowAchievement()
	{
		SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI ();
	}
	#endregion

	#region RewardVideoAd Button Listener
	/// <summary>
	/// Requires network access and an expired cooldown. It then resets the outcome fields and
	/// passes OnAdCallback as the result handler and SetLoading as the second callback.
	/// </summary>
	public void ShowRewardedVideoAd()
	{
		//무료코인버튼클릭시
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			PopupDialogController.Create (StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"),  PopupType.MB_OK, null ); 
			return;
		}

		//광고 실행여부 판독
		if ( !isPossibleShowRewardVideo ) {
			return;
		}

		loadingTopPanel.SetActive(true);

		isRewardAdsSuccess = false;
		rewardVideoPrice = 0;

		AdMobMediationManager.Instance.ShowRewardBasedVideo(OnAdCallback, SetLoading);
	}
	
	/// <summary>
	/// Rewarded pays rewardVideoPrice in cash. Closed pays nothing and hides the loading panel. Any
	/// other result pays rewardVideoFailPrice in gold, and both paying cases continue in
	/// AddRewardAds.
	/// </summary>
	public void OnAdCallback (AdMobMediationManager.AdsResult adResult, string msg)
	{
		if ( adResult == AdMobMediationManager.AdsResult.Rewarded ) {
			isRewardAdsSuccess = true;
			rewardVideoPrice = GameDataBase.GetInstance().rewardVideoPrice;

			StartCoroutine(AddRewardAds());
		} else if (adResult == AdMobMediationManager.AdsResult.Closed) {
			isRewardAdsSuccess = false;
			rewardVideoPrice = 0;
			loadingTopPanel.SetActive (false);
		} else {
			isRewardAdsSuccess = false;
			rewardVideoPrice = GameDataBase.GetInstance().rewardVideoFailPrice;

			StartCoroutine(AddRewardAds());
		}

		RewardAdsEndBGMCheck();
	}
	
	/// <summary>
	/// After a 0.5 s wait, the cooldown restarts from the current UTC time for both success and
	/// failure, so FixedUpdate resumes counting down. Closed never reaches this, so closing the ad
	/// leaves the button available.
	/// </summary>
	public IEnumerator AddRewardAds()
	{
		yield return new WaitForSeconds (0.5f);

		isPossibleShowRewardVideo = false;
		
		Common.mainUserInfo.SetShowRewardVideoTime (System.DateTime.UtcNow);
		FacebookManager.Instance.LogAppEventADRewardFirstClear ();

		// Success adds cash and logs a "Dia" event. A failure with a positive amount adds gold and
		// logs a "Coin" event.
		if ( isRewardAdsSuccess ) {
			//성공
			Common.mainUserInfo.SetUserCash (rewardVideoPrice, "ShowRewardVideoCash");
			FacebookManager.Instance.LogAppEvent ("AD_Reward" , "Free Reward" , "Dia " + rewardVideoPrice.ToString(), isRewardAdsSuccess);
		} else if (!isRewardAdsSuccess && rewardVideoPrice > 0) {
			Common.mainUserInfo.SetUserGold (rewardVideoPrice, "ShowRewardVideoFailCoin");
			FacebookManager.Instance.LogAppEvent ("AD_Reward" , "Free Reward" , "Coin " + rewardVideoPrice.ToString(), isRewardAdsSuccess);
		}

		UpdateUserInfo ();

		// Without a game-service connection the result popup appears at once. With one, the data
		// is saved to the cloud first, and RewardAdsEndCloudSave shows the popup with the save
		// result appended.
		if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED) {
			loadingTopPanel.SetActive (false);

			if (isRewardAdsSuccess) {
				PopupDialogController.Create (StringDatabase.GetString ("UI_AdRewardSuccessTitle"), string.Format (StringDatabase.GetString ("UI_AdRewardSuccessCashDesc"), FMUtil.FormatComma(rewardVideoPrice)), PopupType.MB_OK);
			} else if (!isRewardAdsSuccess && rewardVideoPrice > 0) {
				PopupDialogController.Create (StringDatabase.GetString ("UI_VideoAdFailTitle"), string.Format (StringDatabase.GetString ("UI_VideoAdFailDesc"), FMUtil.FormatComma(rewardVideoPrice)), PopupType.MB_OK);
			}
		} else {
			//클라우드세이브가 준비되었으면
			GameCloudSaveManager.Instance.SaveToCloud (gameObject, "RewardAdsEndCloudSave", true);
		}
	}

	/// <summary>
	/// Reached only from AddRewardAds, so the else branch is the gold-paying failure case.
	/// </summary>
	public void RewardAdsEndCloudSave (string endCloudSaveResultDesc)
	{
		loadingTopPanel.SetActive (false);
		
		if (isRewardAdsSuccess) {
			PopupDialogController.Create (StringDatabase.GetString ("UI_AdRewardSuccessTitle"), string.Format (StringDatabase.GetString ("UI_AdRewardSuccessCashDesc"), FMUtil.FormatComma(rewardVideoPrice)) + " \n" + endCloudSaveResultDesc, PopupType.MB_OK);
		} else {
			PopupDialogController.Create (StringDatabase.GetString ("UI_VideoAdFailTitle"), string.Format (StringDatabase.GetString ("UI_VideoAdFailDesc"), FMUtil.FormatComma(rewardVideoPrice)) + " \n" + endCloudSaveResultDesc, PopupType.MB_OK);
		}
	}

	/// <summary>
	/// Offline, it shows an error. Otherwise a confirmation popup calls StartGameCloudSave by name
	/// when OK is pressed.
	/// </summary>
	public void OnGameCloudSave() {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			PopupDialogController.Create (StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"),  PopupType.MB_OK, null ); 
			return;
		}

		PopupDialogController.Create (StringDatabase.GetString("UI_CloudGameSaveTitle"), StringDatabase.GetString("UI_CloudGameSaveDesc"), 
			PopupType.MB_OKCancle, gameObject, "StartGameCloudSave");
	}

	/// <summary>
	/// The loading panel is shown here, and SetLoading, given as the save callback, hides it again.
	/// </summary>
	public void StartGameCloudSave() {
		loadingTopPanel.SetActive (true);

		GameCloudSaveManager.Instance.SaveToCloud (gameObject, "SetLoading", false);
	}

	/// <summary>
	/// This toggles rather than hides: each call flips the loading panel, so it must be called
	/// exactly once for each time the panel is shown.
	/// </summary>
	public void SetLoading() {
		if (loadingTopPanel.gameObject.activeInHierarchy) {
			loadingTopPanel.SetActive (false);
		} else {
			loadingTopPanel.SetActive (true);
		}
	}

	public void RewardAdsEndBGMCheck()
	{
	}
	#endregion

	#region Setting Listener
	public void OnClickSetting()
	{	
		settingContainer.Initialize (loadingTopPanel);
	}
	#endregion

	#region More Games Listener
	/// <summary>
	/// On a first play, or when ReviewPopupShowCount is 0 or less, no promotion is shown and the ad
	/// banner is set up directly. If there are no more-game packages, or isFirstShowMoreGame is
	/// already true, the cross-promotion banner is tried. Otherwise the cross-promotion data is
	/// discarded and the more-game list opens, calling OnCloseMoreGame by name when it is closed.
	/// </summary>
	public void CheckFirstShowMoreGame ()
	{
		if (Prefs.GetBoolean (PrefsKeys.isFirstPlay, true) || Prefs.GetInt (PrefsKeys.ReviewPopupShowCount, 0) <= 0) {//첫 플레이 또는 삭제고객의 무한팝업을 방지 하기 위한 것.
			GameManager.Instance.isFirstShowMoreGame = true;
			OnClickCrossPromotionBannerClose();
		} else {
			if (MoreGameManager.Instance.moreGamePackages.Count <= 0 || GameManager.Instance.isFirstShowMoreGame) {
				GameManager.Instance.isFirstShowMoreGame = true;
				CrossPromotionBanner();
				
			} else {
				GameManager.Instance.crossPromotionBannerShowed = true;
				GameManager.Instance.crossPromotionBannerImage_url = string.Empty;
				GameManager.Instance.crossPromotionBannerImage = null;
				GameManager.Instance.crossPromotionBannerLink_url = string.Empty;
				
				GameManager.Instance.isFirstShowMoreGame = true;
				
				GameObject centerAnchor = transform.Find ("CenterAnchor").gameObject;
				// The prefab is created under CenterAnchor and reset to unit scale and zero local
				// position, so it sits centered on that anchor.
				GameObject moreGameContainerObj = Instantiate (Common.ResourceLoad ("Prefabs/UI/MoreGameContainer", FileType.prefab, true), Vector3.zero, Quaternion.identity, centerAnchor.transform) as GameObject;
				moreGameContainerObj.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				moreGameContainerObj.transform.localPosition = Vector3.zero;
				moreGameContainerObj.GetComponent<MoreGameContainer>().SetMoreGame(gameObject, "OnCloseMoreGame");
			}
		}
	}
	
	/// <summary>
	/// Restores the ad banner, or the no-ad background, once the more-game list closes.
	/// </summary>
	public void OnCloseMoreGame()
	{
		GameManager.Instance.isFirstShowMoreGame = true;
		//크로스배너종료시 배너 광고 표시 - 삭제 유저 읽기
		if (!Common.mainUserInfo.isNoAdPurchased) {
			noAdBannerBG.SetActive (false);	
			AdMobMediationManager.Instance.LoadBanner ();	
		} else {
			noAdBannerBG.SetActive (true);
		}
	}
	
	public void OnClickMoreGame()
	{
		
		loadingTopPanel.SetActive(true);
		StartCoroutine(MoreGame());
	}
	
	/// <summary>
	/// Waits for MoreGameManager.Initialize to finish. With no packages it calls
	/// PlatformToolsManager.OpenMoregame; otherwise it removes the ad banner and shows the same
	/// container used in CheckFirstShowMoreGame.
	/// </summary>
	public IEnumerator MoreGame( )
	{
		yield return StartCoroutine(MoreGameManager.Instance.Initialize());
		loadingTopPanel.SetActive(false);
		if (MoreGameManager.Instance.moreGamePackages.Count <= 0) {
			PlatformToolsManager.Instance.OpenMoregame();
		} else {
			//MoreGame 진입 시 배너 광고 제거 - 삭제 유저 읽기
			AdMobMediationManager.Instance.DestroyBanner();
			
			GameObject centerAnchor = transform.Find ("CenterAnchor").gameObject;
			GameObject moreGameContainerObj = Instantiate (Common.ResourceLoad ("Prefabs/UI/MoreGameContainer", FileType.prefab, true), Vector3.zero, Quaternion.identity, centerAnchor.transform) as GameObject;
			moreGameContainerObj.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			moreGameContainerObj.transform.localPosition = Vector3.zero;
			moreGameContainerObj.GetComponent<MoreGameContainer>().SetMoreGame(gameObject, "OnCloseMoreGame");
		}
	}
	#endregion

	/// <summary>
	/// ProcessThread.Dispose releases only the managed wrapper objects. Kill then ends the current
	/// process, and Application.Quit follows.
	/// </summary>
	private void OnConfirmApplicationQuit ()
	{
		//MoreGame Task Close 방지
		foreach (ProcessThread thread in Process.GetCurrentProcess().Threads) {
			thread.Dispose ();
		}
		Process.GetCurrentProcess ().Kill ();
		Application.Quit ();
	}

	/// <summary>
	/// Callback for the interstitial close; it hides the loading panel shown before the ad.
	/// </summary>
	public void CloseInterstitial()
	{
		loadingTopPanel.SetActive (false);
	}

	/// <summary>
	/// The weapon, survivor and store menus each unlock once currentStageIndex reaches their
	/// GameDataBase threshold. For example, with a threshold of 5 and an index of 4, the lock stays
	/// and its label reads the UI_Stage text followed by " 5".
	/// </summary>
	private void CheckButtomMenuUnLock ()	
	{
		if (Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().weaponMenuUnLockStageIndex) {
			lockMenuWeapon.SetActive(false);
		} else {
			lockMenuWeapon.SetActive(true);
			lockMenuWeapon.transform.Find ("UnLockStageLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_Stage") + " " + GameDataBase.GetInstance().weaponMenuUnLockStageIndex;
		}

		if (Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().survivorMenuUnLockStageIndex) {
			lockMenuSurvivor.SetActive(false);
		} else {
			lockMenuSurvivor.SetActive(true);
			lockMenuSurvivor.transform.Find ("UnLockStageLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_Stage") + " " + GameDataBase.GetInstance().survivorMenuUnLockStageIndex;
		}

		if (Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().shopMenuUnLockStageIndex) {
			lockMenuStore.SetActive(false);
		} else {
			lockMenuStore.SetActive(true);
			lockMenuStore.transform.Find ("UnLockStageLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_Stage") + " " + GameDataBase.GetInstance().shopMenuUnLockStageIndex;
		}
	}
}
