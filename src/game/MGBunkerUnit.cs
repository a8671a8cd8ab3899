/*
 * Stationary machine-gun bunker that fires only inside a fixed fan facing the opposing side. Init
 * works out the fan's angle limits and a bounding rectangle once. OnStop drops a target that
 * leaves the fan or no longer exists, and on odd frames looks for a new one. GetNearestEnemy takes
 * fan candidates sorted by distance and returns the first with a clear line that this side can
 * see. The static helpers share the _fireCells buffer, whose contents every OverlapFan call
 * replaces.
 */
using System;
using System.Collections.Generic;

namespace game
{
    public class MGBunkerUnit : NestUnit
    {
        /// <summary>
        /// The code treats 36000 as a full turn, so 4500 is an eighth of a turn.
        /// </summary>
        protected const int ANGLE = 4500;
        protected int _minAngle;
        protected int _maxAngle;
        protected d2.Vector _minPos;
        protected d2.Vector _maxPos;

        static public List<d2.Cell> _fireCells = new List<d2.Cell>();

        public MGBunkerUnit() : base() { }

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            // A DOWN bunker covers rotations 4500 to 13500, toward positive y. An UP bunker covers
            // 22500 to 31500, toward negative y. The rectangle spans the fan's x extent and runs
            // from the bunker out to maxRange on y.
            if (_side == SIDE.DOWN)
            {
                _minAngle = ANGLE;
                _maxAngle = 18000 - ANGLE;
                _minPos = new d2.Vector(_pos._x + (int)(_props._maxRange * d2.Math.Cos(_maxAngle)), _pos._y);
                _maxPos = new d2.Vector(_pos._x + (int)(_props._maxRange * d2.Math.Cos(_minAngle)), _pos._y + _props._maxRange);
            }
            else
            {
                _minAngle = 18000 + ANGLE;
                _maxAngle = 36000 - ANGLE;
                _minPos = new d2.Vector(_pos._x + (int)(_props._maxRange * d2.Math.Cos(_minAngle)), _pos._y - _props._maxRange);
                _maxPos = new d2.Vector(_pos._x + (int)(_props._maxRange * d2.Math.Cos(_maxAngle)), _pos._y);
            }
        }

        protected override void OnStop()
        {
            if (_target != null)
            {
                // The id is checked through physics because the stored object may belong to a unit
                // that has since been removed.
                if (d2.Physics.Exist(_targetId) && CheckInAngle(_pos, _target._pos, _minAngle, _maxAngle))
                {
                    if (RotateToTarget())
                        Fire();
                }
                else
                {
                    _target = null;
                }
            }

            // Searching only on odd frames halves the query cost. If no enemy is found, OnStopEnd
            // runs.
            if (GameLogic.OddFrame && _target == null)
            {
                d2.Unit unit = GetNearestEnemy();
                if (unit == null)
                    OnStopEnd();
                else
                {
                    _target = (BaseUnit)unit;
                    _targetId = _target._id;
                }
            }
        }

        override protected d2.Unit GetNearestEnemy()
        {
            OverlapFan(_pos, _minPos, _maxPos, _minAngle, _maxAngle, _props._maxRange, OppLayerMask, _enemiesInRange);

            foreach (d2.Unit unit in _enemiesInRange)
            {
                // A candidate counts only if the first unit the line hits is that candidate, so
                // any unit in between blocks the shot.
                BaseUnit hit = (BaseUnit)d2.Physics.Linecast(_pos, unit._pos, TargetLayerMask, _hitPos);
                if (hit != null && hit._id == unit._id && hit.GetVisibleBySide(_side))
                    return unit;
            }
            return null;
        }

        public static void OverlapFan(d2.Vector pos, d2.Vector minPos, d2.Vector maxPos, int minAngle, int maxAngle, int maxRange, int layerMask, List<d2.Unit> ret)
        {
            // Squared distances are compared to avoid square roots.
            int maxRangePow2 = d2.Math.Pow2(maxRange);

            ret.Clear();
            // The cells cover the fan's bounding rectangle; the angle test then removes units in
            // the corners outside the fan.
            d2.Grid.GetCellRectList(minPos, maxPos, _fireCells);
            foreach (d2.Cell cell in _fireCells)
            {
                foreach (d2.Unit unit in cell._units)
                {
                    if ((unit._layerMask & layerMask) == 0)
                        continue;

                    if (!CheckInAngle(pos, unit._pos, minAngle, maxAngle))
                        continue;

                    int d = pos.DistancePow2(unit._pos);
                    if (d <= maxRangePow2)
                    {
                        // The distance is stored on the unit for the sort comparer.
                        unit._distancePow2 = d;
                        ret.Add(unit);
                    }
                }
            }

            ret.Sort(d2.Unit.CompareDistancePow2);
        }

        public static bool CheckInAngle(d2.Vector src, d2.Vector target, int minAngle, int maxAngle)
        {
            int rotation = d2.Physics.LookRotation(src, target);
            // Both limits are inclusive. The range cannot wrap past zero, because the test needs
            // minAngle <= rotation <= maxAngle.
            return !(rotation < minAngle || rotation > maxAngle);
        }
    }
}
