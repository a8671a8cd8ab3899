/*
 * Controls a mobile flamethrower. Fire checks the cooldown and that a raycast along the current
 * heading hits the current target first, then starts the view effect and enters FIRING. OnFiring
 * waits FLAME_DELAY_FRAME frames after that shot. It then hits every opposing unit that is inside
 * a circle covering the flame line and inside the FlameChecker cone, queues the deploy unit at the
 * flame tip, and moves to REBOUND. On death the unit also deals splash damage around itself.
 */
using System.Collections.Generic;

namespace game
{
    public class FlameUnit : MobileUnit
    {
        private const int FLAME_DELAY_FRAME = 8;

        private List<d2.Unit> _hitUnits = new List<d2.Unit>();
        private FlameChecker _flameChecker = new FlameChecker();
        private d2.Vector _flamePos = new d2.Vector();
        private d2.Vector _midPos = new d2.Vector();

        public FlameUnit()
        {
        }

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            _destroyDelayFrame = 25;
        }

        protected override void Fire()
        {
            if (GameLogic.Frame - _lastFireFrame < _props._fireCoolFrame)
            {
                return;
            }

            // The ray reports its first hit, so if another unit blocks it or nothing is hit, the
            // target is dropped.
            BaseUnit target = d2.Physics.Raycast(_pos, _rotation, _props._maxRange, TargetLayerMask, _hitPos) as BaseUnit;
            if(target == null || target._id != _target._id)
            {
                _target = null;
                return;
            }

            _view.OnFire(_rotation, _turretRotation, 0, null);

            _lastFireFrame = GameLogic.Frame;

            SetState(STATE.FIRING);
        }

        protected override void OnFiring()
        {
            // The delay counts from the shot in Fire: a shot at frame 100 deals damage at frame
            // 108.
            if (GameLogic.Frame - _lastFireFrame < FLAME_DELAY_FRAME)
            {
                return;
            }

            _flamePos.SetByRotation(_rotation, _props._maxRange, _pos);
            // A circle of radius half the range plus 5, centred on the midpoint, covers the whole
            // segment from _pos to the flame tip. For range 40 that is radius 25 around a point 20
            // ahead.
            _midPos.Set((_pos._x + _flamePos._x) / 2, (_pos._y + _flamePos._y) / 2);
            d2.Physics.OverlapCircle(_midPos, _props._maxRange / 2 + 5, OppLayerMask, _hitUnits);
            _flameChecker.SetAngle(_rotation);
            foreach (d2.Unit unit in _hitUnits)
            {
                // The unit skips itself, and the angle test narrows the circle to the flame cone.
                if (_id != unit._id && _flameChecker.CheckAngle(_pos, unit._pos))
                {
                    (unit as BaseUnit).Hit(_damage);
                }
            }

            GameLogic.EnqueueCreateUnit(_props._deploy, _side, Stat.GetRef(_props._deploy), _flamePos);
            SetState(STATE.REBOUND);
        }

        protected override void OnDie(ATTACK_TYPE attackType)
        {
            base.OnDie(attackType);
            SplashDamage(_pos, _props._radius, OppLayerMask);
        }

        protected override bool RotateToTarget()
        {
            // The hull turns at once and always reports that it is aimed.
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
