// Stands in for the Google Mobile Ads plug-in (old RewardBasedVideoAd API): ads load at once; a shown video opens, starts, rewards and closes.
using System;

namespace GoogleMobileAds
{
    // Test hook: while FailLoads is set, every ad load fails.
    public static class AdsStandIn
    {
        public static bool FailLoads;
        static AdsStandIn() { UnityEngine.EngineLoop.ResetHooks += () => { FailLoads = false; Api.RewardBasedVideoAd.instance = null; }; }
        internal static void Touch() { }
    }
}

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { AdsStandIn.Touch(); }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs { public string Message { get; set; } }
    public class Reward : EventArgs { public string Type { get; set; } public double Amount { get; set; } }
    public enum AdPosition { Bottom = 1 }
    public class AdSize { public static readonly AdSize Banner = new AdSize(); }

    // What every ad kind shares: load at once, or fail while the test hook says so.
    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public string adUnitId { get; protected set; }
        protected bool loaded;

        protected void Load()
        {
            if (AdsStandIn.FailLoads) { loaded = false; OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" }); return; }
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }
        public bool IsLoaded() { return loaded; }
        protected void Opening() { OnAdOpening?.Invoke(this, EventArgs.Empty); }
        protected void Closed() { OnAdClosed?.Invoke(this, EventArgs.Empty); }
    }

    public class RewardBasedVideoAd : AdBase
    {
        internal static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance { get { AdsStandIn.Touch(); return instance ?? (instance = new RewardBasedVideoAd()); } }
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) { this.adUnitId = adUnitId; Load(); }
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Opening();
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward is always of type Reward and amount 1, while the plug-in hands over the
            // type and amount set for the ad unit.
            OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
            Closed();
        }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { Load(); }
        public void Show() { if (!loaded) return; loaded = false; Opening(); Closed(); }
    }

    public class BannerView : AdBase
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { Load(); }
        /// <summary>
        /// Show and Hide do nothing here, while the plug-in's BannerView shows or hides the banner
        /// on screen.
        /// </summary>
        public void Show() { }
        public void Hide() { }
        public void Destroy() { loaded = false; }
    }
}
