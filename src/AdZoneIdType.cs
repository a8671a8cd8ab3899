/*
 * Pairs an ad zone id string with its EAdsType, both set by the constructor.
 */
using UnityEngine;

public class AdZoneIdType
{
    public string zoneId;
    public EAdsType adType;

    public AdZoneIdType(string zoneId, EAdsType adType)
    {
        this.zoneId = zoneId;
        this.adType = adType;
    }
}
