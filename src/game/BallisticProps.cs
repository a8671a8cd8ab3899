namespace game
{
    /// <summary>
    /// Props of a shell in flight: a copy of the shell's props, the landing point (copied) and the
    /// flight speed in world units per frame.
    /// </summary>
    public class BallisticProps : Props
    {
        public d2.Vector _target;

        public BallisticProps(Props src, d2.Vector target, int speed) : base(src)
        {
            _target = new d2.Vector(target);
            _speed = speed;
        }
    }
}
