/*
 * Packet of five 32-bit ints (match id, Elo, gold, match Elo and match gold) that Serialize writes
 * and Deserialize reads in the same order.
 */
using Zallelor;
using System.IO;

namespace MiniCombatProtocol
{
    public class MatchEndAck : IPacket, ISerializer
    {
        public MatchEndAck()
        {
        }

        public uint Cmd
        {
            get { return 725084333; }
        }

        public string CmdString
        {
            get { return "MatchEndAck"; }
        }

        public int MatchId { get; set; }

        public int Elo { get; set; }

        public int Gold { get; set; }

        public int MatchElo { get; set; }

        public int MatchGold { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(MatchId);
            writer.Write(Elo);
            writer.Write(Gold);
            writer.Write(MatchElo);
            writer.Write(MatchGold);
        }

        /// <summary>
        /// Reads exactly 20 bytes, four per int, little-endian as BinaryWriter wrote them;
        /// reordering either method shifts every later field.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            MatchId = reader.ReadInt32();
            Elo = reader.ReadInt32();
            Gold = reader.ReadInt32();
            MatchElo = reader.ReadInt32();
            MatchGold = reader.ReadInt32();
        }
    }
}
