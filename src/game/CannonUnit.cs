/*
 * Implements static artillery that lobs shells at visible enemies in a ring between min and max
 * range. OnStop keeps the current target while it still exists and is visible, rotating and firing
 * at it. On odd frames without a target it searches for one, and ends the stop if none is found.
 * Fire checks the cooldown, checks the line and visibility again, then queues a shell of the
 * deploy type with ballistic props aimed at the target position. The shell spawns a set distance
 * along the barrel. Mortar and Howitzer differ here only in that muzzle distance.
 */
namespace game
{
    public class CannonUnit : StaticUnit
    {
        private const int MORTAR_DISTANCE = 45;
        private const int HOWITZER_DISTANCE = 66;

        /// <summary>
        /// Stays 0 for any uid other than Mortar or Howitzer, so those shells spawn at the unit's
        /// own position.
        /// </summary>
        private int _fireDistance;
        private Props _shellProps;
        private d2.Vector _firePoint = new d2.Vector();

        public CannonUnit()
        {
        }

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            switch (_props._uid)
            {
                case UID.Mortar:
                    _fireDistance = MORTAR_DISTANCE;
                    break;
                case UID.Howitzer:
                    _fireDistance = HOWITZER_DISTANCE;
                    break;
            }

            // The shell props are looked up once by deploy uid and reused for every shot.
            _shellProps = Stat.GetRef(_props._deploy);
            _destroyDelayFrame = 25;
        }

        protected override void OnStop()
        {
            if (_target != null)
            {
                // The target is dropped once its id no longer exists in physics or it is hidden
                // from this side.
                if (d2.Physics.Exist(_targetId) && _target.GetVisibleBySide(_side))
                {
                    if (RotateToTarget())
                    {
                        Fire();
                    }
                }
                else
                {
                    _target = null;
                }
            }

            // The search runs only on odd frames. A target found here is first aimed at on the
            // next OnStop call.
            if (GameLogic.OddFrame && (_target == null))
            {
                BaseUnit target = GetNearestEnemy() as BaseUnit;

                if (target == null)
                {
                    OnStopEnd();
                }
                else
                {
                    _target = target;
                    _targetId = _target._id;
                }
            }
        }

        protected override void Fire()
        {
            // With _fireCoolFrame 50 and a last shot at frame 100, a call at frame 140 returns
            // because 40 < 50.
            if (GameLogic.Frame - _lastFireFrame < _props._fireCoolFrame)
            {
                return;
            }

            // If the LineRectIntersect test along the current rotation up to max range fails, or
            // the target is hidden, the target is cleared and no shot is made.
            if (!LineRectIntersect(_pos, _rotation, _props._maxRange, _target) || !_target.GetVisibleBySide(_side))
            {
                _target = null;
                return;
            }

            _firePoint.SetByRotation(_rotation, _fireDistance, _pos);
            // The shell is queued, not created at once, and is aimed at the target's position at
            // the moment of firing.
            GameLogic.EnqueueCreateUnit(_props._deploy, _side, new BallisticProps(_shellProps, _target._pos, 25), _firePoint);
            _view.OnFire(_rotation, _turretRotation, 0, null);

            _lastFireFrame = GameLogic.Frame;
            SetState(STATE.REBOUND);
        }

        protected override d2.Unit GetNearestEnemy()
        {
            // OverlapDonut fills _enemiesInRange with opposing units between min and max range.
            // The first visible one in list order is returned.
            d2.Physics.OverlapDonut(_pos, _props._minRange, _props._maxRange, OppLayerMask, _enemiesInRange);
            foreach (d2.Unit unit in _enemiesInRange)
            {
                if ((unit as BaseUnit).GetVisibleBySide(_side))
                {
                    return unit;
                }
            }

            return null;
        }
    }
}
