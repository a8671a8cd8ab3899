/// <summary>
/// Whether a requested ad has loaded.
/// </summary>
public enum EAdsReadyState
{
    Ready,
    NotReady,
}
