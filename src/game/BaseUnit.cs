/*
 * Runs one battle unit per frame through a state machine: Update dispatches on _state, and each
 * handler moves on through SetState, which also sets the current speed and tells the view. A
 * stopped unit keeps or searches for a target, turns to it and calls Fire, which subclasses map to
 * FireSingle or FireMulti. Both go through Shoot, which casts a line, reports to the view and
 * calls Hit on the unit struck. Hit leads to Die, which takes the unit out of physics, grid, fog
 * and population, then calls DestroyUnit either at once or after _destroyDelayFrame DEAD updates.
 */
using System.Collections.Generic;

namespace game
{
    /// <summary>
    /// A unit of the battle: props, side, hit points, a state machine run once per frame
    /// (placing, moving, stopped and looking for a target, firing, rebound while the gun cools,
    /// dead until the destroy delay runs out), its fog cell and its view.
    /// </summary>
    public class BaseUnit : d2.Unit
    {
        public enum STATE { NONE, PLACING, MOVE, STOP, FIRING, REBOUND, DEAD, DESTROY }

        /// <summary>
        /// Frames between the shots of a burst.
        /// </summary>
        private const int MULTI_FIRE_FRAME = 3;
        /// <summary>
        /// Static scratch offset for LineRectIntersect, shared by every unit and overwritten on
        /// each call.
        /// </summary>
        private static d2.Vector _lineEnd = new d2.Vector();

        protected IUnitView _view;
        protected Props _props;
        protected SIDE _side;
        protected STATE _state;
        protected int _curHp;
        protected int _altitude;
        protected bool _turret;
        protected BaseUnit _target;
        /// <summary>
        /// The id is kept apart from the reference so Physics.Exist can tell whether the target is
        /// still in the world; -1 means none.
        /// </summary>
        protected int _targetId = -1;
        /// <summary>
        /// Frame of the last single shot or of a burst's first shot, and cooldowns count from it.
        /// With 0 from Init, the first shot is allowed once GameLogic.Frame reaches _fireCoolFrame.
        /// </summary>
        protected int _lastFireFrame;
        protected int _placeFrame;
        protected int _multiFireCount;
        protected int _multiFireSize = 5;
        /// <summary>
        /// Frames a dead unit lingers before DestroyUnit; at 0, the default, Die destroys it at
        /// once.
        /// </summary>
        protected int _destroyDelayFrame;
        protected d2.Vector _hitPos;
        protected int _turretRotation;
        protected int _currentSpeed;
        protected int _weight;
        protected Aura _aura;
        protected Damage _damage;
        protected List<d2.Unit> _enemiesInRange = new List<d2.Unit>();
        /// <summary>
        /// Stays the shared empty fog cell until Init replaces it with the cell at the unit's
        /// position.
        /// </summary>
        public FogCell _fogCell = EmptyFogCell.Instance();

        public SIDE Side { get { return _side; } }
        public SIDE OppSide { get { return CONSTANT.OPP_SIDES[(int)_side]; } }
        public UNIT_TYPE Type { get { return _props._type; } }
        public NATION Nation { get { return _props._nation; } }
        public int Id { get { return _id; } }
        public UID Uid { get { return _props._uid; } }
        public STATE State { get { return _state; } }
        public int MaxRange { get { return _props._maxRange; } }
        public int CurrentSpeed { get { return _currentSpeed; } }
        public int Sight { get { return _props._sight; } }
        protected int OppLayerMask { get { return CONSTANT.OPP_LAYER_MASK[(int)_side]; } }
        /// <summary>
        /// Enemies and neutral buildings: a shot stops at the first of them on its line.
        /// </summary>
        protected int TargetLayerMask { get { return OppLayerMask | CONSTANT.NONE_LAYER_MASK; } }

        public static int GetRotationBySide(SIDE side)
        {
            // Up-side units start facing 27000 (toward -y), all others 9000 (toward +y).
            return side == SIDE.UP ? 27000 : 9000;
        }

        public static void AddPopulation(SIDE side, Props props, int count)
        {
            // count is signed: Die passes -1 to give the unit's population back.
            GameLogic.AddUnitPopulation(side, props._unitPopulation * count);
            GameLogic.AddBuildingPopulation(side, props._buildingPopulation * count);
        }

