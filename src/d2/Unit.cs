using System.Collections.Generic;

namespace d2 {
/// <summary>
/// A body in the 2D world: id, layer bit, position and box, the grid cell it is listed in,
/// rotation and per-frame velocity. Units initialized as not collidable have no box and no cell,
/// so queries never find them, but Physics still updates them.
/// </summary>
public class Unit {
    public int _id;
    public int _layerMask;
    public Vector _pos;
    public AABB _aabb;
    public int _distancePow2;
    public bool _destroyed;
    public int _rotation;
    public int _width;
    public int _height;

    /// <summary>
    /// Units that blocked the last MoveForward, in cell order.
    /// </summary>
    public static List<Unit> _collided = new List<Unit>();
    private static List<Cell> _moveCells = new List<Cell>();
    private static AABB _probe = new AABB();

    protected Cell _cell;
    protected int _forwardRotation;
    protected Vector _forward;
    protected Vector _checker;

    protected void Initialize(int id, int layerMask, Vector pos, int rotation, int width, int height, bool collidable) {
        _id = id;
        _layerMask = layerMask;
        _pos = new Vector(pos);
        _rotation = rotation;
        _width = width;
        _height = height;

        if (collidable) {
            _aabb = new AABB();
            _aabb.Init(width, height);
            SetAABB();
            _cell = Grid.GetCell(_pos);
            _cell.Add(this);
        }

        Physics.Add(this);
    }

    protected void SetAABB() {
        _aabb.Set(_pos);
    }

    /// <summary>
    /// Takes the unit out of the world: no longer Exist, no longer in a cell.
    /// </summary>
    protected void Remove() {
        Physics.RemoveMark(this);
        if (_cell != null) {
            _cell.Remove(this);
            _cell = null;
        }
    }

    public virtual void Update() {
    }

    /// <summary>
    /// Ascending by _distancePow2, ties by _id, so the order never depends on list order.
    /// </summary>
    public static int CompareDistancePow2(Unit a, Unit b) {
        if (a._distancePow2 != b._distancePow2) {
            return a._distancePow2 < b._distancePow2 ? -1 : 1;
        }
        return a._id.CompareTo(b._id);
    }

    public static void Rotate(ref int rotation, int delta) {
        rotation = Math.Normalize(rotation + delta);
    }

    protected void Rotate(int delta) {
        Rotate(ref _rotation, delta);
    }

    protected void SetForwardRotation(int rotation) {
        _forwardRotation = rotation;
    }

    /// <summary>
    /// Signed step from current toward target along the shorter way, at most maxStep; isEnded
    /// when this step reaches the target.
    /// </summary>
    protected int GetRotationToTarget(int current, int target, int maxStep, out bool isEnded) {
        int diff = Math.Normalize(target - current + 18000) - 18000;
        isEnded = Math.Abs(diff) <= maxStep;
        if (isEnded) {
            return diff;
        }
        return diff > 0 ? maxStep : -maxStep;
    }

    /// <summary>
    /// True when other lies to the right of (or straight ahead on) the heading, so passing it
    /// means turning left (counter-clockwise).
    /// </summary>
    public bool CheckLeft(Unit other) {
        long dx = other._pos._x - _pos._x;
        long dy = other._pos._y - _pos._y;
        return Math.CosInt(_rotation) * dy - Math.Sin(_rotation) * dx <= 0;
    }

    /// <summary>
    /// Moves by _forward unless the box at the new spot overlaps a unit it would get closer to;
    /// those units are left in _collided. Returns whether the unit moved.
    /// </summary>
    protected virtual bool MoveForward() {
        _collided.Clear();
        _checker.Set(_pos._x + _forward._x, _pos._y + _forward._y);
        _probe.Init(_width, _height);
        _probe.Set(_checker);

        Grid.GetCellList(_checker, _moveCells);
        foreach (Cell cell in _moveCells) {
            foreach (Unit unit in cell._units) {
                if (unit == this || _collided.Contains(unit) || !_probe.CheckOverlap(unit._aabb)) {
                    continue;
                }
                if (_checker.DistancePow2(unit._pos) < _pos.DistancePow2(unit._pos)) {
                    _collided.Add(unit);
                }
            }
        }

        if (_collided.Count > 0) {
            return false;
        }

        _pos.Set(_checker);
        if (_aabb != null) {
            SetAABB();
            Cell cell = Grid.GetCell(_pos);
            if (cell != _cell) {
                _cell.Remove(this);
                cell.Add(this);
                _cell = cell;
            }
        }
        return true;
    }
}
}
