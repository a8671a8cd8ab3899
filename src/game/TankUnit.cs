/*
 * A tank that fires single shots and chooses at Init how it turns. UIDs in the turret list aim
 * with the turret alone and turn body and turret together when moving. Any other UID aims and
 * moves by turning the whole body, with turret rotation fixed at 0. The choice is stored in two
 * delegates, so RotateToTarget and RotateToMove depend on Init having run.
 */
using d2;

namespace game
{
    public class TankUnit : MobileUnit
    {
        /// <summary>
        /// Each delegate returns the finished flag passed out of GetRotationToTarget.
        /// </summary>
        protected delegate bool RotateToDlg();
        protected RotateToDlg _rotateToTarget;
        protected RotateToDlg _rotateToMove;

        public TankUnit()
        {

        }

        public override void Init(int id, Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            // UIDs outside this list take the default branch and turn the whole body.
            switch (_props._uid)
            {
                case UID.US_M10:
                case UID.US_M4E8:
                case UID.US_M26:
                case UID.US_M4A3:
                case UID.German_Panther:
                case UID.German_Tiger:
                case UID.German_KingTiger:
                    {
                        _turret = true;
                        _turretRotation = _rotation;
                        _rotateToTarget = RotateTurretToTarget;
                        _rotateToMove = RotateBodyTurretToMove;
                    }
                    break;

                default:
                    {
                        _turret = false;
                        _turretRotation = 0;
                        _rotateToTarget = RotateBodyToTarget;
                        _rotateToMove = RotateBodyToMove;
                    }
                    break;
            }

            _destroyDelayFrame = 25;
        }

        protected override void Fire()
        {
            FireSingle();
        }

        protected override bool RotateToTarget()
        {
            return _rotateToTarget();
        }

        protected bool RotateTurretToTarget()
        {
            // The turret aims from its current rotation toward the target, with the step taken
            // from GetRotationToTarget using _props._rotateSpeed.
            int rotation = Physics.LookRotation(_pos, _target._pos);
            bool isEnded = false;
            Rotate(ref _turretRotation, GetRotationToTarget(_turretRotation, rotation, _props._rotateSpeed, out isEnded));
            _view.OnRotate(_rotation, _turretRotation);
            return isEnded;
        }

        protected bool RotateBodyToTarget()
        {
            int rotation = Physics.LookRotation(_pos, _target._pos);
            bool isEnded = false;
            Rotate(GetRotationToTarget(_rotation, rotation, _props._rotateSpeed, out isEnded));
            _view.OnRotate(_rotation, _turretRotation);
            return isEnded;
        }

        protected override bool RotateToMove()
        {
            return _rotateToMove();
        }

        protected bool RotateBodyToMove()
        {
            bool isEnded = false;

            Rotate(GetRotationToTarget(_rotation, _forwardRotation, _props._rotateSpeed, out isEnded));
            _view.OnRotate(_rotation, _turretRotation);
            return isEnded;
        }

        /// <summary>
        /// The step is computed from the body's heading and applied to both body and turret, so the
        /// angle between them stays the same.
        /// </summary>
        protected bool RotateBodyTurretToMove()
        {
            bool isEnded = false;
            int rotTogo = GetRotationToTarget(_rotation, _forwardRotation, _props._rotateSpeed, out isEnded);

            Rotate(rotTogo);
            Rotate(ref _turretRotation, rotTogo);
            _view.OnRotate(_rotation, _turretRotation);
            return isEnded;
        }
    }
}
