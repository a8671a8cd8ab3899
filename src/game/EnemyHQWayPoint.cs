/*
 * Waypoint that steers a unit toward the opposing headquarters point: (0, 1500) when the opponent
 * is UP, otherwise (0, -1500). It recomputes the heading from the unit's current position on every
 * call and never reports arrival.
 */
namespace game
{
    public class EnemyHQWayPoint : IWayPoint
    {
        private static d2.Vector _targetUp = new d2.Vector(0, 1500);
        private static d2.Vector _targetDown = new d2.Vector(0, -1500);

        private d2.Vector _target;

        public EnemyHQWayPoint(BaseUnit unit)
        {
            _target = unit.OppSide == SIDE.UP ? _targetUp : _targetDown;
        }

        public int GetForwardRotation(BaseUnit unit)
        {
            return d2.Physics.LookRotation(unit._pos, _target);
        }

        public bool CheckArrived(BaseUnit unit)
        {
            return false;
        }
    }
}
