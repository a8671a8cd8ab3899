/// <summary>
/// An ad network that AdsManager drives by the network's own zone ids.
/// </summary>
public interface IAdsPlatform
{
    string Name { get; }

    bool IsReady();

    bool IsReady(string zoneId);

    void Load(string zoneId);

    void Show(string zoneId);
}
