/*
 * Reads and writes nested grid data in a binary format using BinaryWriter and BinaryReader. A
 * GridData holds rows of CellData, each CellData holds AreaData entries, and each AreaData holds
 * lists of CellRef coordinate pairs. Every Pack writes a 32-bit count before each list and then
 * its items, and the matching Unpack reads the same fields in the same order, so a change to one
 * side must be mirrored on the other. Unpack methods append to the lists already in the object
 * rather than replacing them, so they are meant for freshly constructed instances.
 */
using System.Collections.Generic;
using System.IO;

namespace d2fog
{
    // CellRef
    //_x		int8_t
    //_y		int8_t

    // AreaData
    //_cells	int32_t
    //_cells	[CellRef]*[_cells]
    //_adds		int32_t
    //int32_t
    //_adds		[[CellRef]*[int32_t]]*[_adds]
    //_rems		int32_t
    //int32_t
    //_rems		[[CellRef]*[int32_t]]*[_rems]

    // CellData
    //_x		int8_t
    //_y		int8_t
    //_areas	int32_t
    //_areas	[AreaData]*[_areas]

    // GridData
    //_width	int32_t
    //_height	int32_t
    //_cellWidth	int32_t
    //_cells	int32_t
    //int32_t
    //_cells	[[CellData]*[int32_t]]*[_cells]

    public class CellRef
    {
        /// <summary>
        /// Each coordinate is one signed byte, so it ranges from -128 to 127 and a packed CellRef
        /// takes exactly two bytes.
        /// </summary>
        public sbyte _x;
        public sbyte _y;

        public CellRef()
        {
        }

        /// <summary>
        /// The sbyte field type selects the one-byte BinaryWriter.Write overload, which keeps each
        /// coordinate at a single byte.
        /// </summary>
        public void Pack(BinaryWriter writer)
        {
            writer.Write(_x);
            writer.Write(_y);
        }

        public void Unpack(BinaryReader reader)
        {
            _x = reader.ReadSByte();
            _y = reader.ReadSByte();
        }
    }

    public class AreaData
    {
        /// <summary>
        /// _cells is one flat list, while _adds and _rems are lists of lists whose inner lists each
        /// carry their own count on the wire.
        /// </summary>
        public List<CellRef> _cells = new List<CellRef>();
        public List<List<CellRef>> _adds = new List<List<CellRef>>();
        public List<List<CellRef>> _rems = new List<List<CellRef>>();

        public AreaData()
        {
        }

        /// <summary>
        /// Worked size: one cell, one add list holding two refs and no rem lists packs as 4+2, then
        /// 4+4+4, then 4, for 22 bytes in all.
        /// </summary>
        public void Pack(BinaryWriter writer)
        {
            writer.Write(_cells.Count);

            for (int i = 0; i < _cells.Count; ++i)
            {
                _cells[i].Pack(writer);
            }

            writer.Write(_adds.Count);

            for (int i = 0; i < _adds.Count; ++i)
            {
                writer.Write(_adds[i].Count);

                for (int j = 0; j < _adds[i].Count; ++j)
                {
                    _adds[i][j].Pack(writer);
                }
            }

            writer.Write(_rems.Count);

            for (int i = 0; i < _rems.Count; ++i)
            {
                writer.Write(_rems[i].Count);

                for (int j = 0; j < _rems[i].Count; ++j)
                {
                    _rems[i][j].Pack(writer);
                }
            }
        }

        public void Unpack(BinaryReader reader)
        {
            // Counts come straight from the stream, and a count of zero or less skips the loop and
            // leaves the list unchanged.
            int count = reader.ReadInt32();

            for (int i = 0; i < count; ++i)
            {
                CellRef cr = new CellRef();
                cr.Unpack(reader);
                _cells.Add(cr);
            }

            int addsCount = reader.ReadInt32();

            for (int i = 0; i < addsCount; ++i)
            {
                // The inner list is added before it is filled so that _adds[i] refers to it, and
                // this index only lines up when _adds starts empty.
                _adds.Add(new List<CellRef>());
                int addCount = reader.ReadInt32();

                for (int j = 0; j < addCount; ++j)
                {
                    CellRef cr = new CellRef();
                    cr.Unpack(reader);
                    _adds[i].Add(cr);
                }
            }

            int remsCount = reader.ReadInt32();

            for (int i = 0; i < remsCount; ++i)
            {
                _rems.Add(new List<CellRef>());
                int remCount = reader.ReadInt32();

                for (int j = 0; j < remCount; ++j)
                {
                    CellRef cr = new CellRef();
                    cr.Unpack(reader);
                    _rems[i].Add(cr);
                }
            }
        }
    }

    public class CellData
    {
        public sbyte _x;
        public sbyte _y;
        public List<AreaData> _areas = new List<AreaData>();

        public CellData()
        {
        }

        /// <summary>
        /// The sbyte coordinates go first, then the area count, then each AreaData in list order.
        /// </summary>
        public void Pack(BinaryWriter writer)
        {
            writer.Write(_x);
            writer.Write(_y);
            writer.Write(_areas.Count);

            for (int i = 0; i < _areas.Count; ++i)
            {
                _areas[i].Pack(writer);
            }
        }

        public void Unpack(BinaryReader reader)
        {
            _x = reader.ReadSByte();
            _y = reader.ReadSByte();
            int count = reader.ReadInt32();

            for (int i = 0; i < count; ++i)
            {
                AreaData areaData = new AreaData();
                areaData.Unpack(reader);
                _areas.Add(areaData);
            }
        }
    }

    public class GridData
    {
        public int _width;
        public int _height;
        public int _cellWidth;
        public List<List<CellData>> _cells = new List<List<CellData>>();

        public GridData()
        {
        }

        /// <summary>
        /// Width, height and cell width are only stored and restored here; the row and per-row
        /// counts come from the _cells lists themselves and are not compared with them.
        /// </summary>
        public void Pack(BinaryWriter writer)
        {
            writer.Write(_width);
            writer.Write(_height);
            writer.Write(_cellWidth);
            writer.Write(_cells.Count);

            for (int i = 0; i < _cells.Count; ++i)
            {
                writer.Write(_cells[i].Count);

                for (int j = 0; j < _cells[i].Count; ++j)
                {
                    _cells[i][j].Pack(writer);
                }
            }
        }

        public void Unpack(BinaryReader reader)
        {
            _width = reader.ReadInt32();
            _height = reader.ReadInt32();
            _cellWidth = reader.ReadInt32();
            int count = reader.ReadInt32();

            for (int i = 0; i < count; ++i)
            {
                // As in AreaData, _cells[i] refers to the row just added only when _cells starts
                // empty.
                _cells.Add(new List<CellData>());
                int cellCount = reader.ReadInt32();

                for (int j = 0; j < cellCount; ++j)
                {
                    CellData cell = new CellData();
                    cell.Unpack(reader);
                    _cells[i].Add(cell);
                }
            }
        }
    }
}
