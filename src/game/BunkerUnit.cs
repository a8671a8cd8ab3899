/*
 * Makes a static unit into a turret that fires in bursts. After base setup it enables the turret,
 * sets a burst size of 5 and a 25-frame destroy delay. Fire always goes through FireMulti.
 */
namespace game
{
    public class BunkerUnit : StaticUnit
    {

       public BunkerUnit()
       {
       }

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            _turret = true;
            _turretRotation = _rotation;
            _multiFireSize = 5;
            _destroyDelayFrame = 25;
        }

        protected override void Fire()
        {
            FireMulti();
        }

        /// <summary>
        /// Only the turret turns, and it turns at once to face the target, so firing never waits on
        /// rotation; _target must be non-null.
        /// </summary>
        protected override bool RotateToTarget()
        {
            _turretRotation = d2.Physics.LookRotation(_pos, _target._pos);
            return true;
        }
    }
}
