/*
 * Precomputes, for a 24 × 56 grid of 100-unit cells, which cells fall within each of six ranges
 * around every cell. For each range and each of the eight neighbour steps, it also records the
 * cells gained and lost when moving between adjacent cells. CreateDataFile builds this table in
 * three passes that must run in order: one offset pattern per range, measured around a middle
 * cell; that pattern translated onto every cell and clipped at the grid edge; then the add and
 * remove lists, which read the neighbours' finished areas. The result is packed with a
 * BinaryWriter and written to a file, and LoadDataFile reads such a file back into the shared
 * _gridData.
 */
using System.Collections.Generic;
using System.IO;

namespace d2fog
{
	public static class MapDataGenerator
	{
		// grid 2400 x 5600
		private const int WIDTH = 2400;
		private const int HEIGHT = 5600;
		private const int CELL_WIDTH = 100;
		/// <summary>
		/// Cell counts per axis: WIDTH / CELL_WIDTH = 24 and HEIGHT / CELL_WIDTH = 56; cell indices
		/// are stored as sbyte, so they must stay below 128.
		/// </summary>
		private const int X_ARR = 24;
		private const int Y_ARR = 56;

		public static void CreateDataFile(string filename)
		{
			GridData gridData = new GridData();
			gridData._width = WIDTH;
			gridData._height = HEIGHT;
			gridData._cellWidth = CELL_WIDTH;

			// cell
			for (int x = 0; x < X_ARR; x++) {
				// Cells are indexed [x][y], and each cell records its own indices so later passes
				// can reach its neighbours from the cell alone.
				gridData._cells.Add(new List<CellData>());
				for (int y = 0; y < Y_ARR; y++) {
					CellData cell = new CellData();
					cell._x = (sbyte)x;
					cell._y = (sbyte)y;
					gridData._cells[x].Add(cell);
				}
			}

			// 상대적인 areacell 정보
			List<List<CellRef>> relCellRefs = new List<List<CellRef>>();
			// relCellRefs[i] holds the offset pattern for _ranges[i]; MakeCellArea relies on this
			// index lining up with _ranges.
			for (int i = 0; i < _ranges.Length; i++) {
				relCellRefs.Add(MakeRelArea(_ranges[i], gridData));
			}

			// cell의 areadata를 채움
			for (int x = 0; x < X_ARR; x++) {
				for (int y = 0; y < Y_ARR; y++) {
					MakeCellArea(gridData._cells[x][y], relCellRefs, gridData);
				}
			}

			// 주변 셀 8방향에 대한 Add/Rem 정보
			for (int x = 0; x < X_ARR; x++) {
				for (int y = 0; y < Y_ARR; y++) {
					MakeAddRemArea(gridData._cells[x][y], gridData);
				}
			}

			// packing
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			gridData.Pack(bw);

			// Flushing the writer pushes any buffered bytes into the MemoryStream before ToArray
			// copies them out.
			bw.Flush();
			ms.Flush();

			// 만들어진 바이너리
			byte[] bytes = ms.ToArray();

			// 자원 정리
			bw = null;
			ms = null;

			// 바이너리 데이터 파일로 저장
			File.WriteAllBytes(filename, bytes);
		}

		public static void LoadDataFile(string filename)
		{
			// 바트니리 데이터 파일에서 로드
			byte[] bytes = File.ReadAllBytes(filename);

			// unpacking
			MemoryStream ms = new MemoryStream(bytes);
			BinaryReader br = new BinaryReader(ms);

			// Fills this class's own _gridData; MapDataManager keeps a separate _gridData that
			// only its Init fills.
			_gridData.Unpack(br);

			// 자원 정리
			br = null;
			ms = null;
		}

		/// <summary>
		/// Range in map units for each area index; each is a sight cell count times CELL_WIDTH,
		/// matching MapDataManager.GetRangeType, so sight 6 maps to index 2 and range 600.
		/// </summary>
		private static readonly int[] _ranges = { 100, 300, 600, 700, 800, 900 };
		/// <summary>
		/// The eight neighbour steps (dx, dy); position j here is the direction index of every
		/// _adds and _rems list and the value MapDataManager.GetDirection returns.
		/// </summary>
		private static readonly int[,] _relIdx = { { -1, -1 }, { -1, 0 }, { -1, 1 }, { 0, -1 }, { 0, 1 }, { 1, -1 }, { 1, 0 }, { 1, 1 } };

