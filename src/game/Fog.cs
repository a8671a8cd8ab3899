/*
 * Implements fog of war on a fixed 24 by 56 grid of 100-unit cells starting at x -1200 and y
 * -2800. Each FogCell keeps its units per side and, per side, a count of how many sighting units
 * see it. Whether a cell is visible is decided by a static delegate chosen from the viewing sides
 * in _sideFlag. Adding, removing or moving a unit adjusts counts over the cells that
 * d2fog.MapDataManager returns for its sight. When a cell flips between visible and hidden, every
 * unit in it is shown or hidden and the fog is marked changed.
 */
using System.Collections.Generic;

namespace game
{
    public class FogCell
    {
        /// <summary>
        /// One slot per side, NONE included.
        /// </summary>
        public const int SIDE_LEN = (int)SIDE.NONE + 1;
        public const int _width = 100;
        public const int UP_IDX = 0;
        public const int DOWN_IDX = 1;

        /// <summary>
        /// Counts overlapping sight per side; SetVisible clamps it at 0.
        /// </summary>
        public int[] _visible = new int[SIDE_LEN];
        public List<BaseUnit>[] _units = new List<BaseUnit>[SIDE_LEN] { new List<BaseUnit>(), new List<BaseUnit>(), new List<BaseUnit>() };
        public int _x;
        public int _y;

        public FogCell(int x, int y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Gives a newly placed unit the current visibility of its cell.
        /// </summary>
        public virtual void InitVisible(BaseUnit unit)
        {
            if (Visible)
            {
                unit.Show();
            }
            else
            {
                unit.Hide();
            }
        }

        /// <summary>
        /// Leaves early if the unit stays in the same cell. Add and Remove run with setVisible
        /// false because MoveVisible applies only the change in sight, so the overlap is not
        /// counted again. The unit's _fogCell and visibility are then set from the new cell.
        /// </summary>
        public virtual void Move(BaseUnit unit)
        {
            FogCell newCell = Fog.GetCell(unit._pos);
            if (Equals(newCell) == true)
            {
                return;
            }

            newCell.Add(unit, false);
            Remove(unit, false);

            Fog.MoveVisible(this, newCell, unit);
            unit._fogCell = newCell;
            if (newCell.Visible)
            {
                unit.Show();
            }
            else
            {
                unit.Hide();
            }
        }

        /// <summary>
        /// With setVisible true the unit's sight is added. It must be paired with a Remove that
        /// also passes true so the counts stay balanced.
        /// </summary>
        public virtual void Add(BaseUnit unit, bool setVisible)
        {
            _units[(int)unit.Side].Add(unit);
            if (setVisible)
            {
                Fog.SetVisible(this, unit, +1);
            }
        }

        public virtual void Remove(BaseUnit unit, bool setVisible)
        {
            if (setVisible)
            {
                Fog.SetVisible(this, unit, -1);
            }
            _units[(int)unit.Side].Remove(unit);
        }

        public void Clear()
        {
            for (int i = 0; i < SIDE_LEN; i++)
            {
                _units[i].Clear();
                _visible[i] = 0;
            }
        }

        /// <summary>
        /// Show or Hide and SetChanged happen only on a flip. For example, a count of 1 plus -1
        /// reaches 0; if the active delegate uses that side, the cell turns hidden and all its
        /// units are hidden. The clamp stops extra removals from going below zero.
        /// </summary>
        public void SetVisible(SIDE side, int visible)
        {
            bool lastVisible = Visible;

            _visible[(int)side] = System.Math.Max(_visible[(int)side] + visible, 0);

            if (lastVisible == false && Visible == true)
            {
                for (int i = 0; i < _units.Length; i++)
                {
                    for (int j = 0; j < _units[i].Count; j++)
                    {
                        _units[i][j].Show();
                    }
                }
                Fog.SetChanged();
            }
            else if (lastVisible == true && Visible == false)
            {
                for (int i = 0; i < _units.Length; i++)
                {
                    for (int j = 0; j < _units[i].Count; j++)
                    {
                        _units[i][j].Hide();
                    }
                }
                Fog.SetChanged();
            }
        }

        public virtual bool Visible
        {
            get
            {
                return GetVisible(this);
            }
        }

        public delegate bool GetVisibleDlg(FogCell fogCell);
        /// <summary>
        /// This delegate is shared by all cells. It starts as GetVisibleNone, so nothing is visible
        /// until a side flag is added.
        /// </summary>
        public static GetVisibleDlg GetVisible = GetVisibleNone;
        public static bool GetVisibleNone(FogCell fogCell)
        {
            return false;
        }
        public static bool GetVisibleUp(FogCell fogCell)
        {
            return fogCell._visible[UP_IDX] > 0;
        }
        public static bool GetVisibleDown(FogCell fogCell)
        {
            return fogCell._visible[DOWN_IDX] > 0;
        }
        public static bool GetVisibleAll(FogCell fogCell)
        {
            return fogCell._visible[UP_IDX] > 0 || fogCell._visible[DOWN_IDX] > 0;
        }
        /// <summary>
        /// Reads the side's count directly and ignores _sideFlag.
        /// </summary>
        public virtual bool GetVisibleBySide(SIDE side)
        {
            return _visible[(int)side] > 0;
        }

        /// <summary>
        /// Applies the current visibility to every unit in the cell again; RefreshAllCells uses
        /// this after the delegate changes.
        /// </summary>
        public void Refresh()
        {
            bool visible = Visible;
            for (int i = 0; i < _units.Length; i++)
            {
                for (int j = 0; j < _units[i].Count; j++)
                {
                    if (visible == true)
                    {
                        _units[i][j].Show();
                    }
                    else
                    {
                        _units[i][j].Hide();
                    }
                }
            }
        }
    }

