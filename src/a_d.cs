/*
 * Schedules and shows interstitial ads through Google Mobile Ads. Awake registers the instance and
 * initializes the SDK; Start runs addLoader, which after 20 seconds polls and requests an ad once
 * enough time has passed. Ad events clear the adLoaded and loadingAd flags that addLoader reads,
 * and the static showAnAd lets other code show a loaded ad, which restarts the timer and lengthens
 * the next interval.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class a_d : MonoBehaviour
{
    public static a_d instance;
    RectTransform adPlace;

    int AdsState;
    bool loadingAd;
    bool nearTime;

    public Preferences Preferences;
    private InterstitialAd interstitial;
    InterstitialAd savedInterstitial;

    bool adLoaded;
    bool addShown = true;
    int adsShown;
    /// <summary>
    /// Seconds since the last ad was shown or opened, advanced in Update.
    /// </summary>
    float time = 0;
    float adsOffset = 0;
    float dAdsOffset;
    int index = 1;
    public GameObject waitAdScreen;

    public a_d()
    {
        instance = this;
    }
    void Awake()
    {
        instance = GetComponent<a_d>();
        InitializeAdMob();
    }
    void InitializeAdMob()
    {
        string appId = "ca-app-pub-0000000000000000~0000000000";
        MobileAds.Initialize(appId);
    }
    void Start()
    {
        AdsState = PlayerPrefs.GetInt("AdsState", 0);
        StartCoroutine(addLoader());
    }
    IEnumerator addLoader()
    {
        yield return new WaitForSeconds(20);
        while (true)
        {
            if (!Manager.firstTime)
            {
                adsOffset = .5f;
            }
            AdsState = Preferences.AdsState;
            var minutesSinceStarted = Mathf.FloorToInt(time / 60);
            // Interval in whole minutes: 3 plus both offsets, capped at 7. With adsOffset 0.5 and
            // dAdsOffset 0.7 it is floor(4.2)=4, so a request starts once time reaches 240
            // seconds.
            var minutes = Mathf.Floor((Mathf.Min((dAdsOffset + 3f + adsOffset), 7f)));
            var quotient = Mathf.FloorToInt(minutesSinceStarted / minutes);
            if (quotient >= 1 && !adLoaded && !loadingAd)
            {
                loadingAd = true;
                RequestInterstitial();
            }
            // Polls every 5 seconds when idle and every 10 while a request is pending or an ad is
            // loaded.
            if (!adLoaded && !loadingAd)
            {
                yield return new WaitForSeconds(5);
            }
            else
            {
                yield return new WaitForSeconds(10);
            }
        }
    }
    private void RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }
        this.interstitial = new InterstitialAd(adUnitId);
        AdRequest request = new AdRequest.Builder().Build();
        this.interstitial.LoadAd(request);
        // Failed loads and openings also run HandleOnAdClosed, clearing loadingAd so addLoader can
        // request again.
        this.interstitial.OnAdClosed += new System.EventHandler<System.EventArgs>(this.HandleOnAdClosed);
        this.interstitial.OnAdFailedToLoad += new System.EventHandler<AdFailedToLoadEventArgs>(this.HandleOnAdClosed);
        this.interstitial.OnAdFailedToLoad += delegate (System.Object sender, AdFailedToLoadEventArgs args) {};
        this.interstitial.OnAdLoaded += new System.EventHandler<System.EventArgs>(this.HandleOnAdLoaded);
        this.interstitial.OnAdOpening += new System.EventHandler<System.EventArgs>(this.HandleOnAdClosed);
        // Opening also zeroes time, so the next interval counts from when the ad appeared.
        this.interstitial.OnAdOpening += delegate (System.Object sender, System.EventArgs args)
        {
            adLoaded = false;
            loadingAd = false;
            addShown = true;
            time = 0;
        };
    }
    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        adLoaded = false;
        loadingAd = false;
        addShown = true;
    }
    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        savedInterstitial = interstitial;
        adLoaded = true;
        loadingAd = false;
    }
    public static void showAnAd()
    {
        if (instance != null)
        {
            instance.showAd();
        }
    }
    private void Update()
    {
        time += Time.deltaTime;
    }
    public void showAd()
    {
        if (adLoaded && this.interstitial != null)
        {
            AdsState = Preferences.AdsState;
            time = 0;
            adsShown++;
            // Each shown ad lengthens later intervals by 0.7 plus half of AdsState; AdsState 1
            // adds 1.2 minutes.
            dAdsOffset += 0.7f + (AdsState / 2f);
            StartCoroutine(showCore());
        }
    }
    IEnumerator showCore()
    {
        // Shows the wait screen 0.2 seconds before Show and hides it 0.2 seconds after loadingAd
        // is false.
        waitAdScreen.SetActive(true);
        yield return new WaitForSeconds(.2f);
        interstitial.Show();
        while (loadingAd)
        {
            yield return 0;
        }
        yield return new WaitForSeconds(.2f);
        waitAdScreen.SetActive(false);
        yield return null;
    }
}
