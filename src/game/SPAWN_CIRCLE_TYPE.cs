namespace game
{
    /// <summary>
    /// Range preview while placing: N none, C a circle of the radius (CircleZone), M the fire range
    /// with its minimum-range hole (CircleZone and CircleMinZone).
    /// </summary>
    public enum SPAWN_CIRCLE_TYPE
    {
        N, C, M
    }
}
