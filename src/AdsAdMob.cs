/*
 * Adapts Google Mobile Ads to the IAdsPlatform interface that AdsManager drives. On Awake it
 * registers itself with the manager on the same GameObject, initializes the SDK, and requests an
 * ad for each AdMob zone the manager lists. Each interstitial zone gets its own InterstitialAd,
 * stored by unit id. Every rewarded zone shares the single RewardBasedVideoAd instance. SDK events
 * come back through the Handle methods, which report loads and failures to the manager and report
 * watch results as Finished or Skipped, and after any ad closes the same unit is requested again.
 */
using System.Collections.Generic;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdsAdMob : MonoBehaviour, IAdsPlatform
{
	private AdsManager manager;
 	/// <summary>
 	/// Key under which AdsManager stores this platform's zones and tracks it as registered and
 	/// loaded.
 	/// </summary>
 	public string Name { get { return "admob"; } }

    public AdsManager AdsManager 
    { 
        set 
        { 
            manager = value;
        } 
    }


    /// <summary>
    /// Copies the manager's AdMob zone entries into an array in the dictionary's enumeration order;
    /// returns null, with a warning, when the manager has no "admob" entry.
    /// </summary>
    private AdZoneIdType[] GetZoneIdTypes()
    {
        if(!manager.zoneIdDictByAdsPlatform.ContainsKey(this.Name))
        {
            Debug.LogWarning("admob zoneid not exist!!");
            return null;
        }

        var dic = manager.zoneIdDictByAdsPlatform[this.Name];

        AdZoneIdType[] adIds = new AdZoneIdType[dic.Count];
        int index = 0;
        foreach(var value in dic.Values)
        {
            adIds[index] = value;
            index++;
        }

        return adIds;
    }

    /// <summary>
    /// The SDK's shared rewarded-video object; every rewarded zone loads into and shows from this
    /// one instance, so only one rewarded video is held at a time.
    /// </summary>
    private RewardBasedVideoAd rewardBasedVideoAd;
	// Set when the shown video rewards, so its close does not report it skipped as well.
	private bool rewarded;
	/// <summary>
	/// Interstitial ads keyed by AdMob unit id, filled in Awake; membership here is how IsReady,
	/// Show and Load tell an interstitial id from a rewarded one.
	/// </summary>
	private Dictionary<string, InterstitialAd> interstitialAdDict;

	private string appId = "ca-app-pub-0000000000000000~0000000000";


    private void Awake()
    {
        // The manager must be set before it is told of this platform; registering puts it in the
        // manager's platform table that LoadAd searches.
        AdsManager = GetComponent<AdsManager>();
        manager.AdsPlatformInitialized(this);

        // The SDK is initialized before any ad request below is built.
        MobileAds.Initialize(appId);
        AdZoneIdType[] zoneIdTypes = GetZoneIdTypes();
        rewardBasedVideoAd = RewardBasedVideoAd.Instance;

        interstitialAdDict = new Dictionary<string, InterstitialAd>();

		// Called when an ad request has successfully loaded. 
		rewardBasedVideoAd.OnAdLoaded += HandleOnAdLoaded;
		// Called when an ad request failed to load. 
		rewardBasedVideoAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
		// Called when an ad is shown. 
		rewardBasedVideoAd.OnAdOpening += HandleOnAdOpening;
		// Called when the ad starts to play. 
		rewardBasedVideoAd.OnAdStarted += HandleOnAdStarted;
		// Called when the user should be rewarded for watching a video. 
		rewardBasedVideoAd.OnAdRewarded += HandleOnAdRewarded;
		// Called when the ad click caused the user to leave the application. 
		rewardBasedVideoAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;
		// Called when the ad is closed. 
		rewardBasedVideoAd.OnAdClosed += HandleOnAdClosed;



		// Each zone starts loading at once, with handlers attached before the load call so its
		// events are not missed.
		for(int i=0; i<zoneIdTypes.Length; i++)
		{
			AdZoneIdType id = zoneIdTypes[i];

			if(id.adType == EAdsType.Interstitial)
			{
				var interstitialAd = new InterstitialAd(id.zoneId);
				interstitialAd.OnAdLoaded += HandleOnAdLoaded;
				interstitialAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
				interstitialAd.OnAdOpening += HandleOnAdOpening;
				interstitialAd.OnAdClosed += HandleOnAdClosed;
				interstitialAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;

				interstitialAdDict.Add(id.zoneId, interstitialAd);

				LoadInterstitialAd(id.zoneId);
			}
			else if(id.adType == EAdsType.RewardedVideo)
			{
				LoadVideoAd(id.zoneId);
			}
		}
    }

	private void LoadVideoAd(string placementId)
	{
		AdRequest request = new AdRequest.Builder().Build();
		rewardBasedVideoAd.LoadAd(request, placementId);
	}

	private void LoadInterstitialAd(string placementId)
	{
		AdRequest request = new AdRequest.Builder().Build();
		if(interstitialAdDict.ContainsKey(placementId))
		{
			InterstitialAd ad = interstitialAdDict[placementId];
			ad.LoadAd(request);
		}
	}

	public bool IsReady()
	{
		Debug.LogWarning("AdMob not support this method [IsReady()]. you must use zoneId!!");
		return false;
	}

	public bool IsReady(string placementId)
	{
		Debug.Log("AdsAbmob Ad IsReady()");

		// Any id not registered as an interstitial is treated as rewarded, so the answer is
		// whether the shared video is loaded, whatever the id.
		if(interstitialAdDict.ContainsKey(placementId))
		{
			InterstitialAd ad = interstitialAdDict[placementId];
			if(ad != null)
			{
				Debug.Log("AdsAbmob Ad IsReady return " + ad.IsLoaded());
				return ad.IsLoaded();
			}
		}
		else if(rewardBasedVideoAd.IsLoaded())
		{
			return true;
		}

		return false;
	}

	public void Show()
	{
		Debug.LogWarning("AdMob not support this method [Show()]. you must use zoneId!!");
	}

	public void Show(string placement)
	{
		Debug.Log("AdsAbmob Show() :" + placement);

		// As in IsReady, an id that is not an interstitial key shows the shared rewarded video.
		if(interstitialAdDict.ContainsKey(placement))
		{
			InterstitialAd ad = interstitialAdDict[placement];
			if(ad != null)
			{
				Debug.Log("AdsAbmob interstitialAd - Show() :" + placement);
				ad.Show();
			}
		}
		else
		{
			Debug.Log("AdsAbmob rewardBasedVideoAd - Show() :" + placement);
			rewardBasedVideoAd.Show();
		}
	}

	public void Load(string placementId)
	{
		// Same routing as Show: interstitial ids reload their own ad, and every other id loads the
		// shared video using that id as its unit.
		if(interstitialAdDict.ContainsKey(placementId))
		{
			LoadInterstitialAd(placementId);
		}
		else
		{
			LoadVideoAd(placementId);
		}
	}

	// =============================================================================================
	// ad event

		public void HandleOnAdLoaded(object sender, System.EventArgs args)
		{
			if(sender is RewardBasedVideoAd)
			{
				RewardBasedVideoAd ad = (RewardBasedVideoAd)sender;
				Debug.Log("RewardVideo ad loaded.:" + ad.adUnitId);
			}
			else
			{
				InterstitialAd ad = ((InterstitialAd) sender);
				Debug.Log("InterstitialAd ad loaded." + ad.adUnitId);
			}
			// The manager is told only which platform loaded, not which zone.
			manager.AdsLoadComplete(this);
		}

		public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
		{
			Debug.Log("RewardVideo Failed to load: " + args.Message);
			manager.AdsLoadFail(this);
		}

		public void HandleOnAdOpening(object sender, System.EventArgs args)
		{
			Debug.Log("RewardVideo ad opening.");
		}

		public void HandleOnAdStarted(object sender, System.EventArgs args)
		{
			Debug.Log("RewardVideo ad started playing.");
		}

		public void HandleOnAdRewarded(object sender, Reward args)
		{
			string type = args.Type;
			double amount = args.Amount;
			Debug.Log("User rewarded with: " + amount.ToString() + " " + type);

			// Set before reporting so the close event that follows does not also report Skipped.
			rewarded = true;
			manager.AdsCallbackHandler(EAdsResult.Finished);
		}

		public void HandleOnAdLeavingApplication(object sender, System.EventArgs args)
		{
			Debug.Log("RewardVideo ad LeavingApplication.");
		}

		public void HandleOnAdClosed(object sender, System.EventArgs args)
		{
			Debug.Log("RewardVideo ad did closed.");

			if(sender is RewardBasedVideoAd)
			{
				// 광고가 닫혔다면 다시 그 즉시 광고 요청을 한다.
				RewardBasedVideoAd ad = (RewardBasedVideoAd)sender;
				LoadVideoAd(ad.adUnitId);
			}
			else
			{
				InterstitialAd ad = (InterstitialAd) sender;
				// Interstitials are reloaded from their stored object, found again by unit id.
				LoadInterstitialAd(ad.adUnitId);
			}

			// Close reports Skipped unless the video has already reported Finished.
			if(!rewarded)
			{
				manager.AdsCallbackHandler(EAdsResult.Skipped);
			}
			// Reset on every close so the next video starts unrewarded; an interstitial never sets
			// the flag, so its close is always reported as Skipped.
			rewarded = false;
		}
}
