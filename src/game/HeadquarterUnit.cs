/*
 * Headquarters type that adds nothing to CommandPostUnit; GameLogic.CreateUnit maps
 * UID.Headquarter to it.
 */
namespace game
{
    public class HeadquarterUnit : CommandPostUnit
    {
        public HeadquarterUnit() : base() { }
    }
}
