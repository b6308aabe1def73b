// Stand-in for the Photon client library's peer (no registry serves the library): a connection to
// one server over UDP, in the stand-in's own wire format (Datagram), written from the project's calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;

namespace ExitGames.Client.Photon
{
  public class PhotonPeer
  {
    private readonly IPhotonPeerListener m_listener;
    private readonly Queue<byte[]> m_outgoing = new Queue<byte[]>();
    private readonly Stopwatch m_sinceConnect = new Stopwatch();
    private readonly byte[] m_buffer = new byte[65536];
    private Socket m_socket;

    /// <summary>
    /// Milliseconds to wait for the server to accept a connection.
    /// </summary>
    public int DisconnectTimeout = 10000;
    public int SentCountAllowance = 5;

    public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
    {
      m_listener = listener;
    }

    public PeerStateValue PeerState { get; private set; }

    /// <summary>
    /// Starts connecting to "host:port"; the outcome reaches the listener from Service, or at once
    /// when the host does not resolve.
    /// </summary>
    public bool Connect(string serverAddress, string applicationName)
    {
      if (PeerState != PeerStateValue.Disconnected)
      {
        return false;
      }
      int colon = serverAddress.LastIndexOf(':');
      m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { Blocking = false };
      PeerState = PeerStateValue.Connecting;
      m_sinceConnect.Restart();
      try
      {
        m_socket.Connect(serverAddress.Substring(0, colon), int.Parse(serverAddress.Substring(colon + 1)));
      }
      catch (SocketException e)
      {
        Fail(StatusCode.ExceptionOnConnect, e);
        return false;
      }
      m_outgoing.Enqueue(Datagram.Write(Datagram.Connect, 0, null));
      return true;
    }

    /// <summary>
    /// Queues an operation for the next Service. Loopback does not lose datagrams, so reliable and
    /// unreliable sends are the same here.
    /// </summary>
    public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
    {
      if (PeerState != PeerStateValue.Connected)
      {
        return false;
      }
      m_outgoing.Enqueue(Datagram.Write(Datagram.Operation, customOpCode, customOpParameters));
      return true;
    }

    /// <summary>
    /// Sends what is queued, then hands what arrived to the listener, on the caller's thread.
    /// </summary>
    public void Service()
    {
      try
      {
        SocketError error;
        while (m_socket != null && m_outgoing.Count > 0)
        {
          byte[] data = m_outgoing.Peek();
          m_socket.Send(data, 0, data.Length, SocketFlags.None, out error);
          if (!Done(error))
          {
            break;
          }
          m_outgoing.Dequeue();
        }
        while (m_socket != null)
        {
          int length = m_socket.Receive(m_buffer, 0, m_buffer.Length, SocketFlags.None, out error);
          if (!Done(error))
          {
            break;
          }
          Dispatch(length);
        }
      }
      catch (SocketException e)
      {
        Fail(PeerState == PeerStateValue.Connected ? StatusCode.Exception : StatusCode.ExceptionOnConnect, e);
        return;
      }
      if (PeerState == PeerStateValue.Connecting && m_sinceConnect.ElapsedMilliseconds > DisconnectTimeout)
      {
        Fail(StatusCode.ExceptionOnConnect, null);
      }
    }

    /// <summary>
    /// Ends the connection, telling the server.
    /// </summary>
    public void StopThread()
    {
      if (m_socket != null)
      {
        byte[] data = Datagram.Write(Datagram.Disconnect, 0, null);
        m_socket.Send(data, 0, data.Length, SocketFlags.None, out _);
      }
      Close();
    }

    /// <summary>
    /// False while the socket would block; throws on a socket error.
    /// </summary>
    private static bool Done(SocketError error)
    {
      if (error != SocketError.Success && error != SocketError.WouldBlock)
      {
        throw new SocketException((int)error);
      }
      return error == SocketError.Success;
    }

    private void Dispatch(int length)
    {
      byte kind;
      OperationResponse message = Datagram.Read(m_buffer, length, out kind);
      if (kind == Datagram.Accept && PeerState == PeerStateValue.Connecting)
      {
        PeerState = PeerStateValue.Connected;
        m_listener.OnStatusChanged(StatusCode.Connect);
      }
      else if (kind == Datagram.Response)
      {
        m_listener.OnOperationResponse(message);
      }
      else if (kind == Datagram.Event)
      {
        m_listener.OnEvent(new EventData { Code = message.OperationCode, Parameters = message.Parameters });
      }
    }

    private void Fail(StatusCode statusCode, Exception e)
    {
      Close();
      if (e != null)
      {
        m_listener.DebugReturn(DebugLevel.Error, e.Message);
      }
      m_listener.OnStatusChanged(statusCode);
    }

    private void Close()
    {
      m_socket?.Close();
      m_socket = null;
      m_outgoing.Clear();
      PeerState = PeerStateValue.Disconnected;
    }
  }
}
