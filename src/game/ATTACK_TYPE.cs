namespace game
{
    /// <summary>
    /// None, gun, cannon, explosive, flame, grenade, sniper.
    /// </summary>
    public enum ATTACK_TYPE
    {
        N, G, C, E, F, D, S
    }
}
