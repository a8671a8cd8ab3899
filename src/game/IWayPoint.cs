/*
 * Waypoint contract: a unit's facing rotation and whether it has arrived.
 */
namespace game
{
    public interface IWayPoint
    {
        int GetForwardRotation(BaseUnit unit);
        bool CheckArrived(BaseUnit unit);
    }
}
