// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): ads that fill on a later frame, report what the device would show.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // Test knob: null = every load fills; else every load fails with this message (e.g. "No fill").
        public static string TestFailureMessage;
        static MobileAds() => Host.Resetting += () => TestFailureMessage = null;

        public static void Initialize(string appId) => Host.Report("ad", "initialized");
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder TagForChildDirectedTreatment(bool tag) => this;
            public Builder AddExtra(string key, string value) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize { public static readonly AdSize SmartBanner = new AdSize(); }
    public enum AdPosition { Top }
    public class AdFailedToLoadEventArgs : EventArgs { public string Message { get; set; } }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    // What the three ad kinds share: a load answers on the next frame, loaded or failed with TestFailureMessage.
    public abstract class StandInAd
    {
        protected bool loaded, destroyed;
        protected abstract string What { get; }
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected void Load() => Host.Later(() =>
        {
            if (destroyed) return;
            string message = MobileAds.TestFailureMessage;
            Host.Report("ad", What + (message == null ? " loaded" : " failed to load: " + message));
            if (message != null) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = message });
            else { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
        });

        public bool IsLoaded() => loaded;

        // Shows a loaded ad; on the next frame `watched` runs, then the ad closes.
        protected void Play(Action watched)
        {
            if (!loaded || destroyed) return;
            loaded = false;
            Host.Report("ad", What + " shown");
            Host.Later(() => { watched?.Invoke(); Host.Report("ad", What + " closed"); OnAdClosed?.Invoke(this, EventArgs.Empty); });
        }
    }

    public class BannerView : StandInAd
    {
        protected override string What => "banner";
        public bool IsShown { get; private set; }   // test API; a new banner is hidden until Show

        public BannerView(string adUnitId, AdSize size, AdPosition position) { }
        public void LoadAd(AdRequest request) => Load();
        public void Show() => SetShown(true);
        public void Hide() => SetShown(false);
        public void Destroy() { Hide(); destroyed = true; }

        void SetShown(bool shown)
        {
            if (destroyed || shown == IsShown) return;
            IsShown = shown;
            Host.Report("ad", shown ? "banner shown" : "banner hidden");
        }

        public float GetWidthInPixels() => Screen.width;
        // A smart banner is 50 dp tall; the screen is taken as 640 dp tall (1920 px: 150 px).
        public float GetHeightInPixels() => MathF.Round(50f * Screen.height / 640f);
    }

    public class InterstitialAd : StandInAd
    {
        protected override string What => "interstitial";
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => Load();
        public void Show() => Play(null);
        public void Destroy() { destroyed = true; loaded = false; }
    }

    public class RewardBasedVideoAd : StandInAd
    {
        static RewardBasedVideoAd instance;
        protected override string What => "rewarded video";
        public event EventHandler<Reward> OnAdRewarded;

        // A fresh engine (Host.Reset) gets a fresh Instance and ads that fill again.
        static RewardBasedVideoAd() => Host.Resetting += () => { if (instance != null) instance.destroyed = true; instance = null; };
        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

        public void LoadAd(AdRequest request, string adUnitId) => Load();
        public void Show() => Play(() => OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 }));
    }
}
