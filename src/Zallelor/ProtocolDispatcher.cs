/*
 * Routes an incoming packet to the handler registered for its Cmd.
 */
using System.Collections.Generic;

namespace Zallelor
{
    public class ProtocolDispatcher
    {
        Dictionary<uint, OnHandlerDelegate> dispatcher = new Dictionary<uint, OnHandlerDelegate>();

        public ProtocolDispatcher()
        {
        }

        /// <summary>
        /// A throwaway T is built only to read its Cmd; registering the same type again replaces
        /// the earlier handler.
        /// </summary>
        public void Register<T>(OnHandlerDelegate handler) where T : IPacket, new()
        {
            T packet = new T();
            if (!dispatcher.ContainsKey(packet.Cmd))
            {
                dispatcher.Add(packet.Cmd, handler);
            }
            else
            {
                dispatcher[packet.Cmd] = handler;
            }
        }

        public void OnDispatch(Session session, IPacket packet)
        {
            UnityEngine.Debug.Log("OnDispatch Cmd: " + packet.CmdString);
            // An unregistered Cmd makes the dictionary indexer throw KeyNotFoundException.
            dispatcher[packet.Cmd](session, packet);
        }
    }
}
