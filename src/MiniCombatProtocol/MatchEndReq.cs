/*
 * Packet holding a match id plus each player's DbId and score; Serialize and Deserialize walk the
 * fields in one shared order.
 */
using Zallelor;
using System.IO;

namespace MiniCombatProtocol
{
    public class MatchEndReq : IPacket, ISerializer
    {
        public MatchEndReq()
        {
        }

        public uint Cmd
        {
            get { return 2658118520; }
        }

        public string CmdString
        {
            get { return "MatchEndReq"; }
        }

        public int MatchId { get; set; }

        /// <summary>
        /// DbIds are 64-bit, so each takes 8 bytes on the wire, against 4 for each int.
        /// </summary>
        public long Player1DbId { get; set; }
        public int Player1Score { get; set; }

        public long Player2DbId { get; set; }
        public int Player2Score { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(MatchId);
            writer.Write(Player1DbId);
            writer.Write(Player1Score);
            writer.Write(Player2DbId);
            writer.Write(Player2Score);
        }

        public void Deserialize(BinaryReader reader)
        {
            // The total read is 4 + 8 + 4 + 8 + 4 = 28 bytes; reading in any other order gives
            // fields the wrong values.
            MatchId = reader.ReadInt32();
            Player1DbId = reader.ReadInt64();
            Player1Score = reader.ReadInt32();
            Player2DbId = reader.ReadInt64();
            Player2Score = reader.ReadInt32();
        }
    }
}
