/*
 * A truck that never targets enemies, drives along its waypoints and dies when only one waypoint
 * remains. On death by any cause it enqueues six units of its own side in two rows of three. Init
 * picks the side's six UIDs and prepares Props for each with the place frame set to 0.
 */
using d2;
using UnityEngine;

namespace game
{
    public class TruckUnit : MobileUnit
    {
        UID[] _unitUids;
        Props[] _unitProps;

        public TruckUnit()
        {

        }

        public override void Init(int id, Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);

            switch (_props._uid)
            {
                case UID.German_Truck:
                    {
                        _unitUids = new UID[] { UID.German_Infantry, UID.German_Infantry, UID.German_Captain, UID.German_Captain, UID.German_Grenade, UID.German_Support };
                    }
                    break;

                case UID.US_Truck:
                    {
                        _unitUids = new UID[] { UID.US_Infantry, UID.US_Infantry, UID.US_Captain, UID.US_Captain, UID.US_Grenade, UID.US_Support };
                    }
                    break;
            }

            _unitProps = new Props[_unitUids.Length];

            for (int i = 0; i < _unitUids.Length; ++i)
            {
                _unitProps[i] = Stat.GetNew(_unitUids[i]);
                _unitProps[i]._placeFrame = 0;
            }

            _destroyDelayFrame = 25;
        }

        protected override void OnMove()
        {
            MoveForward();

            if (_lastWayPoint.CheckArrived(this))
            {
                RemoveLastWayPoint();

                // Once removals leave a single waypoint, the truck dies with ATTACK_TYPE.N, and
                // that death triggers the deploy in OnDie.
                if (_wayPoints.Count == 1)
                {
                    Die(ATTACK_TYPE.N);
                    return;
                }
            }

            if (CheckCollision())
            {
                return;
            }
            CheckFront();
        }

        protected override void OnDie(ATTACK_TYPE attackType)
        {
            base.OnDie(attackType);

            // Starting from x0, the first row lands at x0-100, x0 and x0+100. The second row is
            // shifted 100 in y, downward for SIDE.DOWN and upward otherwise, and again sits at
            // x0-100, x0 and x0+100.
            Vector createPos = new Vector(_pos);
            createPos._x -= 100;
            CreateUnit(0, createPos);
            createPos._x += 100;
            CreateUnit(1, createPos);
            createPos._x += 100;
            CreateUnit(2, createPos);
            createPos._y += _side == SIDE.DOWN ? -100 : 100;
            createPos._x -= 200;
            CreateUnit(3, createPos);
            createPos._x += 100;
            CreateUnit(4, createPos);
            createPos._x += 100;
            CreateUnit(5, createPos);
        }

        protected override Unit GetNearestEnemy()
        {
            return null;
        }

        protected void CreateUnit(int idx, Vector pos)
        {
            // Population is counted, one per unit, before the create is queued.
            BaseUnit.AddPopulation(_side, _unitProps[idx], 1);
            GameLogic.EnqueueCreateUnit(_unitUids[idx], _side, _unitProps[idx], pos);
        }
    }
}
