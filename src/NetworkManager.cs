/*
 * Frames commands over a TCP socket using an 8-byte header of payload length and command code.
 * Connect resolves the host and starts an asynchronous connect. Write sends the header and payload
 * with blocking sends. Read starts one asynchronous receive into a fixed 2048-byte buffer, and
 * ReadCallback splits complete frames out of it and keeps any partial tail at the front for the
 * next Read. Every outcome reaches the caller through the CALLBACK, and Read has to be called
 * again after each callback to keep receiving.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;



// message, command
public class MyMessage
{
  public pvp.COMMAND command;
  public byte[] payload;
}


public class SocketClosedException : Exception
{
  public override string ToString()
  {
    return "socket closed";
  }
}


// message를 take
public class NetworkManager
{
  /// <summary>
  /// On failure it is called with the exception and null; on success the exception is null, and
  /// after a read the object is the message list.
  /// </summary>
  public delegate void CALLBACK(Exception e, object o);

  // tcp socket
  Socket _soc;

  // packet header : 4바이트 크기 + 4바이트 command (little endian)
  // packet : header(8바이트) + 데이터

  // recv 처리 변수
  private const int BUF_SIZE = 2048;
  /// <summary>
  /// The header is a 4-byte payload length and then a 4-byte command, both little endian; a 10-byte
  /// payload travels as 18 bytes.
  /// </summary>
  private const int TOTAL_HEADER_SIZE = 8;
  private const int HEADER_SIZE = 4;
  /// <summary>
  /// Count of buffered bytes not yet consumed; between reads they always start at offset 0 of
  /// _recvBuf.
  /// </summary>
  private int _recvSize = 0;
  private byte[] _recvBuf = new byte[BUF_SIZE];
  /// <summary>
  /// Reused and cleared on every read callback, so the caller must finish with the list before the
  /// next callback.
  /// </summary>
  private List<MyMessage> _msgList = new List<MyMessage>();



  //------------------
  // main api
  //------------------
  public void Connect(string host, int port, CALLBACK cb)
  {
    try {
      IPAddress ip;
      if (!IPAddress.TryParse(host, out ip)) {
        // Only the first resolved address is tried, and the socket below is created for IPv4.
        ip = Dns.GetHostAddresses(host)[0];
      }
      IPAddress[] address = new IPAddress[] { ip };
      _soc = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      _soc.BeginConnect(address, port, new AsyncCallback(ConnectCallback), cb);
    } catch (Exception e) {
      cb(e, null);
    }
  }

  
  public void Write(pvp.COMMAND cmd, byte[] payload, CALLBACK cb)
  {
    try {
      byte[] headerBuf = new byte[TOTAL_HEADER_SIZE];
      // The length goes in bytes 0 to 3 and the command in bytes 4 to 7, each passed through
      // Util.hton first.
      Buffer.BlockCopy(BitConverter.GetBytes(Util.hton(payload.Length)), 0, headerBuf, 0, HEADER_SIZE);
      Buffer.BlockCopy(BitConverter.GetBytes(Util.hton((int)cmd)), 0, headerBuf, HEADER_SIZE, HEADER_SIZE);
      SendAll(headerBuf);
      SendAll(payload);
      // Success is reported only after both blocking sends return.
      cb(null, null);
    } catch (Exception e) {
      cb(e, null);
    }
  }


  public void Read(CALLBACK cb)
  {
    // New bytes are appended after any partial frame kept from the previous callback, filling only
    // the remaining free space.
    _soc.BeginReceive(_recvBuf, _recvSize, _recvBuf.Length - _recvSize, 0, new AsyncCallback(ReadCallback), cb);
  }

  
  public void Close()
  {
    _soc.Close();
  }



  //------------------
  // callback
  //------------------
  public void ConnectCallback(IAsyncResult ar)
  {
    CALLBACK cb = (CALLBACK)ar.AsyncState;
    try {
      _soc.EndConnect(ar);
      // Nagle's algorithm is turned off so small frames go out without delay.
      _soc.NoDelay = true;
      cb(null, null);
    } catch (Exception e) {
      cb(e, null);
    }
  }


  public void ReadCallback(IAsyncResult ar)
  {
    CALLBACK cb = (CALLBACK)ar.AsyncState;
    int readCount;
    try {
      readCount = _soc.EndReceive(ar);
    } catch (Exception e) {
      cb(e, null);
      return;
    }
    if (readCount > 0) {
      _recvSize += readCount;

      _msgList.Clear();
      int index = 0;
      while (_recvSize >= TOTAL_HEADER_SIZE) {
        int payloadSize = Util.ntoh(BitConverter.ToInt32(_recvBuf, index));
        // Rejects lengths that could never fit in the buffer with their header, such as anything
        // above 2040, and closes the connection.
        if (payloadSize < 0 || payloadSize > _recvBuf.Length - TOTAL_HEADER_SIZE) {
          UnityEngine.Debug.LogWarningFormat("Invalid payload size : {0}", payloadSize);
          _recvSize = 0;
          _soc.Close();
          cb(new ProtocolViolationException("invalid payload size"), null);
          return;
        }
        int totalSize = payloadSize + TOTAL_HEADER_SIZE;

        // A partial frame stops the loop until more bytes arrive.
        if (_recvSize < totalSize) {
          break;
        }

        MyMessage m = new MyMessage();
        m.command = (pvp.COMMAND)Util.ntoh(BitConverter.ToInt32(_recvBuf, index + HEADER_SIZE));
        m.payload = new byte[payloadSize];
        Buffer.BlockCopy(_recvBuf, index + TOTAL_HEADER_SIZE, m.payload, 0, payloadSize);
        _msgList.Add(m);

        // update index and size
        index += totalSize;
        _recvSize -= totalSize;
      }
      // 현재 읽은 step의 앞으로 당김
      Buffer.BlockCopy(_recvBuf, index, _recvBuf, 0, _recvSize);
      // Example: with 30 bytes buffered and one 18-byte frame, index ends at 18 and the 12
      // leftover bytes were moved to the front before this callback.
      cb(null, _msgList);
    } else {
      // 서버에서 close 호출
      UnityEngine.Debug.LogWarningFormat("Socket closed : {0}", readCount);
      _soc.Close();
      cb(new SocketClosedException(), null);
    }
  }



  //------------------
  // util
  //------------------
  private void SendAll(byte[] buf)
  {
    int offset = 0;
    int size = buf.Length;
    while (offset < size) {
      var sendSize = _soc.Send(buf, offset, size - offset, SocketFlags.None);
      if (sendSize <= 0) {
        Console.WriteLine("socket send error: {0}", sendSize);
      }
      offset += sendSize;
    }
  }
}
