/*
 * Nation values start at 1; Stat gives ALL to unprefixed units.
 */
namespace game
{
    public enum NATION
    {
        USA = 1,
        DEU = 2,
        ALL = 3,
    }
}
