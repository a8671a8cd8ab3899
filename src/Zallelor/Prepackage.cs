/*
 * Contracts for packets that serialize through binary streams and expose their command both as a
 * string and a number.
 */
using System;
using System.IO;
using MiniCombatProtocol;

namespace Zallelor
{

	public interface ISerializer
	{
		/// <summary>
		/// Serialize and Deserialize must handle fields in the same order.
		/// </summary>
		void Serialize(BinaryWriter writer);
		void Deserialize(BinaryReader reader);
	}
	public interface IPacket : ISerializer
	{
		string CmdString { get; }
		UInt32 Cmd { get; }
	}
	public delegate void OnHandlerDelegate(Session session, IPacket packet);
	public interface IProtocolHandler
	{
		void OnConnected(Session session);
		void OnDisconnected(Session session);
		void OnDispatch(Session session, IPacket packet);
		void OnError(Session session, Exception e);
	}
}
