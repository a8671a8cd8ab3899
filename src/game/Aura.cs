namespace game
{
    /// <summary>
    /// Effects that zones put on units each frame; each lasts until the frame after it was last
    /// set. STUN and SMOKE hold a unit in place (it cannot fire), FLARE lets it see through fog.
    /// </summary>
    public class Aura
    {
        public enum TYPE { STUN, FLARE, SMOKE }

        private int[] _endFrame = new int[] { -1, -1, -1 };

        public void Set(TYPE type)
        {
            _endFrame[(int)type] = GameLogic.Frame + 1;
        }

        public bool Check(TYPE type)
        {
            return _endFrame[(int)type] >= GameLogic.Frame;
        }
    }
}
