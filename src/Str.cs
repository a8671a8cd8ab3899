/// <summary>
/// Shared resource name strings. Res uses several of them as keys for prefabs loaded from
/// "Prefabs/", and BrownSmoke from "Prefabs/Effects/". GetPrefab(string) looks them up by the same
/// value. The fields are static but not readonly, so reassigning one changes the key for every
/// caller.
/// </summary>
public static class Str {
	public static string CircleZone = "CircleZone";
	public static string CircleMinZone = "CircleMinZone";
	public static string FireZoneBig = "FireZoneBig";
	public static string FireZoneSmall = "FireZoneSmall";
	public static string RectZone = "RectZone";
	public static string sandbag_F = "sandbag_F";
	public static string sandbag_G = "sandbag_G";
	public static string sandbag_H = "sandbag_H";
	/// <summary>
	/// The values here differ from the field names, so a lookup must use the field, not its name.
	/// </summary>
	public static string level_blue = "blue";
	public static string level_red = "red";
	public static string flag_us = "USFlag";
	public static string flag_german = "GermanFlag";
	public static string Building01 = "Building01";
	public static string Building02 = "Building02";
	public static string BrownSmoke = "BrownSmoke";
	public static string US_RagDoll = "US_RagDoll";
	public static string German_RagDoll = "German_RagDoll";
	public static string Rubble = "Rubble";

	/// <summary>
	/// Four variants, one for each side and color pair.
	/// </summary>
	public static string USMarkBlue = "USMarkBlue";
	public static string USMarkRed = "USMarkRed";
	public static string GermanMarkBlue = "GermanMarkBlue";
	public static string GermanMarkRed = "GermanMarkRed";
	
	/// <summary>
	/// Five rank names, numbered from 01.
	/// </summary>
	public static string rank01 = "rank01";
	public static string rank02 = "rank02";
	public static string rank03 = "rank03";
	public static string rank04 = "rank04";
	public static string rank05 = "rank05";
}
