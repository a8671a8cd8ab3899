/// <summary>
/// Where a Player's deploys come from: the touch input, the relay, BaseAI, or a replay's input log.
/// </summary>
public enum PLAYER_MODE
{
    INPUT,
    NETWORK,
    AI,
    REPLAY,
}
