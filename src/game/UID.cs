namespace game
{
    /// <summary>
    /// Unit and card ids. The numbers go over the network, into replays and stored decks, and
    /// must match the server's card ids; Size (63) is the count and comes last.
    /// </summary>
    public enum UID
    {
        None, US_M10, US_M4E8, US_M26, US_M4A3, German_StugIV, German_Panther, German_Tiger,
        German_KingTiger, US_Truck, German_Truck, US_M3, German_Sdkfz251, US_Infantry, German_Infantry,
        US_Infantry9, German_Infantry9, US_Captain, German_Captain, US_Captain5, German_Captain5,
        US_Support, German_Support, US_Rocket, German_Rocket, US_Sniper, German_Sniper, US_Sniper2,
        German_Sniper2, US_Grenade, German_Grenade, US_Flame, German_Flame, US_Nest, German_Nest, Mine,
        Mortar, Howitzer, Bunker, Headquarter, MortarShell, HowitzerShell, German_GrenadeShell,
        US_GrenadeShell, FlameSmall, FlameBig, Smoke, Flare, WatchTower, US_Airborne, German_Airborne,
        Barrack, Factory, CommandPost, US_Fighter, German_Fighter, US_FighterBomb, German_FighterBomb,
        Artillery, MGBunker, ATBunker, ArtilleryLight, Building, Size
    }
}
