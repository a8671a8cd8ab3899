/// <summary>
/// How a shown ad ended; only Finished earns the reward.
/// </summary>
public enum EAdsResult
{
    Finished,
    Skipped,
    Failed,
}
