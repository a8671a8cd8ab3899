/*
 * Three message kinds, named for dying, scoring and ending matches.
 */
namespace game
{
    public enum MESSAGE_TYPE
    {
        ON_DIE, ON_SCORE, END_MATCH
    }
}