        public Props GetProps()
        {
            return _props;
        }

        public void InvokeInit(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            // Order matters: Init sets _view, the position and the fog cell that the next calls
            // use. OnInitEnd runs last so subclasses see a fully set-up unit.
            Init(id, pos, side, props, view);
            _view.OnInit(this, _pos, _rotation, _altitude);
            _fogCell.InitVisible(this);
            OnInitEnd();
        }

        public virtual void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            _view = view;
            _props = props;
            _side = side;
            // NONE matches no case in Update, so the unit does nothing until something calls
            // SetState.
            _state = STATE.NONE;
            _curHp = _props._hp;
            _altitude = 0;
            _turret = false;
            _target = null;
            _targetId = -1;
            _lastFireFrame = 0;
            _placeFrame = GameLogic.Frame;
            _multiFireCount = 0;
            _multiFireSize = 5;

            // The layer bit is 1 shifted by the side number. The unit is collidable, so it goes
            // into a grid cell.
            Initialize(id, 1 << (int)_side, pos, GetRotationBySide(_side), _props._width, _props._height, true);

            // _forward is the per-frame step: _speed units along the starting rotation, truncated
            // toward zero.
            _forward = d2.Vector.CreateByRotation(_rotation, _props._speed);
            _checker = new d2.Vector();
            _hitPos = new d2.Vector();
            SetForwardRotation(_rotation);
            _turretRotation = _rotation;
            _aura = new Aura();
            _damage = new Damage(this);
            _currentSpeed = 0;
            _weight = _props._weight;

            _fogCell = Fog.GetCell(_pos);
            _fogCell.Add(this, true);
        }

        protected virtual void OnInitEnd()
        {
        }

        public override void Update()
        {
            if (Mission.GameOver)
                return;

            // Stunned or smoked units hold whatever they were doing.
            if (_state != STATE.DEAD && (_aura.Check(Aura.TYPE.STUN) || _aura.Check(Aura.TYPE.SMOKE)))
                return;

            // NONE and DESTROY have no case, so those units idle; a DEAD unit still runs OnDead
            // even under stun or smoke.
            switch (_state)
            {
                case STATE.PLACING: OnPlacing(); break;
                case STATE.MOVE: OnMove(); break;
                case STATE.STOP: OnStop(); break;
                case STATE.FIRING: OnFiring(); break;
                case STATE.REBOUND: OnRebound(); break;
                case STATE.DEAD: OnDead(); break;
            }
        }

        public virtual void SetState(STATE state)
        {
            _state = state;
            // Only MOVE has a nonzero speed; every other state reports 0.
            _currentSpeed = (state == STATE.MOVE) ? _props._speed : 0;
            _view.OnSetState(state);
        }

        protected virtual void OnPlacing()
        {
            int elapsed = GameLogic.Frame - _placeFrame;
            // Progress in percent, capped at 100: with _placeFrame 50 and 25 frames elapsed, the
            // view gets 50.
            _view.OnPlacing(System.Math.Min(elapsed * 100 / _props._placeFrame, 100));
            if (elapsed >= _props._placeFrame)
                OnPlaceEnd();
        }

        protected virtual void OnPlaceEnd()
        {
        }

        protected virtual void OnMove()
        {
        }

        /// <summary>
        /// Keeps a valid target and fires when aimed; searches on odd frames when there is none.
        /// </summary>
        protected virtual void OnStop()
        {
            if (_target != null)
            {
                // All three must hold to keep the target. Losing existence, sight or range clears
                // it, so the search below can run in the same frame.
                if (d2.Physics.Exist(_targetId) && CanSee(_target) && InRange(_target))
                {
                    if (RotateToTarget())
                        Fire();
                }
                else
                {
                    _target = null;
                }
            }

            // Searches run only on odd frames. OnStopEnd is the subclass hook for finding nothing.
            if (GameLogic.OddFrame && _target == null)
            {
                BaseUnit target = GetNearestEnemy() as BaseUnit;
                if (target == null)
                {
                    OnStopEnd();
                }
                else
                {
                    _target = target;
                    _targetId = target._id;
                }
            }
        }

        protected virtual void OnStopEnd()
        {
        }

