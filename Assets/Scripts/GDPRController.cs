using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The consent asked of players in the EU and EEA, decided from the network country
/// (Common.gdprCountryCode), and its panels on the settings screen.
/// </summary>
public class GDPRController : MonoBehaviour
{
    private static readonly string[] gdprCountries = {
        "at", "be", "bg", "hr", "cy", "cz", "dk", "ee", "fi", "fr", "de", "gr", "hu", "ie", "it", "lv", "lt", "lu",
        "mt", "nl", "pl", "pt", "ro", "sk", "si", "es", "se", "is", "li", "no", "gb", "uk", "ch"
    };

    public GameObject gdprConsentObject;
    public GameObject settingGDPRCheckObject;
    public GameObject settingGDPRAppCloseObject;

    private bool isAgree;

    public static bool IsGDPRCountry(string countryCode)
    {
        return Array.IndexOf(gdprCountries, countryCode.ToLowerInvariant()) >= 0;
    }

    /// <summary>
    /// Outside the EU and EEA onAgree runs at once; inside, once the player agrees.
    /// </summary>
    public IEnumerator Initialize(Action onAgree, bool isIntro)
    {
        if (!IsGDPRCountry(Common.gdprCountryCode))
        {
            Common.isGDPRCountry = false;
            Prefs.SetBoolean(PrefsKeys.is_GDPR_EU_Country, false);
            onAgree();
            yield break;
        }

        Common.isGDPRCountry = true;
        isAgree = false;
        gdprConsentObject.SetActive(true);
        while (!isAgree)
            yield return null;
        gdprConsentObject.SetActive(false);
        onAgree();
    }

    public void OnClickAgree()
    {
        isAgree = true;
    }

    public void OnClickSettingGDPR()
    {
        settingGDPRCheckObject.SetActive(true);
    }

    public void OnCloseSettingGDPRCheckObject()
    {
        settingGDPRCheckObject.SetActive(false);
    }

    /// <summary>
    /// Withdrawing consent: the game cannot go on, and this panel says so.
    /// </summary>
    public void OnClickWithdraw()
    {
        settingGDPRCheckObject.SetActive(false);
        settingGDPRAppCloseObject.SetActive(true);
    }

    public void OnClickCloseAppQuit()
    {
        settingGDPRAppCloseObject.SetActive(false);
    }
}
