/*
 * Tests whether the direction from one point to another lies within 1500 rotation units of a given
 * heading on a 0 to 36000 circle. SetAngle stores up to two half-open intervals so that a cone
 * crossing 0 or 36000 is split across the wrap. CheckAngle computes the look rotation and tests
 * both intervals. SetAngle must be called before CheckAngle.
 */
namespace game
{
    public class FlameChecker
    {
        private const int FLAME_ANGLE = 1500;
        private const int FLAME_LOWER_BOUND = 0 + FLAME_ANGLE;
        private const int FLAME_UPPER_BOUND = 36000 - FLAME_ANGLE;
        private int _minRotation1;
        private int _maxRotation1;
        private int _minRotation2;
        private int _maxRotation2;

        public FlameChecker()
        {
        }

        public void SetAngle(int rotation)
        {
            // Near 0 the cone wraps: rotation 500 gives [0,2000) and [35000,36000).
            if(rotation >= 0 && rotation < FLAME_LOWER_BOUND)
            {
                _minRotation1 = 0;
                _maxRotation1 = rotation + FLAME_ANGLE;
                _minRotation2 = FLAME_UPPER_BOUND + rotation;
                _maxRotation2 = 36000;
            }
            else if (rotation >= FLAME_UPPER_BOUND && rotation < 36000)
            {
                // Near 36000 the cone wraps the other way: rotation 35500 gives [0,1000) and
                // [34000,36000).
                _minRotation1 = 0;
                _maxRotation1 = -FLAME_UPPER_BOUND + rotation;
                _minRotation2 = rotation - FLAME_ANGLE;
                _maxRotation2 = 36000;
            }
            else
            {
                _minRotation1 = rotation - FLAME_ANGLE;
                _maxRotation1 = rotation + FLAME_ANGLE;
                // Bounds of -1 and -1 make the second interval empty, because no rotation can be
                // >= -1 and < -1 at once.
                _minRotation2 = -1;
                _maxRotation2 = -1;
            }
        }

        public bool CheckAngle(d2.Vector src, d2.Vector dest)
        {
            int rotation = d2.Physics.LookRotation(src, dest);

            return (rotation >= _minRotation1 && rotation < _maxRotation1) 
                || (rotation >= _minRotation2 && rotation < _maxRotation2);
        }
    }
}
