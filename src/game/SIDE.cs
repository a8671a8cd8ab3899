namespace game
{
    /// <summary>
    /// UP sits at +y and attacks toward -y; DOWN the reverse. NONE is the neutral buildings.
    /// </summary>
    public enum SIDE
    {
        UP = 0,
        DOWN = 1,
        NONE = 2,
    }
}
