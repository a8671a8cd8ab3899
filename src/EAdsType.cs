/// <summary>
/// The kind of ad a zone serves.
/// </summary>
public enum EAdsType
{
    RewardedVideo,
    Interstitial,
}
