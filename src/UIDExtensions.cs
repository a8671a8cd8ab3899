/*
 * Classifies UID values. CheckPrefab excludes None, Building and Size. Check also excludes the
 * listed structures, shells and flames. CheckAutoDeck adds a further hook, which returns true for
 * every UID. The side tests look only at the enum name's prefix.
 */
using System;
using game;

public static class UIDExtensions
{
    public static bool _CheckPrefab(UID uid)
    {
        switch (uid)
        {
            case UID.None:
            case UID.Building:
            case UID.Size:
                return false;
            
            default:
                return true;
        }
    }
    
    public static bool _Check(UID uid)
    {
        switch (uid)
        {
            case UID.Bunker:
            case UID.Headquarter:
            case UID.MortarShell:
            case UID.HowitzerShell:
            case UID.German_GrenadeShell:
            case UID.US_GrenadeShell:
            case UID.FlameSmall:
            case UID.FlameBig:
                return false;
            
            default:
                return true;
        }
    }
	
	public static bool _CheckAutoDeck(UID uid)
    {
		return true;
    }
    
    public static bool CheckPrefab(this UID uid)
    {
        return _CheckPrefab(uid);
    }
    
    public static bool Check(this UID uid)
    {
        return _CheckPrefab(uid) && _Check(uid);
    }
	
	public static bool CheckAutoDeck(this UID uid)
    {
        return _CheckPrefab(uid) && _Check(uid) && _CheckAutoDeck(uid);
    }
    
    /// <summary>
    /// True for any name without the German_ prefix, so a unit with no side prefix counts as both
    /// Allies and Axis.
    /// </summary>
    public static bool IsAllies(this UID uid)
    {
        return !uid.ToString().StartsWith("German_");
    }
    
    public static bool IsAxis(this UID uid)
    {
        return !uid.ToString().StartsWith("US_");
    }
	
	/// <summary>
	/// For example, US_M10 is US, while Barrack is neither US nor German.
	/// </summary>
	public static bool IsUS(this UID uid)
    {
        return uid.ToString().StartsWith("US_");
    }
    
    public static bool IsGerman(this UID uid)
    {
        return uid.ToString().StartsWith("German_");
    }
}
