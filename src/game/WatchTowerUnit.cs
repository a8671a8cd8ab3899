/*
 * A NestUnit whose only change is a multi-fire size of 3, set after base initialization.
 */
using d2;

namespace game
{
    public class WatchTowerUnit : NestUnit
    {
        public WatchTowerUnit()
        {

        }

        public override void Init(int id, Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            _multiFireSize = 3;
        }
    }
}
