/*
 * Static world state for 2D units. Units are registered in a list plus an id set, and Update runs
 * every live unit once per call. Destroyed units are skipped and then pruned in a reverse pass.
 * Line, ray, circle and ring queries collect grid cells and then filter units by ANDing each
 * unit's layer mask with the caller's mask. The queries reuse static scratch vectors and cell
 * lists, so results go into caller-supplied lists or vectors.
 */
using System;
using System.Collections.Generic;

namespace d2 {
public static class DIRECTION {
    public const int UP = 1;
    public const int DOWN = 2;
    public const int LEFT = 4;
    public const int RIGHT = 8;
    /// <summary>
    /// Diagonals are ORs of two bit flags, for example UP_RIGHT 9 = UP 1 | RIGHT 8.
    /// </summary>
    public const int UP_RIGHT = 9;
    public const int UP_LEFT = 5;
    public const int DOWN_LEFT = 6;
    public const int DOWN_RIGHT = 10;

    private const int D225 = 225;

    /// <summary>
    /// Sixteen sectors of 225 rotation units each. The rotation must lie in 0..3599 to stay inside
    /// the table.
    /// </summary>
    private static int[] ROTATION_TO_FLAG = new int[] {
        RIGHT, UP_RIGHT, UP_RIGHT, UP,
        UP, UP_LEFT, UP_LEFT, LEFT,
        LEFT, DOWN_LEFT, DOWN_LEFT, DOWN,
        DOWN, DOWN_RIGHT, DOWN_RIGHT, RIGHT
    };

    public static int GetRotationToFlag(int rotation) {
        // Example: rotation 1000 / 225 = 4, which maps to UP.
        return ROTATION_TO_FLAG[rotation / D225];
    }
}

public static class Physics {
    private const int MAX_UNIT = 2000;

    public static List<Unit> _units = new List<Unit>();
    private static List<Cell> _cells = new List<Cell>();
    private static List<Unit> _collided = new List<Unit>();
    private static List<Cell> _lineCells = new List<Cell>();
    private static List<Cell> _ovrCells = new List<Cell>();
    private static Vector _v1 = new Vector();
    private static Vector _v2 = new Vector();
    private static HashSet<int> _unitChecker = new HashSet<int>();

    public static int GravityPerFrame = -2; //for parabolic shell

    public static void Clear() {
        _units.Clear();
        _cells.Clear();
        _collided.Clear();
        _lineCells.Clear();
        _ovrCells.Clear();

        _unitChecker.Clear();
    }

    public static void Add(Unit unit) {
        _units.Add(unit);
        _unitChecker.Add(unit._id);
    }

    /// <summary>
    /// Only the id set changes and _units is left as is, so Exist returns false while the unit can
    /// still be updated and queried.
    /// </summary>
    public static void RemoveMark(Unit unit) {
        _unitChecker.Remove(unit._id);
    }

    public static bool Exist(int unitId) {
        return _unitChecker.Contains(unitId);
    }

    public static void Update() {
        foreach (Unit unit in _units) {
            if (unit._destroyed) {
                continue;
            }

            unit.Update();
        }

        // Walking backwards keeps the indexes that have not been visited yet valid as entries are
        // removed.
        for (int i = _units.Count - 1; i >= 0; --i) {
            Unit unit = _units[i];
            if (unit._destroyed) {
                _units.Remove(unit);
            }
        }
    }

    public static Unit Linecast(Vector start, Vector end, int layerMask, Vector collision) {
        int dx = end._x - start._x;
        int dy = end._y - start._y;
        // The first unit found in cell order whose box the segment enters is returned, and
        // collision then holds that entry point. A null result leaves collision unchanged.
        Grid.GetCellList(start, end, _lineCells);

        foreach (Cell cell in _lineCells) {
            foreach (Unit unit in cell._units) {
                if ((unit._layerMask & layerMask) == 0) {
                    continue;
                }

                if (LiangBarsky.CheckIntersect(start, dx, dy, unit._aabb, collision)) {
                    return unit;
                }
            }
        }

        return null;
    }

