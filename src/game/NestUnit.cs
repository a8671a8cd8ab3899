/*
 * Nest type that adds nothing to BunkerUnit; CreateUnit maps the nest UIDs to it, and MGBunkerUnit
 * extends it.
 */
namespace game
{
    public class NestUnit : BunkerUnit
    {
        public NestUnit() : base() { }
    }
}