        /// <summary>
        /// Continues a burst started by FireMulti, one shot every MULTI_FIRE_FRAME frames.
        /// </summary>
        protected virtual void OnFiring()
        {
            // _lastFireFrame stays at the burst's first shot F. With MULTI_FIRE_FRAME 3 and size
            // 5, shots fall at F, F+3, F+6, F+9 and F+12, and at F+15 the count of 5 ends the
            // burst.
            if ((GameLogic.Frame - _lastFireFrame) % MULTI_FIRE_FRAME != 0)
                return;

            if (_multiFireCount >= _multiFireSize)
            {
                SetState(STATE.REBOUND);
                return;
            }
            Shoot();
        }

        /// <summary>
        /// Waits out the fire cooldown, then looks for a target again.
        /// </summary>
        protected virtual void OnRebound()
        {
            // The cooldown counts from the first shot of a burst, not the last, so a burst uses up
            // part of its own cooldown.
            if (GameLogic.Frame - _lastFireFrame >= _props._fireCoolFrame)
                SetState(STATE.STOP);
        }

        protected virtual void OnDead()
        {
            // Decrements before testing, so a delay of 25 destroys the unit on its 25th DEAD
            // update.
            if (--_destroyDelayFrame <= 0)
                DestroyUnit();
        }

        protected virtual void Fire()
        {
        }

        /// <summary>
        /// One shot on cooldown. A neutral building (or nothing) first on the line drops the
        /// target instead.
        /// </summary>
        protected void FireSingle()
        {
            // While cooling, nothing happens and the state stays STOP, so OnStop retries next
            // frame.
            if (GameLogic.Frame - _lastFireFrame < _props._fireCoolFrame)
                return;

            // A miss leaves the cooldown unspent and the state unchanged. Clearing _target lets
            // the next odd-frame search pick again.
            if (Shoot() == null)
            {
                _target = null;
                return;
            }
            _lastFireFrame = GameLogic.Frame;
            SetState(STATE.REBOUND);
        }

        /// <summary>
        /// Starts a burst of _multiFireSize shots on cooldown; the first goes off at once.
        /// </summary>
        protected void FireMulti()
        {
            if (GameLogic.Frame - _lastFireFrame < _props._fireCoolFrame)
                return;

            // Shoot's result is ignored here, so a burst goes on even if its first shot misses.
            _lastFireFrame = GameLogic.Frame;
            _multiFireCount = 0;
            Shoot();
            SetState(STATE.FIRING);
        }

        /// <summary>
        /// Fires along the gun, which is aimed at the target, and hits the first enemy on the line
        /// (without a target: along the gun to max range); the view gets the hit point, or null
        /// for a miss.
        /// </summary>
        private BaseUnit Shoot()
        {
            // Counted for single shots too; OnFiring compares it with _multiFireSize.
            ++_multiFireCount;
            // With a live target, the line runs to its position. Otherwise it runs along the
            // turret angle if _turret, else the body angle, out to _maxRange. Either way, the
            // first unit on TargetLayerMask is the hit.
            BaseUnit hit = (_target != null && d2.Physics.Exist(_targetId))
                ? d2.Physics.Linecast(_pos, _target._pos, TargetLayerMask, _hitPos) as BaseUnit
                : d2.Physics.Raycast(_pos, _turret ? _turretRotation : _rotation, _props._maxRange, TargetLayerMask, _hitPos) as BaseUnit;
            // A neutral building (side NONE) stops the shot and counts as a miss.
            if (hit == null || hit._side == SIDE.NONE)
            {
                _view.OnFire(_rotation, _turretRotation, 0, null);
                return null;
            }
            _view.OnFire(_rotation, _turretRotation, 0, _hitPos);
            hit.Hit(_damage);
            return hit;
        }

        public virtual void Hit(Damage damage)
        {
            // Units already at 0 hp ignore further hits, so Die runs once.
            if (_curHp <= 0)
                return;

            int amount = damage.GetDamage(Type);
            // Clamped at 0, so the view never gets negative hp.
            _curHp = System.Math.Max(_curHp - amount, 0);
            _view.OnHit(_props._hp, _curHp, amount);
            if (_curHp <= 0)
                Die(damage.AttackType);
        }

