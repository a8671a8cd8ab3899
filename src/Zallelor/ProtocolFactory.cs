/*
 * Builds an empty packet object from a command id, using one static map shared by every instance.
 */
using System.Collections.Generic;

namespace Zallelor
{
    public class ProtocolFactory
    {
        static IPacket Create<T>() where T : IPacket, new()
        {
            return new T();
        }

        delegate IPacket Creator();
        static Dictionary<uint, Creator> _dic = new Dictionary<uint, Creator>();

        public static void Register<T>() where T : IPacket, new()
        {
            T packet = new T();
            // Dictionary.Add throws on a Cmd already present, so each packet type can be
            // registered only once.
            _dic.Add(packet.Cmd, Create<T>);
        }

        public ProtocolFactory()
        {
        }

        public void Register<T>(uint cmd) where T : IPacket, new()
        {
            _dic.Add(cmd, Create<T>);
        }

        public static IPacket Create(uint cmd)
        {
            // Session calls this for every received frame; an unknown command throws, and Session
            // then reports the error and closes.
            return _dic[cmd]();
        }
    }
}
