/*
 * Wraps one TCP socket and frames IPacket objects over it. Sends are serialized to MemoryStreams
 * and go out one at a time through a single SocketAsyncEventArgs, with later ones queued under a
 * lock until the previous send completes. Receives fill one 4096-byte buffer. Each frame is a
 * header, whose first four bytes give the payload length and next four the command, followed by
 * the payload, which ProtocolFactory turns into a packet for the handler. Close reports the
 * disconnect to the handler before shutting the socket down.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.IO;

namespace Zallelor
{
    public class Session
    {
        private const int ReceiveBufferSize = 4096;     //receive buffer size

        private Socket socket;              //client socket or remote socket
        private IProtocolHandler handler;            //packet handler

        private SocketAsyncEventArgs sendArgs;
        private SocketAsyncEventArgs receiveArgs;

        private bool sending;
        private Header header = new Header();
        private Queue<MemoryStream> memQueue = new Queue<MemoryStream>();

        //for server
        public Session(Socket socket, IProtocolHandler handler)
        {
            this.handler = handler;
            SetSocket(socket);
            sendArgs = new SocketAsyncEventArgs();
            sendArgs.Completed += OnSendComplete;

            receiveArgs = new SocketAsyncEventArgs();
            receiveArgs.Completed += OnReceiveComplete;
            // One receive buffer is allocated per session and reused for every read, so a header
            // plus its body must fit within ReceiveBufferSize.
            receiveArgs.SetBuffer(new byte[ReceiveBufferSize], 0, ReceiveBufferSize);
        }

        //for client
        public Session(IProtocolHandler handler) : this(null, handler)
        {
        }

        public EndPoint RemoteEndPoint
        {
            get { return socket.RemoteEndPoint; }
        }

        public object UserToken{ get; set; }

        public void SetSocket(Socket socket)
        {
            this.socket = socket; 
        }

        public bool Connected
        {
            get
            {
                if (null == socket)
                {
                    return false;
                }

                return socket.Connected;
            }
        }

        /// <summary>
        /// On success OnConnected runs before the first receive is posted, so the handler hears of
        /// the connection before any OnDispatch.
        /// </summary>
        public bool Connect(IPEndPoint ep)
        {
            try
            {
                socket = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(ep);
            }
            catch (Exception e)
            {
                // The socket of a failed connect is closed, so its handle is not left open.
                if (null != socket)
                {
                    socket.Close();
                }
                handler.OnError(this, e);
                return false;
            }
            handler.OnConnected(this);
            StartReceiveAsync();
            return true;
        }

        public void Send(IPacket packet)
        {
            Send(Serialization.ToMemoryStream(packet));
        }

        public void Send(MemoryStream ms)
        {
            lock (memQueue)
            {
                if (!sending)
                { 
                    sending = true;
                    // GetBuffer returns the stream's whole backing array, which can be longer than
                    // the data, so Length bounds what is sent.
                    sendArgs.SetBuffer(ms.GetBuffer(), 0, (int)ms.Length);
					UnityEngine.Debug.Log("-----> packet length: " + ms.Length);
                    // SendAsync returns false when it finished synchronously; Completed is then
                    // not raised, so ProcessSend must be called here instead.
                    if (!socket.SendAsync(sendArgs))
                    {
                        ProcessSend();
                    }
                }
                else
                {
                    // While a send is in flight, later streams wait in memQueue and go out in the
                    // order Send was called.
                    memQueue.Enqueue(ms);
                }
            }
        }

        private void OnSendComplete(object sender, SocketAsyncEventArgs args)
        {
            ProcessSend();
        }

        private void ProcessSend()
        {
            lock (memQueue)
            {
                if (sending && 0 < memQueue.Count)
                {
                    MemoryStream ms = memQueue.Dequeue();
                    sendArgs.SetBuffer(ms.GetBuffer(), 0, (int)ms.Length);
                    if (!socket.SendAsync(sendArgs))
                    {
                        // This thread already holds the memQueue lock, and C# locks are reentrant,
                        // so the recursive call can take it again.
                        ProcessSend();
                    }
                }

                // Clearing the flag once the queue is empty and no send is in flight lets the next
                // Send start a new SendAsync directly.
                else if (0 == memQueue.Count)
                {
                    sending = false;
                }
            }
        }

        public void StartReceiveAsync()
        {
            if (!socket.ReceiveAsync(receiveArgs))
            {
                ProcessReceive();
            }
        }

        private void OnReceiveComplete(object sender, SocketAsyncEventArgs args)
        {
            ProcessReceive();
        }

        private void ProcessReceive()
        {
            // A socket error, or a zero-byte read meaning the peer closed, ends the session.
            if (SocketError.Success != receiveArgs.SocketError)
            {
                UnityEngine.Debug.Log(receiveArgs.SocketError.ToString());
                Close();
                return;
            }

            if (0 >= receiveArgs.BytesTransferred)
            {
                Close();
                return;
            }

            // Later receives are posted at offset bytesAvailable, behind the bytes kept from
            // earlier reads, so Offset plus BytesTransferred counts every valid byte from index 0;
            // for example, 10 kept bytes and a 30-byte read give 40.
            int bytesAvailable = receiveArgs.Offset + receiveArgs.BytesTransferred;

            while (true)
            {
                // header incomplete
                if (bytesAvailable < Header.Size)
                {
                    // The partial data stays at the front, and the next read fills the rest of the
                    // buffer behind it.
                    receiveArgs.SetBuffer(bytesAvailable, (ReceiveBufferSize - bytesAvailable));
                    StartReceiveAsync();
                    return;
                }

                // BitConverter reads both fields in the machine's byte order.
                header.payload = BitConverter.ToUInt32(receiveArgs.Buffer, 0);
                header.command = BitConverter.ToUInt32(receiveArgs.Buffer, 4);

                // body can never fit into the receive buffer
                if (header.payload > ReceiveBufferSize - Header.Size)
                {
                    UnityEngine.Debug.Log("invalid packet length: " + header.payload);
                    Close();
                    return;
                }

                // body incomplete
                if ((Header.Size + header.payload) > bytesAvailable)
                {
                    receiveArgs.SetBuffer(bytesAvailable, (ReceiveBufferSize - bytesAvailable));
                    StartReceiveAsync();
                    return;
                }

                using (MemoryStream ms = new MemoryStream(receiveArgs.Buffer, Header.Size, (int)header.payload))
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    IPacket packet;
                    try
                    {
                        // Both an unregistered command and a body that Deserialize cannot read end
                        // up in the catch below, and either one closes the session.
                        packet = ProtocolFactory.Create(header.command);
                        packet.Deserialize(reader);
                    }
                    catch (Exception e)
                    {
                        handler.OnError(this, e);
                        Close();
                        return;
                    }

                    // This may run on a thread-pool thread, which is why PacketHandler only
                    // queues the packet here.
                    handler.OnDispatch(this, packet);
                }

                // packet ok: the bytes after it move to the front, where the next frame is read
                bytesAvailable -= (int)header.payload + Header.Size;
                // With 40 bytes available and a 28-byte frame, 12 bytes remain. When 0 remain, the
                // next pass takes the header-incomplete branch and posts a fresh receive over the
                // whole buffer.
                Buffer.BlockCopy(receiveArgs.Buffer, Header.Size + (int)header.payload, receiveArgs.Buffer, 0, bytesAvailable);
            }
        }

        public void Close()
        {
            try
            {
                // OnDisconnected runs first, so PacketHandler has already queued its InternalMsg
                // even if Shutdown then throws.
                handler.OnDisconnected(this);
                socket.Shutdown(SocketShutdown.Send);
            }
            catch (Exception e)
            {
                handler.OnError(this, e);
            }
            finally
            {
                // socket is closed and cleared even when Shutdown throws, so its handle is released
                // and Connected reports false afterwards.
                if (null != socket)
                {
                    socket.Close();
                }
                socket = null;
            }
        }
    }
}
