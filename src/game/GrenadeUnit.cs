/*
 * Mobile unit that throws grenades in two phases. Fire checks cooldown, line and visibility, plays
 * the throw, records where the target stands and enters FIRING. OnFiring waits a fixed delay, then
 * queues a ballistic shell aimed at that recorded spot. Both rotation overrides snap in one step
 * and return true.
 */
namespace game
{
	public class GrenadeUnit : MobileUnit
	{
		private const int GRENADE_DISTANCE = 20;
		private const int GRENADE_DELAY_FRAME = 15;

		private int _fireDistance;
        private d2.Vector _firePoint = new d2.Vector();
		private d2.Vector _targetPos = new d2.Vector();

        public GrenadeUnit() : base() {}

		public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
		{
			base.Init(id, pos, side, props, view);
            _fireDistance = GRENADE_DISTANCE;
            _destroyDelayFrame = 25;
		}

		override protected void Fire()
		{
			// The cooldown is counted in frames since the last throw.
			if (GameLogic.Frame - _lastFireFrame < _props._fireCoolFrame)
			{
				return;
			}

			if (!LineRectIntersect(_pos, _rotation, _props._maxRange, _target)  
			    || !_target.GetVisibleBySide(_side))
			{
				_target = null;
				return;
			}

			_view.OnFire(_rotation, _turretRotation, 0, null);
			_lastFireFrame = GameLogic.Frame;
			SetState(STATE.FIRING);
			// The position is copied at throw time, so the shell lands where the target stood even
			// if it moves during the delay.
			_targetPos.Set(_target._pos);
		}

		override protected void OnFiring()
		{
			// The shell is queued 15 frames after Fire; a throw at frame 100 queues it at frame
			// 115.
			if (GameLogic.Frame - _lastFireFrame < GRENADE_DELAY_FRAME)
			{
				return;
			}

            // The shell starts 20 units ahead of the unit along its current rotation.
            _firePoint.SetByRotation(_rotation, _fireDistance, _pos);
			GameLogic.EnqueueCreateUnit(_props._deploy, _side, new BallisticProps(Stat.GetRef(_props._deploy), _targetPos, 25), _firePoint);
			SetState(STATE.REBOUND);
		}

		override protected d2.Unit GetNearestEnemy()
		{
			// Only enemies between minimum and maximum range are listed, and the first one visible
			// to this side is returned.
			d2.Physics.OverlapDonut(_pos, _props._minRange, _props._maxRange, OppLayerMask, _enemiesInRange);
			foreach (d2.Unit unit in _enemiesInRange)
			{
				if (((BaseUnit)unit).GetVisibleBySide(_side))
					return unit;
			}
			return null;
		}

        protected override bool RotateToTarget()
        {
            _rotation = d2.Physics.LookRotation(_pos, _target._pos);
            _view.OnRotate(_rotation, _turretRotation);
            return true;
        }

        protected override bool RotateToMove()
        {
            _rotation = _forwardRotation;
            _view.OnRotate(_rotation, _turretRotation);
            return true;
        }
	}
}
