/*
 * PacketHandler is the client-side IProtocolHandler. Connect builds a Session bound to it, and
 * that Session's callbacks log events and push received packets, plus an InternalMsg on
 * disconnect, into one locked queue. The game loop drains the queue with Dequeue, so packets are
 * handled on its thread in arrival order. Connect must run before Connected, Close, Send or
 * GetSession, because client is created only there.
 */
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace Zallelor
{
	public class ClientSocket
	{
		public ClientSocket()
		{
		}
	}
	
    public class PacketHandler : Singleton<PacketHandler>, IProtocolHandler
    {
        private Session client;
        private Queue<IPacket> queue = new Queue<IPacket>();

        public PacketHandler() : base()
        {
        }

        public bool Connect()
        {
            client = new Session(this);
			// The host name comes from the GAME_SERVER_HOST environment variable, with a built-in
			// literal as fallback, and only the first resolved address is used.
			IPAddress[] ipHostInfo = System.Net.Dns.GetHostAddresses(System.Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "203.0.113.10");
			IPAddress ipAddress = ipHostInfo[0];

            return client.Connect(new IPEndPoint(IPAddress.Parse(ipAddress.ToString()), 5000));
        }

        public bool Connected
        {
            get{ return client.Connected; }
        }

        public void Close()
        {
            client.Close();
        }

		public Session GetSession()		
		{			
			return client;		
		}

        public void Send(IPacket packet)
        {
            client.Send(packet);
        }

        public void OnConnected(Session session)
        {
            UnityEngine.Debug.Log("OnConnected: " + session.RemoteEndPoint);
        }

        public void OnDisconnected(Session session)
        {
            UnityEngine.Debug.Log("OnDisconnected: " + session.RemoteEndPoint);
            MiniCombatProtocol.InternalMsg packet = new MiniCombatProtocol.InternalMsg();
            lock (queue) queue.Enqueue(packet);
        }

        public void OnDispatch(Session session, IPacket packet)
        {
            UnityEngine.Debug.Log("OnDispatch: " + packet.CmdString);
            lock (queue) queue.Enqueue(packet);
        }

        /// <summary>
        /// Returns null instead of blocking when nothing is queued, so the caller can poll it
        /// repeatedly.
        /// </summary>
        public IPacket Dequeue()
        {
			lock (queue) {
			if (0 == queue.Count) {
				return null;
			}
            return queue.Dequeue();
			}
        }

        public void OnError(Session session, System.Exception e)
        {
            UnityEngine.Debug.Log("OnError: " + e.Message);
        }
    }
}
