/*
 * Builds a side-less static obstacle that occupies a square of grid cells and has no behaviour of
 * its own. Create makes Props with equal width and height and a fixed weight, hands them to
 * InvokeInit, and then adds the unit to every grid cell in the square around pos except the cell
 * containing pos. Init fills all unit state itself instead of calling base.Init, and takes the
 * rotation from ROTATIONS by unit id. Every behaviour override is empty or returns null or false,
 * so none of these hooks does anything for this unit.
 */
using System.Collections.Generic;

namespace game
{
    public class BuildingUnit : StaticUnit
    {
        private const int BUILDING_WEIGHT = 100;
        /// <summary>
        /// Init indexes this table directly by unit id, so the id must be 0 to 4; any other id
        /// throws an index exception.
        /// </summary>
        private static readonly int[] ROTATIONS = new int[] { 28000, 28000, 19000, 1000, 10000 };

        public BuildingUnit()
        {
        }

        /// <summary>
        /// Only width is used for the footprint, so the unit is always square.
        /// </summary>
        public static void Create(int unitId, d2.Vector pos, int width, IUnitView unitView)
        {
            BuildingUnit unit = new BuildingUnit();

            Props props = new Props();
            props._uid = UID.Building;
            props._width = width;
            props._height = width;
            props._weight = BUILDING_WEIGHT;

            unit.InvokeInit(unitId, pos, SIDE.NONE, props, unitView);
            // Integer halving sets the corners: width 5 at (10,10) gives (8,8) and (12,12).
            d2.Vector leftUp = new d2.Vector(pos._x - (width / 2), pos._y - (width / 2));
            d2.Vector rightDown = new d2.Vector(pos._x + (width / 2), pos._y + (width / 2));
            List<d2.Cell> cells = new List<d2.Cell>();
            d2.Grid.GetCellRectList(leftUp, rightDown, cells);

            d2.Cell currentCell = d2.Grid.GetCell(pos);

            foreach (d2.Cell cell in cells)
            {
                // The cell containing pos gets no Add here; only the other cells in the rectangle
                // are given the unit.
                if (cell == currentCell)
                {
                    continue;
                }
                cell.Add(unit);
            }

        }

        /// <summary>
        /// The layer mask is the bit for _side, which is SIDE.NONE when the unit comes from Create.
        /// </summary>
        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            _view = view;
            _props = props;
            _side = side;
            _state = STATE.NONE;
            _curHp = _props._hp;
            _altitude = 0;

            _turret = false;
            _target = null;
            _targetId = -1;
            _lastFireFrame = 0;
            _placeFrame = GameLogic.Frame;
            _multiFireCount = 0;
            _multiFireSize = 5;

            Initialize(id, (1 << (int)_side), pos, ROTATIONS[id], _props._width, _props._height, true);

            // Props built by Create leave _speed at 0, so the speed passed here is zero for those
            // buildings.
            _forward = d2.Vector.CreateByRotation(_rotation, _props._speed);
            _checker = new d2.Vector();
            _hitPos = new d2.Vector();
            SetForwardRotation(_rotation);
            _turretRotation = _rotation;
            _aura = new Aura();
            _damage = new Damage(this);
            _currentSpeed = 0;
            _weight = _props._weight;
        }

        protected override void OnInitEnd()
        {
        }

        public override void Update()
        {
        }

        protected override void OnPlacing()
        {
        }

        protected override void OnPlaceEnd()
        {
        }

        protected override void OnMove()
        {
        }

        protected override void OnStop()
        {
        }

        protected override void OnStopEnd()
        {
        }

        protected override void OnFiring()
        {
        }

        protected override void OnRebound()
        {
        }

        protected override void OnDead()
        {
        }

        protected override void Fire()
        {
        }

        protected override void Die(ATTACK_TYPE attackType = ATTACK_TYPE.N)
        {
        }

        protected override void DestroyUnit()
        {
        }

        protected override void OnDie(ATTACK_TYPE attackType)
        {
        }

        public override void SetState(BaseUnit.STATE state)
        {
        }

        public override void Hit(Damage damage)
        {
        }

        protected override d2.Unit GetNearestEnemy()
        {
            return null;
        }

        protected override bool RotateToTarget()
        {
            return false;
        }

        protected override bool RotateToMove()
        {
            return false;
        }
    }
}
