namespace game
{
    /// <summary>
    /// Infantry squad member: walks the waypoints, turns at once and fires single shots.
    /// </summary>
    public class SoldierUnit : MobileUnit
    {
        public SoldierUnit() : base() { }

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            // Long enough for the death animation.
            _destroyDelayFrame = 25;
        }

        protected override void Fire()
        {
            FireSingle();
        }
    }
}
