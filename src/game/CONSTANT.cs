/*
 * Holds game-wide constants: the frame rate, layer masks built from SIDE bit positions, and caps
 * on level, population and boost.
 */
namespace game
{
    public static class CONSTANT
    {
        public const int FPS = 25;
        /// <summary>
        /// -1 sets every bit, so this mask matches all layers.
        /// </summary>
        public const int ALL_MASK = -1;
        public const int NONE_LAYER_MASK = 1 << (int)SIDE.NONE;
        public const int MAX_LEVEL = 10;
        public const int MAX_UNIT_POPULATION = 30;
        public const int MAX_BUILDING_POPULATION = 10;

        /// <summary>
        /// Both arrays are indexed by (int)SIDE. Entry 0 maps to DOWN and entry 1 to UP, while NONE
        /// has no opponent and a mask of 0.
        /// </summary>
        public static SIDE[] OPP_SIDES = new SIDE[3] { SIDE.DOWN, SIDE.UP, SIDE.NONE };
        public static int[] OPP_LAYER_MASK = new int[3] {
            1 << (int)SIDE.DOWN,
            1 << (int)SIDE.UP,
            0,
        };

        public const int MAX_BOOST = 10;
    }
}