        protected virtual void Die(ATTACK_TYPE attackType = ATTACK_TYPE.N)
        {
            _curHp = 0;
            // The state becomes DEAD first, then the unit leaves physics, grid and fog, returns
            // its population and is announced. This all happens before the OnDie hook, so
            // subclasses see the unit already removed.
            SetState(STATE.DEAD);
            Remove();
            _fogCell.Remove(this, true);
            AddPopulation(_side, _props, -1);
            GameLogic.OnMessage(MESSAGE_TYPE.ON_DIE, _side, _id);
            OnDie(attackType);
            if (_destroyDelayFrame <= 0)
                DestroyUnit();
        }

        protected virtual void OnDie(ATTACK_TYPE attackType)
        {
            _view.OnDie(attackType);
        }

        protected virtual void DestroyUnit()
        {
            _destroyed = true;
            _state = STATE.DESTROY;
            _view.OnDestroyUnit();
        }

        protected virtual d2.Unit GetNearestEnemy()
        {
            // Fills the shared _enemiesInRange list with opponents between min and max range. The
            // first acceptable entry, in the order Physics gives, wins.
            d2.Physics.OverlapDonut(_pos, _props._minRange, _props._maxRange, OppLayerMask, _enemiesInRange);
            foreach (d2.Unit unit in _enemiesInRange)
            {
                if (!CanSee((BaseUnit)unit))
                    continue;
                // A neutral building first on the line blocks the shot.
                BaseUnit hit = d2.Physics.Linecast(_pos, unit._pos, TargetLayerMask, _hitPos) as BaseUnit;
                // Any non-neutral first hit is accepted, even a different enemy in front of unit;
                // unit itself is still returned.
                if (hit != null && hit._side != SIDE.NONE)
                    return unit;
            }
            return null;
        }

        protected bool CanSee(BaseUnit unit)
        {
            // A FLARE aura on this unit lets it see every unit whatever the fog.
            return unit.GetVisibleBySide(_side) || _aura.Check(Aura.TYPE.FLARE);
        }

        protected bool InRange(BaseUnit unit)
        {
            // Compares squared distances to skip a square root. With range 100 to 500, 250000
            // (distance 500) is in range, inclusive at both ends.
            int d = _pos.DistancePow2(unit._pos);
            return d <= d2.Math.Pow2(_props._maxRange) && d >= d2.Math.Pow2(_props._minRange);
        }

        /// <summary>
        /// Turns the body at once; subclasses with turrets or turn rates override.
        /// </summary>
        protected virtual bool RotateToTarget()
        {
            // Always returns true, so OnStop fires on the same frame it turns.
            _rotation = d2.Physics.LookRotation(_pos, _target._pos);
            _view.OnRotate(_rotation, _turretRotation);
            return true;
        }

        protected virtual bool RotateToMove()
        {
            _rotation = _forwardRotation;
            _view.OnRotate(_rotation, _turretRotation);
            return true;
        }

        protected override bool MoveForward()
        {
            if (!base.MoveForward())
                return false;

            // Fog and view are updated only when the step succeeded.
            _fogCell.Move(this);
            _view.OnMove(_pos, _altitude);
            return true;
        }

        protected void SplashDamage(d2.Vector pos, int radius, int layerMask)
        {
            // A fresh list per call, unlike the shared _enemiesInRange.
            List<d2.Unit> units = new List<d2.Unit>();
            d2.Physics.OverlapCirclePrecise(pos, radius, layerMask, units);
            foreach (d2.Unit unit in units)
                ((BaseUnit)unit).Hit(_damage);
        }

        /// <summary>
        /// Whether the target's box lies on the line from pos along rotation within range.
        /// </summary>
        protected bool LineRectIntersect(d2.Vector pos, int rotation, int range, BaseUnit target)
        {
            // _lineEnd holds only the offset of length range along rotation, not pos plus offset;
            // pos is passed separately.
            _lineEnd.SetByRotation(rotation, range);
            return d2.LiangBarsky.CheckIntersect(pos, _lineEnd._x, _lineEnd._y, target._aabb, _hitPos);
        }

        public bool GetVisibleBySide(SIDE side)
        {
            return _fogCell.GetVisibleBySide(side);
        }

        public void SetAura(Aura.TYPE type)
        {
            _aura.Set(type);
        }

        public void Show()
        {
            _view.OnShow();
        }

        public void Hide()
        {
            _view.OnHide();
        }
    }
}
