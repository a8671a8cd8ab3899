/*
 * Implements a timed ground zone that stuns and damages opposing units around its position. Init
 * caches the grid cells under the square of the radius and the squared radius. The cells are
 * fetched once, so only units in those cells are ever checked. Update counts down _lifeFrame and
 * dies once it reaches zero. It builds a mask with bit 1 during the early stun window and bit 2
 * when the fire cooldown has passed. The mask picks a stun-only, damage-only or combined pass over
 * the cached cells.
 */
using System.Collections.Generic;

namespace game
{
    public class FlameZoneUnit : BaseUnit
    {
        /// <summary>
        /// Squared radius, compared against squared distances so no square root is needed.
        /// </summary>
        private int _radiusPow2;
        private int _lifeFrame;
        private int _stunDisableFrame;
        private List<d2.Cell> _cells = new List<d2.Cell>();
        private d2.Vector _v = new d2.Vector();

        public FlameZoneUnit() { }

        public override void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            _view = view;
            _props = props;
            _side = side;

            Initialize(id, 1 << (int)_side, pos, GetRotationBySide(_side), _props._width, _props._height, false);
            d2.Grid.GetCellRectList(new d2.Vector(pos._x - _props._radius, pos._y - _props._radius), new d2.Vector(pos._x + _props._radius, pos._y + _props._radius), _cells);
            _radiusPow2 = d2.Math.Pow2(_props._radius);
            _lifeFrame = _props._lifeFrame;
            // With _lifeFrame 100, the stun applies on the updates where the decremented count is
            // 99 down to 76, which is 24 updates.
            _stunDisableFrame = _lifeFrame - 25;
            _damage = new Damage(this);
        }

        public override void Update()
        {
            // Nothing runs during game over, including the countdown.
            if (Mission.GameOver)
            {
                return;
            }

            // Death comes on the update after the count reaches 0: _lifeFrame 100 gives 100 active
            // updates, then death on the 101st.
            if (_lifeFrame <= 0)
            {
                Die(ATTACK_TYPE.N);
                return;
            }
            else
            {
                --_lifeFrame;
            }

            // Mask 0 means neither stun nor damage this frame.
            int state = 0;
            state |= _lifeFrame > _stunDisableFrame ? 1 : 0;

            if (GameLogic.Frame - _lastFireFrame >= _props._fireCoolFrame)
            {
                _lastFireFrame = GameLogic.Frame;
                state |= 2;
            }

            if (state == 1)
            {
                UpdateStun();
            }
            else if (state == 2)
            {
                UpdateDamage();
            }
            else if (state == 3)
            {
                UpdateStunAndDamage();
            }
        }

        private void UpdateStun()
        {
            foreach (d2.Cell cell in _cells)
            {
                for (int i = 0; i < cell._units.Count; i++)
                {
                    BaseUnit unit = cell._units[i] as BaseUnit;
                    // Units on the zone's own side are skipped in every pass.
                    if (unit.Side == _side)
                    {
                        continue;
                    }

                    if (_pos.CheckInRangePow2(unit._pos, _radiusPow2))
                    {
                        // Only units whose Type is UNIT_TYPE.B get the stun aura.
                        if(unit.Type == UNIT_TYPE.B)
                        {
                            unit.SetAura(Aura.TYPE.STUN);
                        }
                    }
                }
            }
        }

        private void UpdateDamage()
        {
            foreach (d2.Cell cell in _cells)
            {
                for (int i = 0; i < cell._units.Count; i++)
                {
                    BaseUnit unit = cell._units[i] as BaseUnit;
                    if (unit.Side == _side)
                    {
                        continue;
                    }

                    if (_pos.CheckInRangePow2(unit._pos, _radiusPow2))
                    {
                        unit.Hit(_damage);
                    }
                    // Otherwise it is hit once when the segment toward the unit enters its box
                    // within the radius.
                    else if (d2.LiangBarsky.CheckIntersect(_pos, unit._pos._x - _pos._x, unit._pos._y - _pos._y, unit._aabb, _v) &&
                        _pos.CheckInRangePow2(_v, _radiusPow2))
                    {
                        unit.Hit(_damage);
                    }
                }
            }
        }

        private void UpdateStunAndDamage()
        {
            foreach (d2.Cell cell in _cells)
            {
                for (int i = 0; i < cell._units.Count; i++)
                {
                    BaseUnit unit = cell._units[i] as BaseUnit;
                    if (unit.Side == _side)
                    {
                        continue;
                    }

                    // This pass repeats the two separate passes in one loop. A unit whose centre
                    // is inside the radius is stunned before it is hit. A unit reached only
                    // through its box is damaged but not stunned.
                    if (_pos.CheckInRangePow2(unit._pos, _radiusPow2))
                    {
                        if (unit.Type == UNIT_TYPE.B)
                        {
                            unit.SetAura(Aura.TYPE.STUN);
                        }
                        unit.Hit(_damage);
                    }
                    else if (d2.LiangBarsky.CheckIntersect(_pos, unit._pos._x - _pos._x, unit._pos._y - _pos._y, unit._aabb, _v) &&
                        _pos.CheckInRangePow2(_v, _radiusPow2))
                    {
                        unit.Hit(_damage);
                    }
                }
            }
        }
    }
}
