/// <summary>
/// Game modes; NONE is 0 and TRAINING is 5, following declaration order.
/// </summary>
public enum GAME_MODE
{
    NONE,
    PVP,
    PVE,
    REPLAY,
    PVP_AI,
    TRAINING,
}
