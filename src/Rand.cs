/// <summary>
/// Random numbers for the views only (which death animation plays). The simulation draws none, so
/// this never touches a match's result.
/// </summary>
public static class Rand
{
    private static System.Random _rand = new System.Random();

    public static int Next(int maxExclusive)
    {
        return _rand.Next(maxExclusive);
    }
}