    // _sideFlag: 0 -> unvisible, 1 -> up visible, 2 -> down visible, 3 -> all visible
    public static class Fog
    {
        public const int X_MARGIN = 600;
        public const int Y_MARGIN = 2000;

        /// <summary>
        /// Grid origin: the cells span x from -1200 to 1199 and y from -2800 to 2799.
        /// </summary>
        public const int MIN_X = -1200;
        public const int MIN_Y = -2800;

        public const int _cellX = 24;
        public const int _cellY = 56;

        public const int _maxCellX = _cellX - 1;
        public const int _maxCellY = _cellY - 1;

        /// <summary>
        /// SetChanged sets every bit, so GetChanged(flag) stays true for each flag until
        /// ResetChanged clears that flag.
        /// </summary>
        private static int _changedFlag = 0;
        private static int _sideFlag = 0;
        
        private static FogCell[,] _cells = new FogCell[_cellX, _cellY];

        /// <summary>
        /// Cells are created once here; Init clears them in place, so references kept in
        /// unit._fogCell stay valid.
        /// </summary>
        static Fog()
        {
            for (int i = 0; i < _cellX; i++)
            {
                for (int j = 0; j < _cellY; j++)
                {
                    _cells[i, j] = new FogCell(i, j);
                }
            }
        }
        
        public static void Init()
        {
            for (int i = 0; i < _cellX; i++)
            {
                for (int j = 0; j < _cellY; j++)
                {
                    _cells[i, j].Clear();
                }
            }

            _changedFlag = 0;
            _sideFlag = 0;
        }

        public static FogCell GetCell(d2.Vector pos)
        {
            int xIdx, yIdx;
            GetCellIdx(pos, out xIdx, out yIdx);
            return _cells[xIdx, yIdx];
        }

        public static FogCell GetCell(int xIdx, int yIdx)
        {
            return _cells[xIdx, yIdx];
        }

        public static bool GetCellVisible(int xIdx, int yIdx)
        {
            return _cells[xIdx, yIdx].Visible;
        }