    public static Unit Raycast(Vector pos, int rotation, int range, int layerMask, Vector collision) {
        // _v1 is filled from rotation, range and pos and serves as the segment end. Linecast
        // returns before the next call can reuse it.
        _v1.SetByRotation(rotation, range, pos);
        return Linecast(pos, _v1, layerMask, collision);
    }

    public static void OverlapCircle(Vector pos, int radius, int layerMask, List<Unit> ret) {
        ret.Clear();

        // Distances are compared squared so no root is needed. The square from pos minus radius to
        // pos plus radius bounds the cell search.
        int radiusPow2 = Math.Pow2(radius);
        _v1.Set(pos._x - radius, pos._y - radius);
        _v2.Set(pos._x + radius, pos._y + radius);

        Grid.GetCellRectList(_v1, _v2, _ovrCells);

        foreach (Cell cell in _ovrCells) {
            foreach (Unit unit in cell._units) {
                if ((unit._layerMask & layerMask) == 0) {
                    continue;
                }

                // Only the unit position is tested, so a unit whose box reaches into the circle
                // but whose position lies outside is skipped.
                if (pos.CheckInRangePow2(unit._pos, radiusPow2)) {
                    ret.Add(unit);
                }
            }
        }
    }

    public static void OverlapDonut(Vector pos, int minRange, int maxRange, int layerMask, List<Unit> ret) {
        ret.Clear();

        int minPow2 = Math.Pow2(minRange);
        int maxPow2 = Math.Pow2(maxRange);
        _v1.Set(pos._x - maxRange, pos._y - maxRange);
        _v2.Set(pos._x + maxRange, pos._y + maxRange);

        Grid.GetCellRectList(_v1, _v2, _ovrCells);

        foreach (Cell cell in _ovrCells) {
            foreach (Unit unit in cell._units) {
                if ((unit._layerMask & layerMask) == 0) {
                    continue;
                }

                // The squared distance is kept on the unit so that Unit.CompareDistancePow2 can
                // sort the results.
                int min = pos.DistancePow2(unit._pos);

                // Example: ranges 100 and 300 give bounds 10000 and 90000. A unit at distance 200
                // has 40000 and is kept.
                if (min <= maxPow2 && min >= minPow2) {
                    unit._distancePow2 = min;
                    ret.Add(unit);
                }
            }
        }

        ret.Sort(Unit.CompareDistancePow2);
    }

    public static void OverlapCirclePrecise(Vector pos, int radius, int layerMask, List<Unit> ret) {
        ret.Clear();

        int radiusPow2 = Math.Pow2(radius);
        _v1.Set(pos._x - radius, pos._y - radius);
        _v2.Set(pos._x + radius, pos._y + radius);

        //대표 셀요소만으로 단순 검사
        Grid.GetCellRectList(_v1, _v2, _ovrCells);

        foreach (Cell cell in _ovrCells) {
            foreach (Unit unit in cell._units) {
                if ((unit._layerMask & layerMask) == 0) {
                    continue;
                }

                if (pos.CheckInRangePow2(unit._pos, radiusPow2)) {
                    ret.Add(unit);
                }
                //원 안에 유닛 꼭지점이 들어가지 않더라도, 원과 충돌하는 경우가 있다. (유닛을 사각형으로 보고, 원과 충돌 검사)
                else {
                    // Clips the segment from pos toward the unit's position against its box, and
                    // the entry point must then lie within the radius. _v1 can be overwritten here
                    // because the cells have already been collected.
                    int dx = unit._pos._x - pos._x;
                    int dy = unit._pos._y - pos._y;
                    AABB aabb = unit._aabb;

                    if (LiangBarsky.CheckIntersect(pos, dx, dy, aabb, _v1) && pos.CheckInRangePow2(_v1, radiusPow2)) {
                        ret.Add(unit);
                    }
                }
            }
        }
    }

    public static int LookRotation(Vector source, Vector target) {
        return Math.Atan(target._y - source._y, target._x - source._x);
    }
}
}
