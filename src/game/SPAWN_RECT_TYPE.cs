namespace game
{
    /// <summary>
    /// Where a card may be dropped: F the full field, H the own half.
    /// </summary>
    public enum SPAWN_RECT_TYPE
    {
        F, H
    }
}
