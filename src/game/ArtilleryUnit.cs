/*
 * Each strike fires the base class's Fire and then adds two more howitzer shells, 100 units either
 * side of this unit's x. The extra shells use a copy of this unit's props recast as HowitzerShell
 * with no sight.
 */
namespace game
{
    /// <summary>
    /// A heavier strike from off the map: like ArtilleryLightUnit, but three shells land side by
    /// side, 100 apart.
    /// </summary>
    public class ArtilleryUnit : ArtilleryLightUnit
    {
        private Props _sideShellProps;
        private d2.Vector _sideTarget = new d2.Vector();

        public ArtilleryUnit() { }

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            _sideShellProps = new Props(props);
            _sideShellProps._uid = UID.HowitzerShell;
            _sideShellProps._sight = 0;
        }

        protected override void Fire()
        {
            base.Fire();

            // dx takes only -100 and +100. _sideTarget can be reused for both shells because
            // BallisticProps copies the target into its own Vector.
            for (int dx = -100; dx <= 100; dx += 200)
            {
                _sideTarget.Set(_pos._x + dx, _pos._y);
                GameLogic.EnqueueCreateUnit(UID.HowitzerShell, _side, new BallisticProps(_sideShellProps, _sideTarget, ARTILLERY_SPEED), _hitPos);
            }
        }
    }
}
