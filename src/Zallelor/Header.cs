/*
 * Fixed eight-byte frame header: a UInt32 payload length, then a UInt32 command.
 */
using System;

namespace Zallelor
{
    public class Header
    {
        public static int Size = (sizeof(UInt32) + sizeof(UInt32));
        public UInt32 payload;
        public UInt32 command;
    }
}
