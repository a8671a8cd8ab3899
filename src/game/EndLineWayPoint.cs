/*
 * Waypoint that counts as reached once a unit crosses the far end line on the y axis for its side,
 * and whose heading is the side's fixed forward rotation. The arrival test and heading are fixed
 * in the constructor, so the unit's side must already be set when the waypoint is built.
 */
namespace game
{
    public class EndLineWayPoint : IWayPoint
    {
        public const int UP_END = -1200;
        public const int DOWN_END = 1200;
        private const int MARGIN = 100;

        private delegate bool CheckArrivedDlg(BaseUnit unit);
        private CheckArrivedDlg _checkArrived;
        private int _forwardRotation;

        public EndLineWayPoint(BaseUnit unit)
        {
            if (unit.Side == SIDE.UP)
            {
                // UP units count as arrived at y <= -1200 and DOWN units at y >= 1200. For
                // example, a DOWN unit at y 1199 has not arrived, but at 1200 it has.
                _checkArrived = CheckArrivedEndLineUp;
            }
            else
            {
                _checkArrived = CheckArrivedEndLineDown;                
            }

            _forwardRotation = BaseUnit.GetRotationBySide(unit.Side);
        }

        public int GetForwardRotation(BaseUnit unit)
        {
            return _forwardRotation;
        }

        public bool CheckArrived(BaseUnit unit)
        {
            return _checkArrived(unit);
        }

        private bool CheckArrivedEndLineUp(BaseUnit unit)
        {
            return unit._pos._y <= UP_END;
        }

        private bool CheckArrivedEndLineDown(BaseUnit unit)
        {
            return unit._pos._y >= DOWN_END;
        }
    }
}
