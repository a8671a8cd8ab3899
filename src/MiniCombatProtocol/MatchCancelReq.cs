/*
 * Packet carrying the match type as one length-prefixed string, with Cmd giving its fixed numeric
 * id.
 */
using Zallelor;
using System.IO;

namespace MiniCombatProtocol
{
    public class MatchCancelReq : IPacket, ISerializer
    {
        public MatchCancelReq()
        {
            // The empty default lets a fresh instance serialize, since BinaryWriter.Write throws
            // on a null string.
            MatchType = string.Empty;
        }

        public uint Cmd
        {
            get { return 116568635; }
        }

        public string CmdString
        {
            get { return "MatchCancelReq"; }
        }

        public string MatchType { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(MatchType);
        }

        public void Deserialize(BinaryReader reader)
        {
            MatchType = reader.ReadString();
        }
    }
}