		// areaRelCells
		private static List<CellRef> MakeRelArea(int range, GridData gridData)
		{
			List<CellRef> refList = new List<CellRef>();
			int rangePow2 = d2.Math.Pow2(range);
			// (1250, 2850) is the middle of cell (12, 28), which spans 1200–1300 by 2800–2900, so
			// each pattern is measured from a cell centre near the grid middle.
			d2.Vector pos0 = new d2.Vector(1250, 2850);
			CellData centerCell = GetCell(pos0, gridData._cells);

			d2.Vector[] verts = { new d2.Vector(), new d2.Vector(), new d2.Vector(), new d2.Vector() };

			for (int x = 0; x < X_ARR; x++)
				for (int y = 0; y < Y_ARR; y++)
				{
					int x0 = x * CELL_WIDTH;
					int y0 = y * CELL_WIDTH;
					int x1 = (x + 1) * CELL_WIDTH;
					int y1 = (y + 1) * CELL_WIDTH;

					verts[0].Set(x0, y0);
					verts[1].Set(x0, y1);
					verts[2].Set(x1, y0);
					verts[3].Set(x1, y1);

					// A cell joins the pattern when any one of its four corners passes
					// CheckInRangePow2 against the centre point, so cells that are only partly
					// covered are included.
					if (pos0.CheckInRangePow2(verts[0], rangePow2)
					|| pos0.CheckInRangePow2(verts[1], rangePow2)
					|| pos0.CheckInRangePow2(verts[2], rangePow2)
					|| pos0.CheckInRangePow2(verts[3], rangePow2))
					{
						CellRef cellRef = new CellRef();
						// Offsets are relative to the centre cell and run from −12 to 11 in x and
						// −28 to 27 in y; for example, cell (14, 27) is stored as (2, −1).
						cellRef._x = (sbyte)(x - centerCell._x);
						cellRef._y = (sbyte)(y - centerCell._y);
						refList.Add(cellRef);
					}
				}

			return refList;
		}

		private static void MakeCellArea(CellData cellData, List<List<CellRef>> relAreas, GridData gridData)
		{
			for (int i = 0; i < _ranges.Length; i++) {
				cellData._areas.Add(new AreaData());

				for (int j = 0; j < relAreas[i].Count; j++) {
					CellRef cellRef = relAreas[i][j];
					// Targets outside the grid are skipped, so cells near an edge get smaller
					// areas than inner cells.
					CellData relCellData = GetRelCell(cellData, cellRef._x, cellRef._y, gridData._cells);
					if (relCellData == null)
						continue;
					cellData._areas[i]._cells.Add(ToRef(relCellData));
				}
			}
		}

		private static void MakeAddRemArea(CellData cellData, GridData gridData)
		{
			for (int i = 0; i < _ranges.Length; i++) {
				for (int j = 0; j < _relIdx.GetLength(0); j++) {
					int xPlus = _relIdx[j, 0]; 	// -1 .. 1
					int yPlus = _relIdx[j, 1];

					// A missing neighbour still gets two empty lists, so that index j in _adds and
					// _rems always matches direction j in _relIdx.
					CellData relCellData = GetRelCell(cellData, xPlus, yPlus, gridData._cells);
					if (relCellData == null) {
						cellData._areas[i]._adds.Add(new List<CellRef>());
						cellData._areas[i]._rems.Add(new List<CellRef>());
						continue;
					}
					// adds holds the cells in this cell's area but not in the neighbour's, and
					// rems the reverse; MapDataManager reads them on the destination cell, using
					// the direction that points back to the cell the move came from.
					cellData._areas[i]._adds.Add(Except(cellData._areas[i]._cells, relCellData._areas[i]._cells));
					cellData._areas[i]._rems.Add(Except(relCellData._areas[i]._cells, cellData._areas[i]._cells));
				}
			}
		}

		/// <summary>
		/// Returns the items of list1 whose x and y match no item in list2, keeping list1's order;
		/// each item costs a linear search of list2.
		/// </summary>
		public static List<CellRef> Except(List<CellRef> list1, List<CellRef> list2)
		{
			List<CellRef> exceptList = new List<CellRef>();
			for (int i = 0; i < list1.Count; i++) {
				if (FindCellRef(list2, list1[i]) == false)
					exceptList.Add(list1[i]);
			}
			return exceptList;
		}

		private static bool FindCellRef(List<CellRef> list, CellRef rhs)
		{
			for (int i = 0; i < list.Count; i++) {
				CellRef lhs = list[i];
				if (lhs._x == rhs._x && lhs._y == rhs._y)
					return true;
			}
			return false;
		}

		// return null if not exist
		private static CellData GetRelCell(CellData cellData, int xPlus, int yPlus, List<List<CellData>> cells)
		{
			int x = cellData._x + xPlus;
			int y = cellData._y + yPlus;
			if (x < 0 || x >= X_ARR || y < 0 || y >= Y_ARR)
				return null;
			return cells[x][y];
		}

		// must exist
		private static CellData GetCell(d2.Vector vec, List<List<CellData>> cells)
		{
			// Clamping puts positions outside the grid into the nearest edge cell, so this lookup
			// always returns a cell.
			int x = d2.Math.Clamp(vec._x / CELL_WIDTH, 0, X_ARR - 1);
			int y = d2.Math.Clamp(vec._y / CELL_WIDTH, 0, Y_ARR - 1);
			return cells[x][y];
		}

		private static CellRef ToRef(CellData cellData)
		{
			CellRef cellRef = new CellRef();
			cellRef._x = cellData._x;
			cellRef._y = cellData._y;
			return cellRef;
		}

		public static GridData _gridData = new GridData();
	}
}
