/*
 * A stationary mine that, while stopped, checks the grid cells it covers for units on the opposing
 * layer mask. On the first such unit whose bounding box overlaps its own, it deals splash damage
 * once and dies. Init must run before Update because it fills the cell list and the AABB.
 */
using System.Collections.Generic;
using d2;

namespace game
{
    public class MineUnit : BaseUnit
    {
        bool _exploded;

        List<Cell> _cells = new List<Cell>();

        public MineUnit()
        {
        }

        public override void Init(int id, Vector pos, SIDE side, Props props,
            IUnitView view)
        {
            _view = view;
            _props = props;
            _side = side;

            // One bit per side, so a side value of 2 gives mask 4.
            Initialize(id, 1 << (int) _side, pos,
                GetRotationBySide(_side), _props._width, _props._height, false);
            // Cells are captured once at placement and never refreshed.
            Grid.GetCellList(pos, _cells);
            
            _aabb = new AABB();
            _aabb.Init(_props._width, _props._height);
            SetAABB();

            _exploded = false;
            _damage = new Damage(this);
            _destroyDelayFrame = 25;
            _state = STATE.STOP;
        }

        public override void Update()
        {
            if (Mission.GameOver)
                return;

            switch (_state)
            {
                case STATE.STOP:     OnStop();    break;
                case STATE.DEAD:     OnDead();    break;
                // A destroyed mine does nothing more, and any other state takes no action.
                case STATE.DESTROY:  return;
            }
        }
        protected override void OnStop()
        {
            if (_exploded)
                return;

            foreach (var cell in _cells)
            {
                foreach (var unit in cell._units)
                {
                    if ((unit._layerMask & OppLayerMask) != 0)
                    {
                        if (_aabb.CheckCollision(unit._aabb))
                        {
                            Explode();
                            return;
                        }
                    }
                }
            }
        }
        void Explode()
        {
            if (_exploded)
                return;

            // The flag is set before the damage and death, so a repeated call cannot explode
            // twice.
            _exploded = true;
            SplashDamage(_pos, _props._radius, OppLayerMask);
            _view.OnFire(0, 0, 0, null);
            Die(ATTACK_TYPE.N);
        }
    }
}
