using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

/// <summary>
/// Owns this scene's bottom banner view and destroys the native view with the object.
/// </summary>
public class AdsBannerManager : SceneSingleton<AdsBannerManager>
{
    public UIAnchor bottomUIAnchor;

    private BannerView bannerView;
    private bool isLoaded = false;
    private string appId = "ca-app-pub-0000000000000000~0000000000";

    void Awake()
    {
        MobileAds.Initialize(appId);
        string bannerId = "ca-app-pub-0000000000000000/0000000000";

        // Handlers are attached here in Awake, before Start sends the first request, so that
        // request's loaded or failed result is caught.
        bannerView = new BannerView(bannerId, AdSize.Banner, AdPosition.Bottom);
        // Called when an ad request has successfully loaded.
        bannerView.OnAdLoaded += HandleOnAdLoaded;
        // Called when an ad request failed to load.
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        // Called when an ad is clicked.
        bannerView.OnAdOpening += HandleOnAdOpening;
        // Called when the user returned from the app after an ad click.
        bannerView.OnAdClosed += HandleOnAdClosed;
        // Called when the ad click caused the user to leave the application.
        bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Subscribers never request a banner, but the layout below still runs so they get the
        // smaller offset.
        if (!MemoryStorage.IsSubscription)
            LoadBannerAd();

        UpdateBottomBannerLayout();
    }

    void OnDestroy()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
            bannerView.Destroy();
        }
    }

    private void LoadBannerAd()
    {
        // create an empty ad Request
        AdRequest request = new AdRequest.Builder().Build();

        // send the request to load the ad
        bannerView.LoadAd(request);
    }

    /// <summary>
    /// Offsets are fractions of the anchor's container: 0.125 lifts the bottom UI clear of the
    /// banner, 0.045 is the margin without it. Subscription status is read on each call.
    /// </summary>
    public void UpdateBottomBannerLayout()
    {
        if (!MemoryStorage.IsSubscription)
        {
            if (bottomUIAnchor != null)
                bottomUIAnchor.relativeOffset = new Vector2(0, 0.125f);
        }
        else
        {
            if (bottomUIAnchor != null)
                bottomUIAnchor.relativeOffset = new Vector2(0, 0.045f);
        }
    }

    /// <summary>
    /// True only after OnAdLoaded and before any later failure. False while no view exists.
    /// </summary>
    public bool IsReady()
    {
        if (bannerView != null)
        {
            Debug.Log("AdsAbmob Banner Ad IsReady return " + isLoaded);
            return isLoaded;
        }

        return false;
        
    }

    public void Show()
    {
        bannerView.Show();
    }

    public void Hide()
    {
        bannerView.Hide();
    }

    public void Load()
    {
        LoadBannerAd();
    }

    #region AdsBanner CallBack

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("Banner ad loaded.");
        isLoaded = true;
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("Banner Failed to load: " + args.Message);
        isLoaded = false;
    }

    public void HandleOnAdOpening(object sender, EventArgs args)
    {
        MonoBehaviour.print("Banner ad opening.");
    }

    public void HandleOnAdStarted(object sender, EventArgs args)
    {
        MonoBehaviour.print("Banner ad started playing.");
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("Banner ad LeavingApplication.");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("Banner ad did closed.");
    }

    #endregion
}
