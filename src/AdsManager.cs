/*
 * Singleton between game code and ad platforms. Awake keeps a single instance, fills the table
 * that maps logical zone names to each platform's unit ids, and adds the AdMob component, which
 * registers itself back through AdsPlatformInitialized. Callers call IsReady(zone) before
 * ShowAds(zone), since IsReady picks the platform ShowAds uses. Platform callbacks feed
 * AdsLoadComplete, AdsLoadFail and AdsCallbackHandler, which post NotificationCenter messages
 * tagged with currentZoneId, the zone most recently passed to IsReady, LoadAd or ShowAds.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniCombatProtocol;

public class AdsManager : MonoBehaviour 
{
    /// <summary>
    /// Platform chosen by the last successful IsReady; cleared when IsReady finds none, so ShowAds
    /// then only warns.
    /// </summary>
    private IAdsPlatform readyAdsPlatform ;
    
    /// <summary>
    /// Platform names in the order IsReady and LoadAd try them.
    /// </summary>
    private string[] priority = new string[]{"admob"};

	private static AdsManager __instance;
    /// <summary>
    /// Last zone id seen by IsReady, LoadAd or ShowAds; notifications report this, which can differ
    /// from the zone an event belongs to if another request came in between.
    /// </summary>
    private string currentZoneId;

	public static AdsManager Instance
	{
		get
		{
            // Looks for a manager already in the scene before creating a new GameObject, so the
            // property and a scene-placed manager share one instance.
            if(__instance == null)
            {
                __instance = GameObject.FindObjectOfType<AdsManager>();

                if(__instance == null)
                {
                    GameObject manager = new GameObject("AdsManager");
                    __instance = manager.AddComponent<AdsManager>();
                }

                DontDestroyOnLoad(__instance.gameObject);
            }

            return __instance;
		}
	}

    /// <summary>
    /// Platforms whose latest ad load succeeded; IsReady checks only these, and a failed load
    /// removes the entry.
    /// </summary>
    private Dictionary<string, IAdsPlatform> loadedAdsDict = new Dictionary<string, IAdsPlatform>();
    /// <summary>
    /// Every registered platform, loaded or not; LoadAd searches this one.
    /// </summary>
    private Dictionary<string, IAdsPlatform> adsPlatformDict = new Dictionary<string, IAdsPlatform>();

    /// <summary>
    /// Platform name, then logical zone name such as "FreeGoldVideo", to the platform's own unit id
    /// and ad type.
    /// </summary>
    public Dictionary<string, Dictionary<string, AdZoneIdType>> zoneIdDictByAdsPlatform = new Dictionary<string, Dictionary<string, AdZoneIdType>>();

    private void Awake()
    {
        AdsManager[] managers = GameObject.FindObjectsOfType<AdsManager>();

        // A second manager destroys its whole GameObject, taking any other components on it along.
        if(managers.Length > 1)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);

            // Zones are filled before AdsAdMob is added, because its Awake reads this table to
            // start loading.
            InitPlacement();
                         
			gameObject.AddComponent<AdsAdMob>();
        }
    }

    private void OnDestroy()
    {
        if (__instance != null && __instance == this)
            __instance = null;
    }

    private void InitPlacement()
    {
        Dictionary<string, AdZoneIdType> admobAdUnitIDs = new Dictionary<string, AdZoneIdType>();
        admobAdUnitIDs.Add("FreeGoldVideo", new AdZoneIdType("ca-app-pub-0000000000000000/0000000000", EAdsType.RewardedVideo)); // 보상형 전면광고 

        zoneIdDictByAdsPlatform.Add("admob", admobAdUnitIDs);
    }

    public bool IsReady(string zoneId)
    {
        for(int index = 0; index < priority.Length; index++)
        {
            var platformName = priority[index];

            Debug.Log("ads platform check = " + platformName);

            if(loadedAdsDict.ContainsKey(platformName))
            {
                var platform = loadedAdsDict[platformName];
                // Example: IsReady("FreeGoldVideo") finds the admob entry, maps it to its AdMob
                // unit id and asks AdsAdMob, which reports whether the shared rewarded video is
                // loaded.
                if(zoneId != null && zoneIdDictByAdsPlatform.ContainsKey(platformName) && zoneIdDictByAdsPlatform[platformName].ContainsKey(zoneId))
                {
                    currentZoneId = zoneId;
                    AdZoneIdType zoneIdType = zoneIdDictByAdsPlatform[platformName][zoneId];
                    string realZoneId = zoneIdType.zoneId;

                    if(platform.IsReady(realZoneId))
                    {
                        readyAdsPlatform = platform;
                        Debug.Log(string.Format("ready platform {0}", platform.Name));
                        return true;
                    }
                    else
                    {
                        Debug.Log(string.Format("not ready platform {0}", platform));
                        continue;
                    }
                }
                else
                {
                    // A null or unmapped zone falls back to the parameterless check, which
                    // AdsAdMob always answers with false.
                    if(platform.IsReady())
                    {
                        readyAdsPlatform = platform;
                        Debug.Log(string.Format("ready platform {0}", platform.Name));
                        return true;
                    }
                    else
                    {
                        Debug.Log(string.Format("not ready platform {0}", platform));
                        continue;
                    }
                }
            }
            else
            {
                Debug.LogWarning("not exist platform name : " + platformName);
            }
        }

        readyAdsPlatform = null;
        return false;
    }

    public void LoadAd(string zoneId)
    {
        Debug.Log("AdsManager.LoadAd :" + zoneId);
        for(int index = 0; index < priority.Length; index++)
        {
            var platformName = priority[index];

            Debug.Log("ads platform check = " + platformName);

            if(adsPlatformDict.ContainsKey(platformName))
            {
                var platform = adsPlatformDict[platformName];
                currentZoneId = zoneId;
                // Unlike IsReady, this indexes directly, so a zone id missing from the platform's
                // table throws KeyNotFoundException.
                AdZoneIdType zoneIdType = zoneIdDictByAdsPlatform[platformName][zoneId];
                string realZoneId = zoneIdType.zoneId;
                platform.Load(realZoneId);
            }
            else
            {
                Debug.LogWarning("not exist platform name : " + platformName);
            }
        }
    }

    public void ShowAds(string zoneId)
    {
        Debug.Log("AdsManager :: ShowAds : " + zoneId);

        // Showing needs a prior IsReady that returned true; otherwise only a warning is logged.
        if (readyAdsPlatform != null)
        {
            string platformName = readyAdsPlatform.Name;
            Debug.Log("AdsManager :: ShowAds : 1 " + platformName);

            if (zoneIdDictByAdsPlatform.ContainsKey(platformName))
            {
                Debug.Log("AdsManager :: ShowAds : 2 " + platformName);
                Dictionary<string, AdZoneIdType> dic = zoneIdDictByAdsPlatform[platformName];

                if (dic.ContainsKey(zoneId))
                {
                    Debug.Log("AdsManager :: ShowAds : 3 " + zoneId);
                    currentZoneId = zoneId;
                    string realZoneId =  dic[zoneId].zoneId;

                    readyAdsPlatform.Show(realZoneId);
                }
                else
                {
                    Debug.Log("AdsManager :: ShowAds : 4 " + zoneId);

                    // An unmapped zone is passed to the platform unchanged, as if it were already
                    // a unit id.
                    currentZoneId = zoneId;
                    readyAdsPlatform.Show(zoneId);
                }
            }
            else
            {
                Debug.Log("AdsManager :: ShowAds : 2 -1 " + platformName);
                currentZoneId = zoneId;
                readyAdsPlatform.Show(zoneId);
            }
        }
        else
        {
            Debug.LogWarning("AdPlatformNotReady");
        }
    }

    public void AdsPlatformInitialized(IAdsPlatform platform)
    {
        adsPlatformDict[platform.Name] = platform;
    }

    public void AdsLoadComplete(IAdsPlatform platform)
    {
        if (platform == null)
            return;

        // Marks the platform loaded so IsReady will query it.
        loadedAdsDict[platform.Name] = platform;
        if(SceneSingleton<NotificationCenter>.Instance != null )
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("state", EAdsReadyState.Ready);
            param.Add("zoneId", currentZoneId);
            // Posts the Ready state with 0.1f as the delay argument.
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.AdsManager_Ads_RequestFinished, param, 0.1f);
        }
    }
    
    public void AdsLoadFail(IAdsPlatform platform)
    {
        if (loadedAdsDict.ContainsKey(platform.Name))
        {
            // Removing the platform makes IsReady skip it until a later load succeeds.
            loadedAdsDict.Remove(platform.Name);
        }
                
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("state", EAdsReadyState.NotReady);
            param.Add("zoneId", currentZoneId);
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.AdsManager_Ads_RequestFinished, param, 0.1f);
        }
    }

    public void AdsCallbackHandler(EAdsResult result)
    {
        switch (result)
        {
            case EAdsResult.Finished:
                Debug.Log("AdsManager :: Ad Finished. Rewarding player...");
                break;
            case EAdsResult.Skipped:
                Debug.Log("AdsManager :: Ad skipped. Son, I am dissapointed in you");
                break;
            case EAdsResult.Failed:
                Debug.Log("AdsManager :: I swear this has never happened to me before");
                break;
        }

        // Posts WatchFinished for every result, after the log above.
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("result", result);
        param.Add("zoneId", currentZoneId);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.AdsManager_Ads_WatchFinished, param, 0.1f);
    }



}
