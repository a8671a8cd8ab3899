/*
 * Frames a packet in a memory stream as an eight-byte header of body length and command, followed
 * by the serialized body.
 */
using System.IO;

namespace Zallelor
{
    public class Serialization
    {
        public static MemoryStream ToMemoryStream(IPacket packet)
        {
            MemoryStream mstream = new MemoryStream(4096);

            // The header space is skipped first because the length is only known once the body is
            // written.
            mstream.Seek(Header.Size, SeekOrigin.Begin);

            BinaryWriter writer = new BinaryWriter(mstream);

            packet.Serialize(writer);

            int positionToRecord = (int)mstream.Position;

            mstream.Seek(0, SeekOrigin.Begin);

            // E.g. a six-byte body ends at position 14, so 14 - 8 = 6 is written; the final seek
            // leaves Position at the end of the frame.
            writer.Write(positionToRecord - Header.Size);

            writer.Write(packet.Cmd);

            mstream.Seek(positionToRecord, SeekOrigin.Begin);

            return mstream;
        }
    }
}
