/*
 * Base for units that drive across the field using a stack of waypoints whose top sets the
 * heading. Init pushes the enemy-headquarters waypoint, then the end-line one on top, so units
 * head for the end line first. Each move frame the unit may stop for an enemy, moves, pops an
 * arrived waypoint, steers around collisions, or looks ahead and pushes a temporary TargetWayPoint
 * around a slower unit. The headquarters waypoint never arrives and is never popped, so the stack
 * stays non-empty.
 */
using System;
using System.Collections.Generic;

namespace game
{
    public class MobileUnit : BaseUnit
    {
        protected int _frontRange;
        protected List<IWayPoint> _wayPoints = new List<IWayPoint>();
        protected IWayPoint _lastWayPoint;
        protected BaseUnit _lastHitUnit;
        protected int _lastHitUnitId;
        protected const int CCW = 1;
        protected const int CW = -1;
        protected int _rotDir;
        protected int _lastColFrame;

        public MobileUnit() : base() { }

        override public void Init(int id, d2.Vector pos, SIDE side, Props props, IUnitView view)
        {
            base.Init(id, pos, side, props, view);
            _currentSpeed = _props._speed;
            // The look-ahead distance is 110 for type H units and 200 for all others.
            _frontRange = (props._type == UNIT_TYPE.H) ? 110 : 200;

            _wayPoints.Add(new EnemyHQWayPoint(this));
            _wayPoints.Add(new EndLineWayPoint(this));
            SetLastWayPoint();

            _lastHitUnit = null;
            _lastHitUnitId = -1;
            _rotDir = 0;
            _lastColFrame = 0;
        }

        override protected void OnInitEnd()
        {
            base.OnInitEnd();
            if (_props._placeFrame > 0)
                SetState(STATE.PLACING);
            else
                SetState(STATE.MOVE);
        }

        override protected void OnPlaceEnd()
        {
            SetState(STATE.MOVE);
        }

        override protected void OnMove()
        {
            // Enemies are checked only on even frames, and finding one switches to STOP before the
            // unit moves.
            if (GameLogic.EvenFrame && GetNearestEnemy() != null)
            {
                SetState(BaseUnit.STATE.STOP);
                return;
            }

            MoveForward();

            if (_lastWayPoint.CheckArrived(this))
                RemoveLastWayPoint();
            // A collision replaces the look-ahead steering for this frame.
            if (CheckCollision())
                return;
            CheckFront();
        }

        override protected void OnStop()
        {
            base.OnStop();

            _view.OnStop(_pos);
        }

        override protected void OnStopEnd()
        {
            if (RotateToMove())
            {
                _forward.SetByRotation(_rotation, _props._speed);
                SetState(BaseUnit.STATE.MOVE);
            }
        }

        override protected void OnFiring()
        {
            base.OnFiring();

            _view.OnStop(_pos);
        }

        override protected void OnRebound()
        {
            base.OnRebound();

            _view.OnStop(_pos);
        }

        protected bool CheckCollision()
        {
            // An empty contact list resets the turn direction, so the next collision picks a fresh
            // one.
            if (d2.Unit._collided.Count == 0)
            {
                _rotDir = 0;
                return false;
            }

            // The direction is chosen once per run of contacts and kept while contact lasts. It is
            // CCW if the first contact moves at this unit's full speed, otherwise it depends on
            // which side that contact lies.
            if (_rotDir == 0)
            {
                BaseUnit unit = (BaseUnit)d2.Unit._collided[0];
                if (unit.CurrentSpeed == _props._speed)
                    _rotDir = CCW;
                else
                    _rotDir = (CheckLeft(d2.Unit._collided[0]) ? CCW : CW);
            }

            RotateAll(_props._rotateSpeed * _rotDir);
            // This frame number lets CheckFront tell, on the next frame, that a collision has just
            // ended.
            _lastColFrame = GameLogic.Frame;

            return true;
        }

        protected void CheckFront()
        {
            // Right after a collision, a detour TargetWayPoint on top is dropped, and the heading
            // falls back to the waypoint below.
            if (_lastColFrame == GameLogic.Frame - 1)
            {
                TargetWayPoint twp = _wayPoints[_wayPoints.Count - 1] as TargetWayPoint;
                if (twp != null)
                    RemoveLastWayPoint();
            }

            SetForwardRotation(_lastWayPoint.GetForwardRotation(this));

            // The ray follows the current rotation up to _frontRange with all mask bits set. Only
            // a slower unit ahead triggers a turn away from it.
            BaseUnit hit = (BaseUnit)d2.Physics.Raycast(_pos, _rotation, _frontRange, -1, _hitPos);
            if (hit != null && hit.CurrentSpeed < _props._speed)
            {
                int rotation = _props._rotateSpeed * (CheckLeft(hit) ? CCW : CW);
                RotateAll(rotation);
                _lastHitUnit = hit;
                _lastHitUnitId = hit._id;
            }
            else if (_rotation != _forwardRotation)
            {
                // Once clear of the obstacle but still off heading, a detour around the last hit
                // unit is pushed. An existing detour is reset instead, or popped if no corner
                // fits.
                if (_lastHitUnit != null && d2.Physics.Exist(_lastHitUnitId))
                {
                    TargetWayPoint wp = _wayPoints[_wayPoints.Count - 1] as TargetWayPoint;
                    if (wp == null)
                    {
                        IWayPoint wayPoint = TargetWayPoint.Create(this, _lastHitUnit);
                        if (wayPoint != null)
                            _wayPoints.Add(wayPoint);

                        SetLastWayPoint();
                    }
                    else if (!wp.Reset(this, _lastHitUnit))
                    {
                        RemoveLastWayPoint();
                    }
                }
                _lastHitUnit = null;

                bool isEnded;
                // The unit then turns back toward the forward rotation, moving toward it by at
                // most the rotate speed each frame.
                int rotation = GetRotationToTarget(_rotation, _forwardRotation, _props._rotateSpeed, out isEnded);
                RotateAll(rotation);
            }
        }

        protected void RemoveLastWayPoint()
        {
            _wayPoints.RemoveAt(_wayPoints.Count - 1);
            SetLastWayPoint();
        }

        protected void SetLastWayPoint()
        {
            // This reads the top entry and needs a non-empty stack, which the never-arriving
            // headquarters waypoint guarantees.
            _lastWayPoint = _wayPoints[_wayPoints.Count - 1];
            SetForwardRotation(_lastWayPoint.GetForwardRotation(this));
        }

        protected void RotateAll(int rotation)
        {
            Rotate(rotation);
            if (_turret)
                d2.Unit.Rotate(ref _turretRotation, rotation);
            _view.OnRotate(_rotation, _turretRotation);
            // The step vector is rebuilt from the new rotation, so movement follows each turn.
            _forward.SetByRotation(_rotation, _props._speed);
        }
    }
}
