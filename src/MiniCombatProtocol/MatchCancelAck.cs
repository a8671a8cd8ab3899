/*
 * Packet carrying a single bool, Result, which is written and read as one byte; Cmd and CmdString
 * identify it.
 */
using Zallelor;
using System.IO;

namespace MiniCombatProtocol
{
    public class MatchCancelAck : IPacket, ISerializer
    {
        public MatchCancelAck()
        {
        }

        public uint Cmd
        {
            get { return 3014324718; }
        }

        public string CmdString
        {
            get { return "MatchCancelAck"; }
        }

        public bool Result { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Result);
        }

        /// <summary>
        /// Reads back the byte that Serialize wrote; any nonzero byte gives true.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            Result = reader.ReadBoolean();
        }
    }
}
