/*
 * Fixed-size bit set of Size bytes that is serialized as raw bytes. Flag n lives in byte n/8 at
 * bit n%8, so flag 13 is bit 5 of byte 1. With Size 30, flags 0 to 239 fit, and larger ones throw
 * an index error.
 */
using Zallelor;
using System.IO;

namespace MiniCombatProtocol
{
    public class BitFlagBuffer : ISerializer
    {
        public static int Size = 30;
        private byte[] buffer = new byte[Size];

        public BitFlagBuffer()
        {
        }

        public bool GetValue(int value)
        {
            int index = value / 8;
            byte bit = (byte)(1 << (value % 8));
            return (0 == (buffer[index] & bit)) ? false : true;
        }
    
        public void SetValue(int value)
        {
            int index = value / 8;
            int pos = value % 8;
            buffer[index] |= (byte)(0x01 << pos);
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(buffer);
        }

        public void Deserialize(BinaryReader reader)
        {
            buffer = reader.ReadBytes(Size);
        }

        public byte[] GetBuffer()
        {
            return buffer;
        }
    }
}
