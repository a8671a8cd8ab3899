/*
 * A unit that does not move: after initialization it enters PLACING when its props have place
 * frames, and it settles in STOP once placing ends.
 */
using d2;
using UnityEngine;

namespace game
{
    public class StaticUnit : BaseUnit
    {
        public StaticUnit()
        {

        }

        public override void Init(int id, Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);
        }
        
        protected override void OnInitEnd()
        {
            base.OnInitEnd();
            
            // A place frame of zero or less skips placing entirely.
            if (_props._placeFrame > 0)
            {
                SetState(STATE.PLACING);
                return;
            }
            
            SetState(STATE.STOP);
        }

        protected override void OnPlaceEnd()
        {
            SetState(STATE.STOP);
        }
    }
}
