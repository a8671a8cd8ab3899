/*
 * Packet whose Serialize writes the match id, the AI flag, both players, the arena level and the
 * relay address, and whose Deserialize reads them back in that order; Cmd gives its fixed numeric
 * id.
 */
using Zallelor;
using System.IO;

namespace MiniCombatProtocol
{
    public class MatchAck : IPacket, ISerializer
    {
        /// <summary>
        /// Both players are created up front, so Deserialize can fill them in place rather than
        /// meeting a null reference.
        /// </summary>
        public MatchPlayer Player1 = new MatchPlayer();
        public MatchPlayer Player2 = new MatchPlayer();

        public MatchAck()
        {
            // The empty default lets a fresh instance serialize, since BinaryWriter.Write throws
            // on a null string.
            RelayAddress = string.Empty;
        }

        public uint Cmd
        {
            get { return 2938156513; }
        }

        public string CmdString
        {
            get { return "MatchAck"; }
        }

        public int MatchId { get; set; }

        public bool IsAIPlay { get; set; }

        public int ArenaLevel { get; set; }

        public string RelayAddress { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(MatchId);
            writer.Write(IsAIPlay);
            Player1.Serialize(writer);
            Player2.Serialize(writer);
            writer.Write(ArenaLevel);
            writer.Write(RelayAddress);
        }

        public void Deserialize(BinaryReader reader)
        {
            MatchId = reader.ReadInt32();
            IsAIPlay = reader.ReadBoolean();
            Player1.Deserialize(reader);
            Player2.Deserialize(reader);
            ArenaLevel = reader.ReadInt32();
            RelayAddress = reader.ReadString();
        }
    }
}
