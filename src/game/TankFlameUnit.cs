/*
 * A flame tank. Fire checks the cooldown and casts a ray along the turret, then records the fire
 * frame and switches to FIRING. OnFiring waits FLAME_DELAY_FRAME frames, damages enemies inside
 * the flame's cone and spawns the deploy unit at the flame's end before switching to REBOUND. The
 * turret and body rotate separately, and the unit deals splash damage around itself when it dies.
 */
using d2;
using System.Collections.Generic;

namespace game
{
    public class TankFlameUnit : MobileUnit
    {
        const int FLAME_DELAY_FRAME = 8;
        List<Unit> _hitUnits = new List<Unit>();
        FlameChecker _flameChecker = new FlameChecker();
        Vector _flamePos = new Vector();
        Vector _midPos = new Vector();

        public TankFlameUnit()
        {

        }

        public override void Init(int id, Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            _turret = true;
            _turretRotation = _rotation;
            _destroyDelayFrame = 25;
        }

        protected override void Fire()
        {
            if (GameLogic.Frame - _lastFireFrame < _props._fireCoolFrame)
            {
                return;
            }

            // The tank fires only when the first unit the ray meets within max range is the
            // current target; anything else, including a miss, drops the target.
            var target = (BaseUnit)Physics.Raycast(_pos, _turretRotation, _props._maxRange, TargetLayerMask, _hitPos);

            if (target == null || target._id != _target._id)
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
            if (GameLogic.Frame - _lastFireFrame < FLAME_DELAY_FRAME)
            {
                return;
            }
            
            // The flame end lies max range ahead along the turret. The search circle is centered
            // halfway there with a radius of half the range plus 5, so with a range of 200 a
            // circle of radius 105 around the midpoint covers the whole segment.
            _flamePos.SetByRotation(_turretRotation, _props._maxRange, _pos);
            _midPos.Set((_pos._x + _flamePos._x) / 2, (_pos._y + _flamePos._y) / 2);
            Physics.OverlapCircle(_midPos, _props._maxRange / 2 + 5, OppLayerMask, _hitUnits);
            // The circle selects more than the flame covers, so CheckAngle then keeps only the
            // units within the angle set from the turret rotation.
            _flameChecker.SetAngle(_turretRotation);

            foreach (var unit in _hitUnits)
            {
                if (_id == unit._id)
                {
                    continue;
                }
                
                if (!_flameChecker.CheckAngle(_pos, unit._pos))
                {
                    continue;
                }

                ((BaseUnit)unit).Hit(_damage);
            }
            
            // The deploy unit is spawned at the flame end using its referenced props.
            GameLogic.EnqueueCreateUnit(_props._deploy, _side, Stat.GetRef(_props._deploy), _flamePos);
            SetState(STATE.REBOUND);
        }

        protected override bool RotateToTarget()
        {
            int rotation = Physics.LookRotation(_pos, _target._pos);
            bool isEnded = false;
            Rotate(ref _turretRotation, GetRotationToTarget(_turretRotation, rotation, _props._rotateSpeed, out isEnded));
            _view.OnRotate(_rotation, _turretRotation);
            return isEnded;
        }

        protected override bool RotateToMove()
        {
            bool isEnded = false;
            int rotTogo = GetRotationToTarget(_rotation, _forwardRotation, _props._rotateSpeed, out isEnded);

            Rotate(rotTogo);
            // Applying the same step to both body and turret keeps the turret's offset from the
            // body while turning.
            Rotate(ref _turretRotation, rotTogo);
            _view.OnRotate(_rotation, _turretRotation);
            return isEnded;
        }

        protected override void OnDie(ATTACK_TYPE attackType)
        {
            base.OnDie(attackType);
            SplashDamage(_pos, _props._radius, OppLayerMask);
        }
    }
}
