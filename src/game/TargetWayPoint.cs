/*
 * Temporary detour waypoint that steers a unit to a point just past a corner of a blocking unit's
 * box. GetTarget picks the corner from the blocker's side and the unit's heading quadrant, writing
 * it into the shared static sTarget. Set copies that point and builds a finish line through it,
 * across the approach direction. Arrival is reached when the unit's path since the last check
 * crosses that line. Create and Reset give null or false when the corner falls outside the grid,
 * and GetTarget must run just before Set.
 */
namespace game
{
    public class TargetWayPoint : IWayPoint
    {
        private static d2.Vector sTarget = new d2.Vector();
        private const int RIGHT = 8;
        private const int MARGIN = 10;

        private d2.Vector _target;
        private d2.Vector _oldPos;
        private d2.Vector _normal1;
        private d2.Vector _normal2;

        public TargetWayPoint(BaseUnit unit, BaseUnit hitUnit)
        {
            _target = new d2.Vector();
            _oldPos = new d2.Vector();
            _normal1 = new d2.Vector();
            _normal2 = new d2.Vector();

            Set(unit, hitUnit);
        }

        static public TargetWayPoint Create(BaseUnit unit, BaseUnit hitUnit)
        {
            if (!GetTarget(unit, hitUnit))
                return null;

            return new TargetWayPoint(unit, hitUnit);
        }

        public int GetForwardRotation(BaseUnit unit)
        {
            return d2.Physics.LookRotation(unit._pos, _target);
        }

        public bool CheckArrived(BaseUnit unit)
        {
            // The segment runs from the last checked position to the current one; _oldPos moves
            // forward only while no crossing is found.
            if (d2.LineSegments.CheckIntersect(_oldPos, unit._pos, _normal1, _normal2))
                return true;

            _oldPos.Set(unit._pos);
            return false;
        }

        public bool Reset(BaseUnit unit, BaseUnit hitUnit)
        {
            if (!GetTarget(unit, hitUnit))
                return false;

            Set(unit, hitUnit);
            return true;
        }

        static private bool GetTarget(BaseUnit unit, BaseUnit hitUnit)
        {
            // The left-or-right bit is 0 or 8, and rotation/9000 gives the quadrant 0 to 3. At
            // rotation 13500 a blocker on the left gives 1, on the right 9. A rotation of 36000 or
            // more gives a quadrant of 4 or more and falls to default.
            int status = (unit.CheckLeft(hitUnit) ? 0 : RIGHT) | (unit._rotation / 9000);
            int halfWidth = unit._width / 2;

            switch (status)
            {
                case 0:
                case 2 + RIGHT:
                    // The offset clears both half sizes plus MARGIN. For a 40x40 blocker at (0,0)
                    // and a 20x20 unit, the target is (-40, 40).
                    sTarget.Set(hitUnit._pos._x - hitUnit._width / 2 - halfWidth - MARGIN, hitUnit._pos._y + hitUnit._height / 2 + unit._height / 2 + MARGIN);
                    break;
                case 1:
                case 3 + RIGHT:
                    sTarget.Set(hitUnit._pos._x - hitUnit._width / 2 - halfWidth - MARGIN, hitUnit._pos._y - hitUnit._height / 2 - unit._height / 2 - MARGIN);
                    break;
                case 2:
                case 0 + RIGHT:
                    sTarget.Set(hitUnit._pos._x + hitUnit._width / 2 + halfWidth + MARGIN, hitUnit._pos._y - hitUnit._height / 2 - unit._height / 2 - MARGIN);
                    break;
                case 3:
                case 1 + RIGHT:
                    sTarget.Set(hitUnit._pos._x + hitUnit._width / 2 + halfWidth + MARGIN, hitUnit._pos._y + hitUnit._height / 2 + unit._height / 2 + MARGIN);
                    break;
                default:
                    return false;
            }

            // The target must lie inside the grid, inset by half the unit's width on both axes;
            // otherwise no detour is made.
            if (sTarget._x <= d2.Grid._minX + halfWidth || sTarget._x >= d2.Grid._maxX - halfWidth ||
                sTarget._y <= d2.Grid._minY + halfWidth || sTarget._y >= d2.Grid._maxY - halfWidth)
            {
                return false;
            }

            return true;
        }

        private void Set(BaseUnit unit, BaseUnit hitUnit)
        {
            _target.Set(sTarget);
            _oldPos.Set(unit._pos);

            // The approach vector is tripled and turned both ways by 90 degrees. Unit (0,0) and
            // target (10,0) give dx 30 and dy 0, so the line ends at (10,30) and (10,-30).
            int dx = (_target._x - unit._pos._x) * 3;
            int dy = (_target._y - unit._pos._y) * 3;

            _normal1.Set(_target._x - dy, _target._y + dx);
            _normal2.Set(_target._x + dy, _target._y - dx);
        }
    }
}
