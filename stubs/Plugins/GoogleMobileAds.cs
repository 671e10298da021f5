// Stand-in for the GoogleMobileAds Unity plugin (ads are not served here): MobileAds,
// InterstitialAd, AdRequest and CustomNativeEventArgs as the scripts call them. A requested ad
// "loads" on a later frame, as the SDK's callbacks arrive on the main thread after LoadAd
// returns; Show prints that an ad was shown and raises opening then closed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("Ads: MobileAds stand-in initialized, no ads are served (" + appId + ")");
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class InterstitialAd
    {
        static List<InterstitialAd> pending = new List<InterstitialAd>();
        static AdRunner runner;

        string adUnitId;
        bool loaded;
        bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            if (destroyed)
            {
                return;
            }
            // Completed by the runner on a later frame, after the caller has subscribed.
            if (!pending.Contains(this))
            {
                pending.Add(this);
            }
            if (runner == null)
            {
                runner = new GameObject("GoogleMobileAds (stand-in)").AddComponent<AdRunner>();
            }
        }

        public void Show()
        {
            if (destroyed || !loaded)
            {
                return;
            }
            loaded = false;
            Debug.Log("Ad: interstitial shown (" + adUnitId + ")");
            if (OnAdOpening != null)
            {
                OnAdOpening(this, EventArgs.Empty);
            }
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
            pending.Remove(this);
        }

        internal static void CompletePendingLoads()
        {
            InterstitialAd[] ads = pending.ToArray();
            pending.Clear();
            foreach (InterstitialAd ad in ads)
            {
                ad.loaded = true;
                if (ad.OnAdLoaded != null)
                {
                    ad.OnAdLoaded(ad, EventArgs.Empty);
                }
            }
        }
    }

    // Hidden helper object that delivers the load callbacks on the main thread.
    class AdRunner : MonoBehaviour
    {
        void Update()
        {
            InterstitialAd.CompletePendingLoads();
        }
    }
}
