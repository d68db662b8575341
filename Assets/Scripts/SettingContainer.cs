/*
 * Drives the settings screen from the saved Prefs values. Each switch flips its saved flag,
 * updates its on-marker and tells SoundManager, while picking a language saves it and reloads both
 * string tables. Initialize must run before the screen is used, since it stores the top panel that
 * closing hides.
 */
using Assets.Scripts.Util;
using UnityEngine;

/// <summary>
/// The settings screen: music and effect switches, the language list, the no-ad restore button and
/// the GDPR panel.
/// </summary>
public class SettingContainer : MonoBehaviour
{
    public GameObject bgmOn;
    public GameObject sfxOn;
    public GameObject languageTypeSelect;
    public UILabel languageLabel;
    public GameObject noAdRestoreButton;
    public GDPRController gdprController;

    private GameObject loadingTopPanel;

    public void Initialize(GameObject loadingTopPanel)
    {
        this.loadingTopPanel = loadingTopPanel;
        gameObject.SetActive(true);
        languageTypeSelect.SetActive(false);
        bgmOn.SetActive(Prefs.GetBoolean(PrefsKeys.SettingBGM, true));
        sfxOn.SetActive(Prefs.GetBoolean(PrefsKeys.SettingSFX, true));
        languageLabel.text = Common.GetSystemLanguage().ToString();
        UpdateNoAdRestoreButton();
    }

    public void OnClickBGM()
    {
        // The new state comes from the saved flag, not from the on-marker, and counts as true when
        // nothing has been saved.
        bool enable = !Prefs.GetBoolean(PrefsKeys.SettingBGM, true);
        Prefs.SetBoolean(PrefsKeys.SettingBGM, enable);
        bgmOn.SetActive(enable);
        SoundManager.Instance.SetEnableBGM(enable);
        // SetEnableBGM already replays any clip it had. This branch covers the case with no clip
        // yet, where the lobby music starts.
        if (enable && !SoundManager.Instance.IsPlayBGM())
            SoundManager.Instance.PlayBGM(BGMSound.bgm_mainlobby);
    }

    public void OnClickSFX()
    {
        bool enable = !Prefs.GetBoolean(PrefsKeys.SettingSFX, true);
        Prefs.SetBoolean(PrefsKeys.SettingSFX, enable);
        sfxOn.SetActive(enable);
        SoundManager.Instance.SetEnableSFX(enable);
    }

    public void OnClickLanguage()
    {
        languageTypeSelect.SetActive(true);
    }

    /// <summary>
    /// A language in the list, named after its LanguageType: saved, and both string tables load
    /// again in it.
    /// </summary>
    public void OnSelectLanguage(GameObject languageButton)
    {
        // Each button must be named exactly like a LanguageType value, and that same name is what
        // gets saved.
        LanguageType languageType = EnumUtil<LanguageType>.Parse(languageButton.name);
        Prefs.SetString(PrefsKeys.Language, languageType.ToString());
        GameManager.Instance.defalutLanguage = languageType;
        LocalStringDatabase.Initialize(languageType);
        StringDatabase.Initialize();
        languageLabel.text = languageType.ToString();
        OnCloseLanguageTypeSelect();
    }

    public void OnCloseLanguageTypeSelect()
    {
        languageTypeSelect.SetActive(false);
    }

    public void OnClickRestore()
    {
        VelrovoIABManager.Instance.CheckRecoveryPurchase();
    }

    public void UpdateNoAdRestoreButton()
    {
        noAdRestoreButton.SetActive(!Common.mainUserInfo.isNoAdPurchased);
    }

    public void OnClickCloseSetting()
    {
        gameObject.SetActive(false);
        // The top panel is optional: a null one passed to Initialize is skipped here.
        if (loadingTopPanel != null)
            loadingTopPanel.SetActive(false);
    }
}
