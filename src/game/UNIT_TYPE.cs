namespace game
{
    /// <summary>
    /// Human, vehicle (machine), building, air, etc. U, INFANTRY and MAIN_HOUSE are other
    /// spellings of H used by the card and health-bar views.
    /// </summary>
    public enum UNIT_TYPE
    {
        H, M, B, A, E,
        U = H,
        INFANTRY = H,
        MAIN_HOUSE = H,
    }
}
