using System.IO;

namespace MiniCombatProtocol
{
    /// <summary>
    /// PacketHandler.OnDisconnected queues this locally with Command left at zero, so the game
    /// loop learns of the disconnect in order with the other packets.
    /// </summary>
    public class InternalMsg : Zallelor.IPacket, Zallelor.ISerializer
    {
        public InternalMsg() { }
        public uint Cmd { get { return 264628080; } }
        public string CmdString { get { return "InternalMsg"; } }
        public int Command { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Command);
        }

        public void Deserialize(BinaryReader reader)
        {
            Command = reader.ReadInt32();
        }
    }
}