        public static bool GetCellVisible(d2.Vector pos)
        {
            int xIdx, yIdx;
            GetCellIdx(pos, out xIdx, out yIdx);
            return GetCellVisible(xIdx, yIdx);
        }

        public static void SetVisible(FogCell center, BaseUnit unit, int visible)
        {
            if (unit.Sight == 0)
            {
                return;
            }

            // Integer division: Sight 350 gives a radius of 3 cells. A null list leaves the counts
            // unchanged.
            int cellSight = unit.Sight / FogCell._width;
            var list = d2fog.MapDataManager.GetCellsBySight(center._x, center._y, cellSight);
            if (list == null)
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                _cells[list[i]._x, list[i]._y].SetVisible(unit.Side, visible);
            }
        }

        public static void MoveVisible(FogCell before, FogCell after, BaseUnit unit)
        {
            if (unit.Sight == 0)
            {
                return;
            }

            int cellSight = unit.Sight / FogCell._width;
            List<d2fog.CellRef> adds, rems;
            // Only the difference between the old and new sight areas is applied: +1 for cells
            // entering, -1 for cells leaving. A false return applies nothing.
            bool isMove = d2fog.MapDataManager.GetAddsRemsBySight(before._x, before._y, after._x, after._y, cellSight, out adds, out rems);
            if (isMove == false)
            {
                return;
            }
            for (int i = 0; i < adds.Count; i++)
            {
                _cells[adds[i]._x, adds[i]._y].SetVisible(unit.Side, +1);
            }
            for (int i = 0; i < rems.Count; i++)
            {
                _cells[rems[i]._x, rems[i]._y].SetVisible(unit.Side, -1);
            }
        }

        // 이 함수는 outter에서 SIDE를 add/remove할때 같이 호출해줘야한다
        private static void SetGetVisibleDelegate()
        {
            switch (_sideFlag)
            {
                case 0: FogCell.GetVisible = FogCell.GetVisibleNone; break;
                case 1: FogCell.GetVisible = FogCell.GetVisibleUp; break;
                case 2: FogCell.GetVisible = FogCell.GetVisibleDown; break;
                case 3: FogCell.GetVisible = FogCell.GetVisibleAll; break;
            }
        }

        public static void AddSideFlag(SIDE side)
        {
            // Adding UP and then DOWN gives flag 3 and GetVisibleAll. A flag value with no
            // matching case leaves the delegate as it was.
            _sideFlag |= 1 << (int)side;
            SetGetVisibleDelegate();
            SetChanged();
            RefreshAllCells();
        }

        public static void RemoveSideFlag(SIDE side)
        {
            _sideFlag &= ~(1 << (int)side);
            SetGetVisibleDelegate();
            SetChanged();
            RefreshAllCells();
        }

        public static bool GetSideFlag(SIDE side)
        {
            return (_sideFlag & (1 << (int)side)) != 0;
        }

        public static bool GetChanged(int flag)
        {
            return (_changedFlag & flag) != 0;
        }

        public static void ResetChanged(int flag)
        {
            _changedFlag &= ~flag;
        }

        public static void SetChanged()
        {
            _changedFlag = -1;
        }

        public static void RefreshAllCells()
        {
            for (int i = 0; i < _cellX; i++)
            {
                for (int j = 0; j < _cellY; j++)
                {
                    _cells[i, j].Refresh();
                }
            }
        }

        public static void GetCellIdx(d2.Vector vec, out int x, out int y)
        {
            // Positions off the grid clamp to edge cells. For example, (-1150, 0) gives x = 50/100
            // = 0 and y = 2800/100 = 28.
            x = d2.Math.Clamp((vec._x - MIN_X) / FogCell._width, 0, _maxCellX);
            y = d2.Math.Clamp((vec._y - MIN_Y) / FogCell._width, 0, _maxCellY);
        }
    }
}
