/*
 * Four request/reply packets for buying a product and a subscription. Each has a fixed Cmd that
 * ProtocolFactory and ProtocolDispatcher key on, and each writes its fields with BinaryWriter in
 * declaration order. Deserialize must read the same fields in the same order and types, because
 * the stream carries no field tags and one mismatch shifts every later read. Strings go out
 * length-prefixed, ints as four bytes and a TimeSpan as its 64-bit tick count.
 */
using System;
using System.IO;

namespace MiniCombatProtocol
{
    public class PurchaseReq : Zallelor.IPacket, Zallelor.ISerializer
    {
        /// <summary>
        /// Both strings start empty because BinaryWriter.Write throws on a null string, so a packet
        /// sent without setting them still serializes.
        /// </summary>
        public PurchaseReq() { ProductId = string.Empty; TransactionId = string.Empty; }
        public uint Cmd { get { return 446892506; } }
        public string CmdString { get { return "PurchaseReq"; } }
        public string ProductId { get; set; }
        public string TransactionId { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(ProductId);
            writer.Write(TransactionId);
        }

        public void Deserialize(BinaryReader reader)
        {
            ProductId = reader.ReadString();
            TransactionId = reader.ReadString();
        }
    }
	
    public class PurchaseAck : Zallelor.IPacket, Zallelor.ISerializer
    {
        public PurchaseAck() { ProductId = string.Empty; }
        public uint Cmd { get { return 2952481295; } }
        public string CmdString { get { return "PurchaseAck"; } }
        public string ProductId { get; set; }
        public int Gold { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(ProductId);
            writer.Write(Gold);
        }

        public void Deserialize(BinaryReader reader)
        {
            ProductId = reader.ReadString();
            Gold = reader.ReadInt32();
        }
    }
	
    public class SubscriptionReq : Zallelor.IPacket, Zallelor.ISerializer
    {
        public SubscriptionReq() { ProductId = string.Empty; }
        public uint Cmd { get { return 3681386998; } }
        public string CmdString { get { return "SubscriptionReq"; } }
        public string ProductId { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(ProductId);
        }

        public void Deserialize(BinaryReader reader)
        {
            ProductId = reader.ReadString();
        }
    }
	
    public class SubscriptionAck : Zallelor.IPacket, Zallelor.ISerializer
    {
        public SubscriptionAck() { ProductId = string.Empty; }
        public uint Cmd { get { return 1849016867; } }
        public string CmdString { get { return "SubscriptionAck"; } }
        public string ProductId { get; set; }
        public int Gold { get; set; }
        public TimeSpan Duration { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(ProductId);
            writer.Write(Gold);
            // Duration travels as Ticks in 100-nanosecond units, so one day is written as
            // 864,000,000,000 and FromTicks restores it exactly.
            writer.Write(Duration.Ticks);
        }

        public void Deserialize(BinaryReader reader)
        {
            ProductId = reader.ReadString();
            Gold = reader.ReadInt32();
            Duration = TimeSpan.FromTicks(reader.ReadInt64());
        }
    }
}
