/*
 * Holds a card's id and two flags as a fixed six-byte record, a four-byte Int32 then one byte per
 * Boolean, which Deserialize must read back in exactly that order.
 */
using System;
using System.IO;
using Zallelor;

namespace MiniCombatProtocol
{
    public class Card : ISerializer
    {
        public Int32 Id { get; set; }
        public Boolean IsFree { get; set; }
        public Boolean IsPaid { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write(IsFree);
            writer.Write(IsPaid);
        }

        public void Deserialize(BinaryReader reader)
        {
            Id = reader.ReadInt32();
            IsFree = reader.ReadBoolean();
            IsPaid = reader.ReadBoolean();
        }
    }
}
