/*
 * Packets for refreshing the player's unit decks and inventories, either plainly or with gold, and
 * for claiming gold by advertisement. The requests carry no body and serialize to zero bytes, so
 * only their Cmd tells the receiver what is asked. The two refresh replies share one layout: two
 * count-prefixed int lists, two count-prefixed maps of int key to Card, then the duration as
 * ticks. The gold variant appends Gold after that. Card writes and reads its own bytes, so its
 * Serialize and Deserialize must mirror each other for the counts here to stay aligned.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MiniCombatProtocol
{
	public class UnitRefreshReq : Zallelor.IPacket, Zallelor.ISerializer
	{
        public UnitRefreshReq() { }
        public uint Cmd { get { return 4077484061; } }
        public string CmdString { get { return "UnitRefreshReq"; } }

        /// <summary>
        /// An empty body is valid, because Session accepts a frame whose payload length is zero and
        /// still builds this packet from its command.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
        }

        public void Deserialize(BinaryReader reader)
        {
        }
	}
	
	public class UnitRefreshAck : Zallelor.IPacket, Zallelor.ISerializer
	{
        public UnitRefreshAck() { }
        public uint Cmd { get { return 1179728840; } }
        public string CmdString { get { return "UnitRefreshAck"; } }
        /// <summary>
        /// The public collections start empty so Deserialize can append to them directly; reading
        /// into an instance that already holds entries adds to them rather than replacing them.
        /// </summary>
        public List<int> DeckUSA = new List<int>();
        public List<int> DeckDEU = new List<int>();
        public Dictionary<int, Card> InventoryUSA = new Dictionary<int, Card>();
        public Dictionary<int, Card> InventoryDEU = new Dictionary<int, Card>();
        public TimeSpan Duration { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            // Each collection is written as its Int32 count followed by its items. For DeckUSA of
            // [3, 7] with everything else empty, the body is 4+8 bytes for DeckUSA, 4 for each of
            // the three empty counts and 8 for the ticks, 32 bytes in all.
            writer.Write(DeckUSA.Count);
            foreach (int value in DeckUSA) {
                writer.Write(value);
            }
            writer.Write(DeckDEU.Count);
            foreach (int value in DeckDEU) {
                writer.Write(value);
            }
            writer.Write(InventoryUSA.Count);
            foreach (KeyValuePair<int, Card> item in InventoryUSA) {
                writer.Write(item.Key);
                // Each entry is its key followed directly by the Card's bytes with no length
                // between, so the reader depends on Card.Deserialize consuming exactly what
                // Serialize wrote.
                item.Value.Serialize(writer);
            }
            writer.Write(InventoryDEU.Count);
            foreach (KeyValuePair<int, Card> item in InventoryDEU) {
                writer.Write(item.Key);
                item.Value.Serialize(writer);
            }
            writer.Write(Duration.Ticks);
        }

        public void Deserialize(BinaryReader reader)
        {
            // Counts are read back in the order they were written; a zero or negative count simply
            // skips its loop.
            int deckUSACount = reader.ReadInt32();
            for (int i = 0; i < deckUSACount; i++) {
                int value = reader.ReadInt32();
                DeckUSA.Add(value);
            }
            int deckDEUCount = reader.ReadInt32();
            for (int j = 0; j < deckDEUCount; j++) {
                int value = reader.ReadInt32();
                DeckDEU.Add(value);
            }
            int inventoryUSACount = reader.ReadInt32();
            for (int j = 0; j < inventoryUSACount; j++) {
                int key = reader.ReadInt32();
                Card card = new Card();
                card.Deserialize(reader);
                // Dictionary.Add throws on a duplicate key, so a stream that repeats a key fails
                // here, and Session turns that exception into OnError and Close.
                InventoryUSA.Add(key, card);
            }
            int inventoryDEUCount = reader.ReadInt32();
            for (int j = 0; j < inventoryDEUCount; j++) {
                int key = reader.ReadInt32();
                Card card = new Card();
                card.Deserialize(reader);
                InventoryDEU.Add(key, card);
            }
            Duration = TimeSpan.FromTicks(reader.ReadInt64());
        }
	}
	
	public class UnitRefreshByGoldReq : Zallelor.IPacket, Zallelor.ISerializer
	{
        public UnitRefreshByGoldReq() { }
        public uint Cmd { get { return 5311639; } }
        public string CmdString { get { return "UnitRefreshByGoldReq"; } }

        public void Serialize(BinaryWriter writer)
        {
        }

        public void Deserialize(BinaryReader reader)
        {
        }
	}
	
	public class UnitRefreshByGoldAck : Zallelor.IPacket, Zallelor.ISerializer
	{
        public UnitRefreshByGoldAck() { }
        public uint Cmd { get { return 3037286210; } }
        public string CmdString { get { return "UnitRefreshByGoldAck"; } }
        public List<int> DeckUSA = new List<int>();
        public List<int> DeckDEU = new List<int>();
        public Dictionary<int, Card> InventoryUSA = new Dictionary<int, Card>();
        public Dictionary<int, Card> InventoryDEU = new Dictionary<int, Card>();
        public TimeSpan Duration { get; set; }
        public int Gold { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(DeckUSA.Count);
            foreach (int value in DeckUSA) {
                writer.Write(value);
            }
            writer.Write(DeckDEU.Count);
            foreach (int value in DeckDEU) {
                writer.Write(value);
            }
            writer.Write(InventoryUSA.Count);
            foreach (KeyValuePair<int, Card> item in InventoryUSA) {
                writer.Write(item.Key);
                item.Value.Serialize(writer);
            }
            writer.Write(InventoryDEU.Count);
            foreach (KeyValuePair<int, Card> item in InventoryDEU) {
                writer.Write(item.Key);
                item.Value.Serialize(writer);
            }
            writer.Write(Duration.Ticks);
            // Gold comes after the ticks, so this body is exactly UnitRefreshAck's layout plus
            // four trailing bytes; reordering either side breaks the other.
            writer.Write(Gold);
        }

        public void Deserialize(BinaryReader reader)
        {
            int deckUSACount = reader.ReadInt32();
            for (int i = 0; i < deckUSACount; i++) {
                int value = reader.ReadInt32();
                DeckUSA.Add(value);
            }
            int deckDEUCount = reader.ReadInt32();
            for (int j = 0; j < deckDEUCount; j++) {
                int value = reader.ReadInt32();
                DeckDEU.Add(value);
            }
            int inventoryUSACount = reader.ReadInt32();
            for (int j = 0; j < inventoryUSACount; j++) {
                int key = reader.ReadInt32();
                Card card = new Card();
                card.Deserialize(reader);
                InventoryUSA.Add(key, card);
            }
            int inventoryDEUCount = reader.ReadInt32();
            for (int j = 0; j < inventoryDEUCount; j++) {
                int key = reader.ReadInt32();
                Card card = new Card();
                card.Deserialize(reader);
                InventoryDEU.Add(key, card);
            }
            Duration = TimeSpan.FromTicks(reader.ReadInt64());
            Gold = reader.ReadInt32();
        }
	}
	
	public class GoldByAdvertisementReq : Zallelor.IPacket, Zallelor.ISerializer
	{
        public GoldByAdvertisementReq() { }
        public uint Cmd { get { return 2143338370; } }
        public string CmdString { get { return "GoldByAdvertisementReq"; } }

        public void Serialize(BinaryWriter writer)
        {
        }

        public void Deserialize(BinaryReader reader)
        {
        }
	}
	
	public class GoldByAdvertisementAck : Zallelor.IPacket, Zallelor.ISerializer
	{
        public GoldByAdvertisementAck() { }
        public uint Cmd { get { return 3399023703; } }
        public string CmdString { get { return "GoldByAdvertisementAck"; } }
        /// <summary>
        /// FreeGold and Gold are both Int32 and are read back in this order, giving an eight-byte
        /// body.
        /// </summary>
        public int FreeGold { get; set; }
        public int Gold { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(FreeGold);
            writer.Write(Gold);
        }

        public void Deserialize(BinaryReader reader)
        {
            FreeGold = reader.ReadInt32();
            Gold = reader.ReadInt32();
        }
	}
}
