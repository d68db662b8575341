/*
 * Runs the intro scene. Awake fits the UI to the screen shape and starts platform services, then
 * Start initializes prefs, login and localized strings and starts the splash coroutine.
 * StartLoading shows the intro group for two seconds, then the loading group, and can hold on a
 * consent dialog until the two toggles write the ApplyPrivate pref. OnCheckGDPR then either hands
 * off to the GDPR controller or calls OnAgreeGDPR directly, which starts the dot animation and
 * GameLoadingStart. GameLoadingStart works through data, store, ads, cross-promotion, user and
 * network setup with short waits, then loads the Lobby scene asynchronously and lets it activate
 * once loading reaches 0.9.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using LitJson;
using Assets.Scripts.Util;

/// <summary>
/// Every public reference below is used directly from Awake onward, so each must be assigned in the
/// Inspector.
/// </summary>
public class IntroLoading : MonoBehaviour
{
    public GameObject introUIGroup;
    public GameObject initLoadingUIGroup;
    public UILabel loadingLabel;
    public UILabel versionLabel;
    public UILabel loadingLabelDesc;
    public GameObject camera;
    public GameObject guiCamera;
    public GameObject applyTextDialog;
    public UIRoot uiRoot;
    public UIAnchor topAnchor;
    public UIAnchor topRightAnchor;
    public GameObject BG;
    public GameObject gameRatingTexture;
    public GDPRController gdprController;

    /// <summary>
    /// Consent toggle states. Both start false, and only OnApplyPrivateTop and OnApplyPrivateBottom
    /// change them.
    /// </summary>
    private bool isTopEnable;
    private bool isBottomEnable;
    /// <summary>
    /// Checkmark objects that are shown while the matching toggle is on.
    /// </summary>
    public GameObject topSelected;
    public GameObject bottomSelected;

    /// <summary>
    /// Runs before Start, so the layout and the platform and Facebook singletons are ready before
    /// prefs and login initialize.
    /// </summary>
    void Awake()
    {
        gameRatingTexture.SetActive(false);
        Input.multiTouchEnabled = true;
        PlatformToolsManager.Instance.Initialize();
        FacebookManager.Instance.Initialize();
        // There are three layout cases. For example, a 1080x2160 screen gives 2160/1080 = 2.0,
        // which is greater than 1.7778, so the UI fits to width and the background is scaled to
        // 1.2. A 1080x1920 screen gives exactly 1.7778, which is not greater, so it fits to
        // height.
        if (PlatformToolsManager.Instance.isiPhoneXDevice)
        {
            uiRoot.fitWidth = true;
            uiRoot.fitHeight = false;
            // Only in the notched-device case are the top anchors moved down by 100 pixels.
            topAnchor.pixelOffset = new Vector2(0, -100);
            topRightAnchor.pixelOffset = new Vector2(0, -100);
            BG.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else if((float)Screen.height / Screen.width > 1.7777778f)
        {            
            uiRoot.fitWidth = true;
            uiRoot.fitHeight = false;
            BG.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else
        {
            uiRoot.fitWidth = false;
            uiRoot.fitHeight = true;
        }
        // OnCheckGDPR later reads the is_GDPR_EU_Country pref and treats a missing value as true.
        Common.GetGDPRCountryCode();        
        // Both groups start hidden, and StartLoading reveals them one after the other.
        introUIGroup.SetActive(false);
        initLoadingUIGroup.SetActive(false);
        // vSync is turned off because Unity ignores targetFrameRate while vSyncCount is nonzero.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 35;
        Debug.Log(PlatformToolsManager.Instance.clientVersion + " " +PlatformToolsManager.Instance.clientVersionCode);
        versionLabel.text = "VER." + PlatformToolsManager.Instance.clientVersion +" " + PlatformToolsManager.Instance.clientVersionCode;
    }

    // Use this for initialization
    public void Start()
    {
        
        // Prefs must be ready before StartLoading reads ApplyPrivate and the GDPR flag. The string
        // database must be loaded before LoadingText and GameLoadingStart fetch strings.
        Prefs.Initialize();
        LoginManager.Instance.Initialize();
        LocalStringDatabase.Initialize(Common.GetSystemLanguage());
        ShowSplash();
    }

    /// <summary>
    /// Flips the top toggle. The pref is written only when a click leaves both toggles on, and
    /// turning one off later does not clear it, so the wait in StartLoading ends the first time
    /// both are on together.
    /// </summary>
    public void OnApplyPrivateTop()
    {
        isTopEnable = !isTopEnable;
        topSelected.SetActive(isTopEnable);
        if(isBottomEnable && isTopEnable)
        {
            Prefs.SetBoolean(PrefsKeys.ApplyPrivate, true);
        }
    }

    /// <summary>
    /// Same as OnApplyPrivateTop but for the bottom toggle. Whichever click completes the pair
    /// writes the pref, so click order does not matter.
    /// </summary>
    public void OnApplyPrivateBottom()
    {
        isBottomEnable = !isBottomEnable;
        bottomSelected.SetActive(isBottomEnable);
        if (isBottomEnable && isTopEnable)
        {
            Prefs.SetBoolean(PrefsKeys.ApplyPrivate, true);
        }
    }

    public void OnCheckGDPR()
    {
        // A missing pref counts as an EU country, so consent is asked unless false was stored. The
        // controller receives OnAgreeGDPR as its callback, while the other branch clears the flag
        // and calls it directly.
        if(Prefs.GetBoolean(PrefsKeys.is_GDPR_EU_Country, true))
        {
            StartCoroutine(gdprController.Initialize(OnAgreeGDPR, true));
        }
        else
        {
            Common.isGDPRCountry = false;
            OnAgreeGDPR();
        }
    }

    /// <summary>
    /// Starts both loading coroutines. Both run until the scene changes, so calling this a second
    /// time would run duplicates side by side.
    /// </summary>
    public void OnAgreeGDPR()
    {
        StartCoroutine(LoadingText());
        StartCoroutine(GameLoadingStart());
    }

    public IEnumerator StartLoading()
    {
        // The intro art stays up for two seconds, then the loading group takes over. The rating
        // image is shown only when the system language is Korean.
        introUIGroup.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        introUIGroup.SetActive(false);
        initLoadingUIGroup.SetActive(true);
        if (Common.GetSystemLanguage() == LanguageType.Korean)
        {
            gameRatingTexture.SetActive(true);
        }
        else
        {
            gameRatingTexture.SetActive(false);
        }

        // When the ads-based device language is "kr" and consent is not yet stored, the dialog
        // stays up and the pref is polled once per frame. The coroutine continues only after both
        // toggles have been set.
        if ("kr" == Common.GetDeviceLangByAds() && !Prefs.GetBoolean(PrefsKeys.ApplyPrivate, false))
        {
            applyTextDialog.SetActive(true);
            while (!Prefs.GetBoolean(PrefsKeys.ApplyPrivate, false))
            {
                yield return null;
            }
        }
        
        // This runs on both paths, so the dialog ends up hidden whether or not it was shown.
        applyTextDialog.SetActive(false);
        OnCheckGDPR();
        yield return null;
    }

    public void EndLoginCheck()
    {
    }

    /// <summary>
    /// Fetches the promotion list as JSON and keeps one banner image URL and store link from it,
    /// then downloads that image. Each loop pass overwrites the same two fields, so the last entry
    /// in notilist is the one kept.
    /// </summary>
    IEnumerator CheckCrossPromotion()
    {
        Debug.Log("Banner URL : " + GameDataBase.GetInstance().crossPromotionURL);

        using (WWW serverLW2Download = new WWW(GameDataBase.GetInstance().crossPromotionURL))
        {
            yield return serverLW2Download;

            // On a network error, or on JSON that throws, the banner fields keep whatever they
            // already held and loading goes on.
            if (string.IsNullOrEmpty(serverLW2Download.error))
            {
                // A malformed answer leaves the banner fields as they were, and loading goes on.
                try
                {
                    JsonData customInfo = JsonMapper.ToObject(serverLW2Download.text);

                    if (FMUtil.JsonDataContainsKey(customInfo, "notilistcnt") == true)
                    {
                        // notilistcnt only gates the loop, and the number of passes comes from the
                        // notilist array itself. A count of zero skips the loop.
                        if ((int)customInfo["notilistcnt"] > 0)
                        {
                            for (int i = 0; i < customInfo["notilist"].Count; i++)
                            {
                                string packageName = (string)customInfo["notilist"][i]["id"];
                                // The image URL is the entry's url with ".png" appended, and the
                                // link is built from the entry's id.
                                GameManager.Instance.crossPromotionBannerImage_url = (string)customInfo["notilist"][i]["url"] + ".png";
                                GameManager.Instance.crossPromotionBannerLink_url = "market://details?id=" + packageName;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            serverLW2Download.Dispose();
        }

        Debug.Log("Banner URL : " + GameManager.Instance.crossPromotionBannerImage_url);
        // An empty image URL means there is nothing to show, so crossPromotionBannerShowed is set
        // true. Otherwise it is reset to false and the texture is downloaded. A failed download
        // leaves crossPromotionBannerImage unchanged while showed stays false.
        if (GameManager.Instance.crossPromotionBannerImage_url != string.Empty)
        {
            GameManager.Instance.crossPromotionBannerShowed = false;
            WWW downloadWWW = new WWW(GameManager.Instance.crossPromotionBannerImage_url);
            yield return downloadWWW;

            if (string.IsNullOrEmpty(downloadWWW.error) && downloadWWW.texture != null)
            {
                GameManager.Instance.crossPromotionBannerImage = downloadWWW.texture;
            }

            downloadWWW.Dispose();
            downloadWWW = null;
        }
        else
        {
            GameManager.Instance.crossPromotionBannerShowed = true;
        }
        yield return null;
    }


    /// <summary>
    /// Each stage sets the description label before its work, so the label names the stage in
    /// progress. The half-second waits keep some labels on screen at least that long.
    /// </summary>
    IEnumerator GameLoadingStart()
    {
        //BGM 로딩 초기화
        SoundManager.Instance.InitializeBGM();

        if (!SoundManager.Instance.IsPlayBGM())
        {
            SoundManager.Instance.PlayBGM(BGMSound.bgm_mainlobby);
        }
        loadingLabelDesc.text = LocalStringDatabase.GetString("Intro_Loading2");
        // LoadData has to come before InAppItemIDInitialize, which reads shopDatase and
        // packageDatase from the same GameDataBase.
        GameDataBase.GetInstance().LoadData();
        InAppItemIDInitialize();

        loadingLabelDesc.text = LocalStringDatabase.GetString("Intro_Loading3");
        AdMobMediationManager.Instance.Initialize();

        loadingLabelDesc.text = LocalStringDatabase.GetString("Intro_Loading4");
        yield return StartCoroutine(MoreGameManager.Instance.Initialize());
        yield return new WaitForSeconds(0.5f);
        // CheckCrossPromotion reads crossPromotionURL from GameDataBase, so it runs after
        // LoadData.
        yield return StartCoroutine(CheckCrossPromotion());
        yield return new WaitForSeconds(0.5f);
        loadingLabelDesc.text = LocalStringDatabase.GetString("Intro_Loading5");
        // A new UserInfo replaces any earlier one. Its countryCode is filled in further down,
        // after GetCountryCode and a half-second wait.
        Common.mainUserInfo = new UserInfo();
        Common.mainUserInfo.LoadData();

        yield return new WaitForSeconds(0.5f);
        loadingLabelDesc.text = LocalStringDatabase.GetString("Intro_Loading6");
        VelrovoIABManager.Instance.Initialize();
        yield return new WaitForSeconds(0.5f);
        Common.GetCountryCode();
        yield return new WaitForSeconds(0.5f);
        Common.mainUserInfo.countryCode = Common.userCountryCode;
        loadingLabelDesc.text = LocalStringDatabase.GetString("Intro_Loading7");
        for (int i = 0; i < 1; i++)
            Common.ResourceLoad("Prefabs/BulletHole/default_bullethole_" + i, FileType.prefab, true);


        loadingLabelDesc.text = LocalStringDatabase.GetString("Intro_Loading8");
        SoundManager.Instance.PreloadSFX("std_target_default");
        MultiAIManager.Instance.Initialize();
        NetworkManager.Instance.Init();

        FacebookManager.Instance.LogAppEvent("Load_OK", "Complete Loading", "", true);

        yield return new WaitForSeconds(0.5f);

        // Activation is held back, so Unity stops progress at 0.9 and isDone stays false until
        // activation is allowed.
        var asyncSceneOper = SceneManager.LoadSceneAsync("Lobby", LoadSceneMode.Single);
        asyncSceneOper.allowSceneActivation = false;

        while (!asyncSceneOper.isDone)
        {
            // The "#.#%" format turns a progress of 0.453 into 45.3%.
            loadingLabelDesc.text = string.Format(LocalStringDatabase.GetString("Intro_Loading9"), asyncSceneOper.progress.ToString("#.#%"));
            // Unity reports 0.9 while a held scene waits, so this is where activation is released.
            // After that isDone can become true and the Single-mode load replaces this scene.
            if (asyncSceneOper.progress == 0.9f)
            {
                loadingLabelDesc.text = LocalStringDatabase.GetString("Intro_Loading10");
                asyncSceneOper.allowSceneActivation = true;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Animates trailing dots. currentLoadingTime grows by twice the frame time, and dots are
    /// appended while i is less than the time mod 3. So a time of 0 gives no dot, 0.4 gives one,
    /// 1.2 gives two and 2.5 gives three, then it wraps back to none, repeating about every 1.5
    /// seconds. The coroutine never ends by itself.
    /// </summary>
    IEnumerator LoadingText()
    {
        float currentLoadingTime = 0.0f;
        while (true)
        {
            // The base text is reset every frame before the dots are added, so dots never pile up
            // across frames.
            loadingLabel.text = LocalStringDatabase.GetString("Intro_Loading1");

            for (int i = 0; i < currentLoadingTime % 3.0f; i++)
                loadingLabel.text += ".";

            yield return null;

            currentLoadingTime += (Time.deltaTime * 2.0f);
        }
    }

    /// <summary>
    /// Called from Start to begin the whole intro sequence.
    /// </summary>
    public void ShowSplash()
    {
        StartCoroutine(StartLoading());
    }

    /// <summary>
    /// Rebuilds both store product lists from the shop and package tables. Clearing first keeps
    /// repeated runs from adding duplicates. Rows whose itemId is "none" are skipped, localPrice is
    /// used as the display name, and only the iOS id is filled in.
    /// </summary>
    void InAppItemIDInitialize()
    {
        IOSNativeSettings.Instance.InAppProducts.Clear();
        UltimateMobileSettings.Instance.InAppProducts.Clear();

        for (int i = 0; i < GameDataBase.GetInstance().shopDatase.Count; i++)
        {
            if (GameDataBase.GetInstance().shopDatase[i].itemId != "none")
            {
                IOSProductTemplate iosProduct = new IOSProductTemplate();
                iosProduct.IsOpen = true;
                iosProduct.Id = GameDataBase.GetInstance().shopDatase[i].itemId;
                iosProduct.PriceTier = ISN_InAppPriceTier.Price_NONE;
                iosProduct.DisplayName = GameDataBase.GetInstance().shopDatase[i].localPrice;
                iosProduct.ProductType = ISN_InAppType.CONSUMABLE;
                IOSNativeSettings.Instance.InAppProducts.Add(iosProduct);

                UM_InAppProduct product = new UM_InAppProduct();
                product.IsOpen = true;
                product.id = GameDataBase.GetInstance().shopDatase[i].itemId;
                product.Type = UM_InAppType.CONSUMABLE;
                product.PriceTier = ISN_InAppPriceTier.Price_NONE;
                product.Texture = null;
                product.DisplayName = GameDataBase.GetInstance().shopDatase[i].localPrice;
                product.Description = string.Empty;
                product.IOSId = GameDataBase.GetInstance().shopDatase[i].itemId;
                product.AndroidId = string.Empty;
                product.WP8Id = string.Empty;
                product.AmazonId = string.Empty;            
                UltimateMobileSettings.Instance.AddProduct(product);
            }
        }

        for (int i = 0; i < GameDataBase.GetInstance().packageDatase.Count; i++)
        {
            if (GameDataBase.GetInstance().packageDatase[i].itemId != "none")
            {
                IOSProductTemplate iosProduct = new IOSProductTemplate();
                iosProduct.IsOpen = true;
                iosProduct.Id = GameDataBase.GetInstance().packageDatase[i].itemId;
                iosProduct.PriceTier = ISN_InAppPriceTier.Price_NONE;
                iosProduct.DisplayName = GameDataBase.GetInstance().packageDatase[i].localPrice;
                // Shop rows are always consumable, but a package is non-consumable when
                // isNonConsume is true, and the same choice is repeated for the second list.
                if (GameDataBase.GetInstance().packageDatase[i].isNonConsume == true)
                {
                    iosProduct.ProductType = ISN_InAppType.NON_CONSUMABLE;
                }
                else
                {
                    iosProduct.ProductType = ISN_InAppType.CONSUMABLE;
                }
                
                IOSNativeSettings.Instance.InAppProducts.Add(iosProduct);

                UM_InAppProduct product = new UM_InAppProduct();
                product.IsOpen = true;
                product.id = GameDataBase.GetInstance().packageDatase[i].itemId;
                if (GameDataBase.GetInstance().packageDatase[i].isNonConsume == true)
                {
                    product.Type = UM_InAppType.NON_CONSUMABLE;
                }
                else
                {
                    product.Type = UM_InAppType.CONSUMABLE;
                }
                
                product.PriceTier = ISN_InAppPriceTier.Price_NONE;
                product.Texture = null;
                product.DisplayName = GameDataBase.GetInstance().packageDatase[i].localPrice;
                product.Description = string.Empty;
                product.IOSId = GameDataBase.GetInstance().packageDatase[i].itemId;
                product.AndroidId = string.Empty;
                product.WP8Id = string.Empty;
                product.AmazonId = string.Empty;
                UltimateMobileSettings.Instance.AddProduct(product);
            }
        }
    }

    void Update()
    {
        // Escape (the Android back key) is handled only while the consent dialog is showing. An
        // open popup takes the key first. Otherwise a quit confirmation is created whose confirm
        // button calls OnConfirmApplicationQuit on this object by name.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (applyTextDialog.activeInHierarchy == true)
            {
                PopupDialogController dialog = FindObjectOfType<PopupDialogController>();
                if (dialog != null)
                {
                    dialog.AndroidBackKey();
                    return;
                }

                SoundManager.Instance.PlaySFX("sys_back_button", 0, false, false);
                PopupDialogController.Create(LocalStringDatabase.GetString("SYSTEM_MSG_ApplicationQuitTitle"),
                (LocalStringDatabase.GetString("SYSTEM_MSG_ApplicationQuitMsg")),
                PopupType.MB_OKCancle, gameObject, "OnConfirmApplicationQuit", string.Empty,
                LocalStringDatabase.GetString("SYSTEM_MSG_Confirm"), false,
                LocalStringDatabase.GetString("SYSTEM_MSG_Cancel"));
            }
        }
    }

    /// <summary>
    /// The quit popup calls this method by its name string, so renaming it breaks that callback. It
    /// disposes the process thread objects, kills the current process, then calls Application.Quit.
    /// </summary>
    void OnConfirmApplicationQuit()
    {
        foreach (System.Diagnostics.ProcessThread thread in System.Diagnostics.Process.GetCurrentProcess().Threads)
            thread.Dispose();

        System.Diagnostics.Process.GetCurrentProcess().Kill();
        Application.Quit();

    }
}
