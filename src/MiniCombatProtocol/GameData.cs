/*
 * Carries a player's account state and turns it into a flat binary record. Serialize writes every
 * field in a fixed order and Deserialize reads the same order back, so adding, removing or
 * reordering a field means changing both methods together. Each collection goes out as an Int32
 * count followed by its entries, and the nested Card records and the flag buffer write themselves
 * into the same writer.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Zallelor;

namespace MiniCombatProtocol
{
    public class GameData : ISerializer
    {
        public Int64 DbId { get; set;}
        public String Name { get; set;}
        public String Email { get; set;}
        public Int32 Gold { get; set;}
        public Int32 Elo { get; set;}
        public Nation Nation { get; set;}
        /// <summary>
        /// Each deck is a list of plain Int32 entries, sent as a count then each value; an empty
        /// list costs only the four-byte count.
        /// </summary>
        public List<Int32> DeckUSA = new List<Int32>();
        public List<Int32> DeckDEU = new List<Int32>();
        /// <summary>
        /// Inventories map an Int32 key to a Card; the key is written on its own before the card,
        /// apart from Card.Id, so this code does not tie the two together.
        /// </summary>
        public Dictionary<Int32, Card> InventoryUSA = new Dictionary<Int32, Card>();
        public Dictionary<Int32, Card> InventoryDEU = new Dictionary<Int32, Card>();
        public BitFlagBuffer EventFlag = new BitFlagBuffer();
        public DateTime UnitRefreshTime { get; set; }
        public DateTime SubscriptionTime { get; set; }

        /// <summary>
        /// Strings start empty because BinaryWriter.Write(string) throws on null, so a fresh
        /// instance can be serialized without setting them.
        /// </summary>
        public GameData()
        {
            Name = string.Empty;
            Email = string.Empty;
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(DbId);
            writer.Write(Name);
            writer.Write(Email);
            writer.Write(Gold);
            writer.Write(Elo);
            writer.Write((Int32)Nation);

            writer.Write(DeckUSA.Count);
            foreach (var e in DeckUSA)
            {
                writer.Write(e);
            }

            writer.Write(DeckDEU.Count);
            foreach (var e in DeckDEU)
            {
                writer.Write(e);
            }

            // Each entry is a four-byte key plus the six-byte card, e.g. two entries take 4 + 2 ×
            // 10 = 24 bytes including the count.
            writer.Write(InventoryUSA.Count);
            foreach (var e in InventoryUSA)
            {
                writer.Write(e.Key);
                e.Value.Serialize(writer);
            }

            writer.Write(InventoryDEU.Count);
            foreach (var e in InventoryDEU)
            {
                writer.Write(e.Key);
                e.Value.Serialize(writer);
            }

            EventFlag.Serialize(writer);
            // ToBinary packs the DateTime's Kind with its ticks, and FromBinary restores both on
            // the reading side.
            writer.Write(UnitRefreshTime.ToBinary());
            writer.Write(SubscriptionTime.ToBinary());

        }

        public void Deserialize(BinaryReader reader)
        {
            DbId = reader.ReadInt64();
            Name = reader.ReadString();
            Email = reader.ReadString();
            Gold = reader.ReadInt32();
            Elo = reader.ReadInt32();
            Nation = (Nation) reader.ReadInt32();

            // Entries are appended to the existing lists, so reading into a newly constructed
            // instance yields exactly the sent contents.
            Int32 deckUSACount = reader.ReadInt32();
            for (Int32 i = 0; i < deckUSACount; ++i)
            {
                Int32 cardKey = reader.ReadInt32();
                DeckUSA.Add(cardKey);
            }

            Int32 deckDEUCount = reader.ReadInt32();
            for (Int32 i = 0; i < deckDEUCount; ++i)
            {
                Int32 cardKey = reader.ReadInt32();
                DeckDEU.Add(cardKey);
            }

            Int32 inventoryUSACount = reader.ReadInt32();
            for (Int32 i = 0; i < inventoryUSACount; ++i)
            {
                Int32 key = reader.ReadInt32();
                Card card = new Card();
                card.Deserialize(reader);

                // Dictionary.Add throws on a repeated key, so a record that lists the same key
                // twice fails here.
                InventoryUSA.Add(key, card);
            }

            Int32 inventoryDEUCount = reader.ReadInt32();
            for (Int32 i = 0; i < inventoryDEUCount; ++i)
            {
                Int32 key = reader.ReadInt32();
                Card card = new Card();
                card.Deserialize(reader);
                InventoryDEU.Add(key, card);
            }

            EventFlag.Deserialize(reader);
            UnitRefreshTime = DateTime.FromBinary(reader.ReadInt64());
            SubscriptionTime = DateTime.FromBinary(reader.ReadInt64());
        }
    }
}
