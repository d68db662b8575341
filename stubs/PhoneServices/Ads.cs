// Stand-in for the mobile ads plug-in (GoogleMobileAds.Api): a plain stand-in that shows nothing.
// Ads load at once while the device is online and fail while it is not; a rewarded video plays to
// its end at once (opening, started, rewarded, closed). MobileAds.noFill and MobileAds.closeEarly
// let a test try the other answers an ad network gives.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        static MobileAds() { Engine.Resetting += () => { noFill = false; closeEarly = false; RewardBasedVideoAd.Instance = new RewardBasedVideoAd(); }; }
        /// <summary>No ad to fill: every load fails.</summary>
        public static bool noFill;
        /// <summary>The player closes a rewarded video before its end.</summary>
        public static bool closeEarly;
        public static void Initialize(string appId) { Debug.Log("Ads: initialized"); }
        internal static bool Fills { get { return !noFill && Application.internetReachability != NetworkReachability.NotReachable; } }
    }

    public class AdRequest
    {
        public class Builder { public AdRequest Build() { return new AdRequest(); } }
    }

    public class AdFailedToLoadEventArgs : EventArgs { public string Message { get; set; } }
    public class Reward : EventArgs { public string Type { get; set; } public double Amount { get; set; } }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top }

    public abstract class Ad
    {
        protected bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        protected void Load(string what)
        {
            // The result and its event come during the LoadAd call itself. The SDK answers later,
            // after its network request.
            loaded = MobileAds.Fills;
            Debug.Log("Ads: " + what + (loaded ? " loaded" : " failed to load"));
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }
        protected void Opening() { OnAdOpening?.Invoke(this, EventArgs.Empty); }
        protected void Closed() { OnAdClosed?.Invoke(this, EventArgs.Empty); }
        public bool IsLoaded() { return loaded; }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) { Load("rewarded video"); }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Ads: rewarded video playing");
            Opening();
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward type and amount are fixed here. The SDK reports those configured for the
            // ad unit.
            if (!MobileAds.closeEarly) OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            Closed();
        }
    }

    public class InterstitialAd : Ad
    {
        readonly string unitId;
        public InterstitialAd(string adUnitId) { unitId = adUnitId; }
        public void LoadAd(AdRequest request) { Load("interstitial " + unitId); }
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Ads: interstitial shown");
            Opening();
            Closed();
        }
        public void Destroy() { loaded = false; }
    }

    public class BannerView : Ad
    {
        readonly string unitId;
        public bool shown;
        public BannerView(string adUnitId, AdSize size, AdPosition position) { unitId = adUnitId; }
        public void LoadAd(AdRequest request) { Load("banner " + unitId); shown = loaded; if (shown) Debug.Log("Ads: banner shown"); }
        public void Show() { shown = loaded; }
        public void Hide() { shown = false; }
        public void Destroy() { shown = false; loaded = false; Debug.Log("Ads: banner destroyed"); }
    }
}
