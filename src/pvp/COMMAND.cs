namespace pvp
{
    /// <summary>
    /// The command id in a relay message's header, telling which message its payload holds.
    /// </summary>
    public enum COMMAND
    {
        START_REQ = 1,
        START_RES,
        GAME_REQ,
        GAME_RES,
        END_REQ,
        END_RES,
    }
}
