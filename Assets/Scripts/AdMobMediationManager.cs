/*
 * Shows banner, interstitial and rewarded video ads through the Google Mobile Ads Unity API,
 * behind a singleton that is found or created on first use and kept across scene loads. Initialize
 * must run before any rewarded call, because it reads the ad unit IDs from GameDataBase, starts
 * the SDK and attaches the rewarded handlers to the SDK's shared rewarded video object. Rewarded
 * shows store resultCallback and closeCallback, and interstitial shows store closeCallback in the
 * same field. Each stored callback is cleared after it fires. Interstitials are loaded ahead of
 * use, tracked by the isLoadedInterstitial and isInterstitialLoading flags. A show mutes BGM and
 * SFX, and the close path restores them half a second later and then requests the next
 * interstitial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobMediationManager : MonoBehaviour
{
    /// <summary>
    /// Outcome passed to the rewarded resultCallback: LoadFail when the video is not ready within
    /// the wait, Rewarded when the SDK grants the reward, and Closed when the video closes before
    /// any result was reported.
    /// </summary>
    public enum AdsResult
    {
        LoadFail = 0,
        Rewarded = 1,
        Closed = 2
    }

    private string bannerId = string.Empty;

    private static AdMobMediationManager _instance = null;

    /// <summary>
    /// Uses an existing component in the scene if there is one. Otherwise it creates a new
    /// GameObject with this component and marks it DontDestroyOnLoad, so later calls return the
    /// same instance.
    /// </summary>
    public static AdMobMediationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AdMobMediationManager>();
                if (_instance == null)
                {
                    GameObject go = new GameObject("AdMobMediationManager");
                    _instance = go.AddComponent(typeof(AdMobMediationManager)) as AdMobMediationManager;
                    DontDestroyOnLoad(go);
                }
            }

            return _instance;
        }
    } 

    #region StansAsset_Variables

    // StansAsset 배너 크기, 초기화 변수
    private int stansAssetBaanerId;
    private bool isShowStansAssetBaaner = false;

    #endregion

    #region MopubVariables

    // MoPub 광고 전면/비디오 초기화 변수
    private float timer = 0;
    /// <summary>
    /// Number of seconds StartShowAd polls for a loaded rewarded video before reporting LoadFail.
    /// </summary>
    private int waitingTime = 5;

    // MoPub Mediation Adapter 초기화 변수
    private bool isInitialized = false;

    /// <summary>
    /// Set by ShowRewardBasedVideo and invoked once with a result. Whichever handler reports first
    /// clears it together with closeCallback, so later rewarded events for the same show report
    /// nothing.
    /// </summary>
    private Action<AdMobMediationManager.AdsResult, string> resultCallback;
    /// <summary>
    /// Shared by the rewarded and interstitial paths, so starting one kind of show overwrites the
    /// other's pending callback. In the rewarded path it is invoked only when there is no network;
    /// otherwise it is just cleared.
    /// </summary>
    private Action closeCallback;

    // 전면 광고 변수
    public bool isPlayInterstitial = false;
    public bool isLoadedInterstitial = false;
    public bool isInterstitialLoading = false;

    /// <summary>
    /// IsPlayingBGM and IsPlayingSFX record whether each sound was on when an interstitial started,
    /// so that CloseInterstitial turns back on only what ShowInterstitial turned off.
    /// </summary>
    public bool IsPlayingBGM = false;
    public bool IsPlayingSFX = false;

    #endregion

    #region AdMob

    private GoogleMobileAds.Api.BannerView _SmallBannerView;
    private GoogleMobileAds.Api.InterstitialAd _Interstitial;
    private GoogleMobileAds.Api.RewardBasedVideoAd _RewardBasedVideo;

    // Here are your Ad Unit IDs.
    private string vidioAdLoadFailMsg = string.Empty;

    private string _appID = string.Empty;

    private string _strAdSmallBannerUnitID = string.Empty;
    private string _strAdMiddleBannerUnitID = string.Empty;

    private string _strAdInterstitialUnitID = string.Empty;

    private string _strAdRewardedUnitID = string.Empty;

    private bool isBannerShow = false;

    /// <summary>
    /// True from the moment a rewarded video is shown until it closes, and while true LoadRewarded
    /// makes no request.
    /// </summary>
    private bool isPlayReward = false;

    #endregion

    /// <summary>
    /// 광고 관련 초기화
    /// 
    /// Awake에 생성안해주면 초기화 아니함
    /// </summary>
    public void Initialize()
    {
        // The timer and the wait are reset on every call, even when the SDK setup below is
        // skipped.
        timer = 0;
        waitingTime = 5;

        // Guards SDK initialization and handler subscription so that repeated Initialize calls do
        // not attach the rewarded handlers a second time.
        if (!isInitialized)
        {
            Debug.Log("INITIALIZING AD SYSTEM");

            isPlayReward = false;

            isInitialized = true;

            DontDestroyOnLoad(this.gameObject);

            _appID = "YOUR_ADMOB_APP_ID";
            
            _strAdSmallBannerUnitID = GameDataBase.GetInstance().admob_Android_Banner;
            _strAdMiddleBannerUnitID = string.Empty;

            _strAdInterstitialUnitID = GameDataBase.GetInstance().admob_Android_Interstitial;
            _strAdRewardedUnitID = GameDataBase.GetInstance().admob_Android_Reward;

            GoogleMobileAds.Api.MobileAds.Initialize(_appID);

            // Get singleton reward based video ad reference.
            this._RewardBasedVideo = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;

            // RewardBasedVideo AD EVENTS
            this._RewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
            this._RewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
            this._RewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
            this._RewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
            this._RewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
            this._RewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
            this._RewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;
        }

        // Runs on every Initialize call, so calling Initialize again also retries the rewarded
        // load.
        LoadRewarded();

        // Clearing this lets the next LoadBanner create a banner again.
        isBannerShow = false;
    }

    /// <summary>
    /// 광고 요청 생성
    /// </summary>
    /// <returns></returns>
    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().Build();
    }

    public void CheckLoadReward()
    {
        // _RewardBasedVideo is assigned only in Initialize. No request is made when offline or
        // when a video is already loaded.
        if (Application.internetReachability == NetworkReachability.NotReachable || _RewardBasedVideo.IsLoaded())
            return;
        
        LoadRewarded();

        Debug.Log("Check Load Reward!");
    }

    public void LoadRewarded()
    {
        // Blocks a new load while a video is playing. The close handler clears isPlayReward and
        // then reloads after one second.
        if (Application.internetReachability == NetworkReachability.NotReachable
            || isPlayReward)
            return;

        AdRequest request = new AdRequest.Builder().Build();

        this._RewardBasedVideo.LoadAd(request, this._strAdRewardedUnitID);

        Debug.Log("REQUEST REWARDED!");
    }

    /// <summary>
    /// 보상형 광고 요청
    /// 
    /// resultCallback : 결과
    /// closeCallback : 닫았을시
    /// </summary>
    public void ShowRewardBasedVideo(Action<AdMobMediationManager.AdsResult, string> resultCallback, Action closeCallback)
    {
        // When offline the caller is released straight away through closeCallback, and no
        // resultCallback is stored or invoked.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            closeCallback();
            return;
        }              

        this.resultCallback = resultCallback;
        this.closeCallback = closeCallback;

        // Showing waits in a coroutine, because the video may still be loading when the request
        // arrives.
        StartCoroutine(StartShowAd());
    }

    /// <summary>
    /// Polls once per frame for up to waitingTime seconds (5 from Initialize) for the video to
    /// finish loading. Each show starts its wait from 0.
    /// </summary>
    public IEnumerator StartShowAd()
    {
        timer = 0;
        while (!_RewardBasedVideo.IsLoaded())
        {
            // Time.deltaTime is added once per frame, so at 60 fps (about 0.0167 s per frame) the
            // 5-second limit is passed after roughly 300 frames.
            timer += Time.deltaTime;

            if (timer > waitingTime)
            {
                // Reporting here clears resultCallback, so the null check in the else branch below
                // skips a second LoadFail, and only the reload runs.
                OnVideoAdFailedToLoad();
                timer = 0;
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        if (_RewardBasedVideo.IsLoaded())
        {
            // Set before Show so that LoadRewarded cannot start a new request during playback.
            isPlayReward = true;
            _RewardBasedVideo.Show();
            print("Reward based video ad is ready.");
        }
        else
        {
            if (resultCallback != null)
            {
                OnVideoAdFailedToLoad();
            }

            LoadRewarded();
            Debug.Log("Reward based video ad is not ready yet Reload Start");
        }
    }

    public void OnVideoAdFailedToLoad()
    {
        // Reports LoadFail and then clears both callbacks, so a later Closed or Rewarded event for
        // this show reports nothing.
        resultCallback(AdMobMediationManager.AdsResult.LoadFail, string.Empty);
        resultCallback = null;
        closeCallback = null;
    }

    #region Interstitial

    /// <summary>
    /// 전면 광고 로드
    /// </summary>
    public void LoadInterstitial()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        // Players who bought ad removal never request interstitials.
        if (Common.mainUserInfo.isNoAdPurchased)
            return;

        // 로드되었거나 로드 중일때 취소
        if (isLoadedInterstitial || isInterstitialLoading)
            return;

        isLoadedInterstitial = false;
        // Set before the request, so repeated calls return at the guard above until the loaded or
        // failed handler clears it.
        isInterstitialLoading = true;

        // Each load builds a new ad object and destroys the previous one. The handlers attached
        // below are removed in the loaded or failed handler.
        if (this._Interstitial != null)
            this._Interstitial.Destroy();
        this._Interstitial = null;
        this._Interstitial = new InterstitialAd(_strAdInterstitialUnitID);


        this._Interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        this._Interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;

        this._Interstitial.LoadAd(CreateAdRequest());

        Debug.Log("Request Interstitial.");
    }

    /// <summary>
    /// 전면 광고 출력
    /// </summary>
    /// <returns></returns>
    public void ShowInterstitial(Action closeCallback)
    {
        // Set first because OnCloseInterstitial returns early unless this is true. The offline and
        // ad-free exits below still need to run the close path and deliver closeCallback.
        isPlayInterstitial = true;

        this.closeCallback = closeCallback;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnCloseInterstitial();
            return;
        }

        if(Common.mainUserInfo.isNoAdPurchased)
        {
            OnCloseInterstitial();
            return;
        }

        // The SDK close event drives the same OnCloseInterstitial path as the early exits.
        // OnCloseInterstitial unsubscribes again, so repeated shows do not stack handlers.
        if(this._Interstitial != null)
            this._Interstitial.OnAdClosed += this.OnCloseInterstitial;

        // In normal play mode, each show attempt resets the game's interstitial counter, including
        // attempts that fail below.
        if (GameManager.Instance.gamePlayMode == GamePlayMode.GPM_NORAMAL)
            GameManager.Instance.showedInterstitialAdCount = 0;

        IsPlayingBGM = false;
        IsPlayingSFX = false;

        // BGM state comes from the sound manager, but SFX state comes from the saved setting,
        // defaulting to on.
        IsPlayingBGM = SoundManager.Instance.IsPlayBGM();
        IsPlayingSFX = Prefs.GetBoolean(PrefsKeys.SettingSFX, true);

        // 광고 출력시 BGM,SFX 끄기
        if (IsPlayingBGM)
            SoundManager.Instance.SetEnableBGM(false);
        if (IsPlayingSFX)
            SoundManager.Instance.SetEnableSFX(false);

        // 광고 로드 실패
        if (!isLoadedInterstitial || Application.internetReachability == NetworkReachability.NotReachable || !_Interstitial.IsLoaded())
        {
            OnCloseInterstitial();
            return;
            
        }

        this._Interstitial.Show();
    }

    /// <summary>
    /// The default parameters let it be called directly and also be attached as the SDK's
    /// OnAdClosed handler.
    /// </summary>
    public void OnCloseInterstitial(object sender = null, EventArgs args = null)
    {
        // 아무켄 호출 방지
        if (!isPlayInterstitial)
            return;

        print("OnCloseInterstitial");

        // Clearing this makes the LoadInterstitial at the end of CloseInterstitial pass its guard
        // and request a new ad.
        isLoadedInterstitial = false;

        // 광고 닫음
        if (this._Interstitial != null)
            this._Interstitial.OnAdClosed -= this.OnCloseInterstitial;

        StartCoroutine(CloseInterstitial());
    }

    public IEnumerator CloseInterstitial()
    {
        print("CloseInterstitial");

        // Waits half a second after close before restoring audio and calling back.
        yield return new WaitForSeconds(0.5f);

        if (IsPlayingBGM)
            SoundManager.Instance.SetEnableBGM(Prefs.GetBoolean(PrefsKeys.SettingBGM, true));
        if (IsPlayingSFX)
            SoundManager.Instance.SetEnableSFX(Prefs.GetBoolean(PrefsKeys.SettingSFX, true));

        IsPlayingBGM = false;
        IsPlayingSFX = false;

        if(closeCallback != null)
        {
            closeCallback();
            closeCallback = null;
        }

        // Cleared only after the callback, so a close event arriving during the half-second wait
        // returns early in OnCloseInterstitial.
        isPlayInterstitial = false;
        // Preloads the next interstitial, which is skipped when offline or when ads were removed.
        LoadInterstitial();
    }
    #endregion

    #region Small Banner

    /// <summary>
    /// 배너 로드
    /// </summary>
    public void LoadBanner()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        if (Common.mainUserInfo.isNoAdPurchased)
            return;

        // Prevents a second BannerView while one exists. HideBanner leaves this true, so
        // LoadBanner after a hide does nothing until DestroyBanner or Initialize clears it.
        if (isBannerShow)
            return;

        this._SmallBannerView = new BannerView(_strAdSmallBannerUnitID, AdSize.Banner, AdPosition.Top);

        this._SmallBannerView.OnAdLoaded += this.HandleAdLoaded;
        this._SmallBannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        this._SmallBannerView.OnAdOpening += this.HandleAdOpened;
        this._SmallBannerView.OnAdClosed += this.HandleAdClosed;
        this._SmallBannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;

        this._SmallBannerView.LoadAd(CreateAdRequest());
        isBannerShow = true;

        Debug.Log("Request Small Banner.");
    }    

    // 스마트픽셀 사이즈 픽셀 계산 방식
    // 원본은 dpi 기준이지만 얘가 최신이라 이렇게 함
    private int CalculateBannerHeight()
    {
        // The scale is dpi/160 rounded. At 480 dpi the scale is 3, so a 1920-pixel-high screen is
        // above 400×3=1200 and at or below 720×3=2160, which gives 50×3=150. Below 80 dpi the
        // scale rounds to 0 and the result is 0.
        if (Screen.height <= 400 * Mathf.RoundToInt(Screen.dpi / 160f))
        {
            return 32 * Mathf.RoundToInt(Screen.dpi / 160f);
        }
        else if (Screen.height <= 720 * Mathf.RoundToInt(Screen.dpi / 160f))
        {
            return 50 * Mathf.RoundToInt(Screen.dpi / 160f);
        }

        return 90 * Mathf.RoundToInt(Screen.dpi / 160f);
    }

    /// <summary>
    /// 배너 숨기기
    /// </summary>
    public void HideBanner()
    {
        if (_SmallBannerView != null)
            _SmallBannerView.Hide();

        Debug.Log("Hide Banner.");
    }

    /// <summary>
    /// 배너 없애기
    /// </summary>
    public void DestroyBanner()
    {
        // Also destroys the interstitial object along with the banner, and clears its flags so the
        // next LoadInterstitial requests a new one.
        if (_SmallBannerView != null)
            _SmallBannerView.Destroy();

        if (_Interstitial != null)
            _Interstitial.Destroy();
        _Interstitial = null;
        isLoadedInterstitial = false;
        isInterstitialLoading = false;

        // Lets the next LoadBanner create a new banner view.
        isBannerShow = false;
        Debug.Log("Destroy Banner.");
    }

    #endregion


    #region RewardBased VIDEO AD CALLBACKS
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received " + args.ToString());
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
    }

    /// <summary>
    /// If the reward was already reported, resultCallback is null here and the caller sees only
    /// Rewarded. Otherwise closing without a reward reports Closed.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoClosed event received");

        // 외부 종료
        if (resultCallback != null)
        {
            resultCallback(AdsResult.Closed, null);
            resultCallback = null;
            closeCallback = null;
        }

        // Cleared before RewardedDone runs, so the delayed LoadRewarded is not blocked.
        isPlayReward = false;

        StartCoroutine(RewardedDone());
    }

        /// <summary>
        /// Waits one second, then requests the next rewarded video.
        /// </summary>
        IEnumerator RewardedDone()
    {
        yield return new WaitForSeconds(1);

        LoadRewarded();
    }

    public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;

        

        // The close handler also starts RewardedDone, so a reward followed by a close schedules
        // two reload attempts. An attempt made while isPlayReward is still true returns without a
        // request.
        if (resultCallback != null)
        {
            resultCallback(AdsResult.Rewarded, null);
            resultCallback = null;
            closeCallback = null;

            StartCoroutine(RewardedDone());
        }

        print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    #endregion

    #region  INTERSTITIAL AD CALLBACKS
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        // Marks the interstitial ready for ShowInterstitial and removes the load handlers, so this
        // ad object reports its load only once.
        isLoadedInterstitial = true;
        isInterstitialLoading = false;

        // 이벤트 초기화
        this._Interstitial.OnAdLoaded -= this.HandleInterstitialLoaded;
        this._Interstitial.OnAdFailedToLoad -= this.HandleInterstitialFailedToLoad;

        print("HandleInterstitialLoaded event received : " + args.ToString());
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // Clearing both flags lets the next LoadInterstitial call retry with a new ad object.
        isLoadedInterstitial = false;
        isInterstitialLoading = false;

        // 이벤트 초기화
        this._Interstitial.OnAdLoaded -= this.HandleInterstitialLoaded;
        this._Interstitial.OnAdFailedToLoad -= this.HandleInterstitialFailedToLoad;

        print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("HandleInterstitialOpened event received : " + args.ToString());
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("HandleInterstitialClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
    }
    #endregion

    #region NativeExpress AD CALLBACKS    
    /// <summary>
    /// Each handler in this region only logs the event.
    /// </summary>
    public void HandleNativeExpressAdLoaded(object sender, EventArgs args)
    {
        print("HandleNativeExpressAdAdLoaded event received");
    }

    public void HandleNativeExpresseAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleNativeExpressAdFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleNativeExpressAdOpened(object sender, EventArgs args)
    {
        print("HandleNativeExpressAdAdOpened event received");
    }

    public void HandleNativeExpressAdClosed(object sender, EventArgs args)
    {
        print("HandleNativeExpressAdAdClosed event received");
    }

    public void HandleNativeExpressAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleNativeExpressAdAdLeftApplication event received");
    }
    #endregion


    #region Banner Callback handlers

    /// <summary>
    /// The banner handlers attached in LoadBanner only log events and change no state.
    /// </summary>
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received : " + args.ToString());
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received : " + args.ToString());
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }
    #endregion
}
