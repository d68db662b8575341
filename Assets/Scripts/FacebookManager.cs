/*
 * Keeps one FacebookManager alive across scene loads and hands the game's events to FB. Each Log
 * method packs its arguments into an event name, an optional number and a string-keyed parameter
 * dictionary.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Sends the game's app events and purchases to Facebook.
/// </summary>
public class FacebookManager : MonoBehaviour
{
    private static FacebookManager _instance;

    /// <summary>
    /// The first call creates the instance on a new GameObject that survives scene loads. Only this
    /// getter sets _instance, so a FacebookManager placed in a scene by hand is never the one
    /// returned.
    /// </summary>
    public static FacebookManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("FacebookManager");
                _instance = go.AddComponent<FacebookManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    public void Initialize()
    {
        if (!FB.IsInitialized)
            FB.Init(FB.ActivateApp);
        else
            FB.ActivateApp();
    }

    public void LogAppEvent(string eventName, string category, string label, bool isSuccess)
    {
        FB.LogAppEvent(eventName, null, new Dictionary<string, object> { { "category", category }, { "label", label }, { "success", isSuccess } });
    }

    public void LogAppEventBuyItem(string itemType, string currency, string label, int price)
    {
        FB.LogAppEvent("BuyItem", price, new Dictionary<string, object> { { "itemType", itemType }, { "currency", currency }, { "label", label } });
    }

    public void LogAppEventADRewardFirstClear()
    {
        FB.LogAppEvent("AD_Reward_First", null, null);
    }

    public void LogPurchase(string category, string itemId, double price, string currency)
    {
        // The double price is narrowed to float, so a large price loses digits: 1234567.89 is sent
        // as 1234567.875.
        FB.LogPurchase((float)price, currency, new Dictionary<string, object> { { "category", category }, { "itemId", itemId } });
    }
}
