// Plain stand-in for the game's logging server (the server itself is not rebuilt): it takes the
// peers' connections on 127.0.0.1, prints each Log request as one line, answers NewsOfTheDay with a
// news file's JSON, and pushes NewsOfTheDayChanged to the peers connected when that file changes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using Quavolia.SotA.LoggingServer;

namespace LoggingServerStandIn
{
  public sealed class LoggingServer : IDisposable
  {
    private readonly UdpClient m_socket;
    private readonly string m_newsFile;
    private readonly TextWriter m_output;
    private readonly List<IPEndPoint> m_clients = new List<IPEndPoint>();
    private readonly Stopwatch m_sinceNewsRead = Stopwatch.StartNew();
    private volatile bool m_stopping;
    private string m_news;

    /// <summary>
    /// Serves on a thread of its own until disposed. Without a news file the news is empty.
    /// </summary>
    public LoggingServer(int port, string newsFile, TextWriter output)
    {
      m_socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
      m_socket.Client.ReceiveTimeout = 200;
      m_newsFile = newsFile;
      m_output = output;
      m_news = ReadNews();
      new Thread(Run) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
      m_stopping = true;
      m_socket.Dispose();
    }

    private void Run()
    {
      while (!m_stopping)
      {
        try
        {
          var from = new IPEndPoint(IPAddress.Any, 0);
          byte[] data = m_socket.Receive(ref from);
          Handle(data, from);
        }
        catch (Exception e) when (e is SocketException || e is EndOfStreamException || e is ObjectDisposedException)
        {
          // A receive timed out, a peer went away, a datagram was malformed, or the server stops.
        }
        if (m_sinceNewsRead.ElapsedMilliseconds > 250)
        {
          PushNewsWhenChanged();
        }
      }
    }

    private void Handle(byte[] data, IPEndPoint from)
    {
      byte kind;
      OperationResponse message = Datagram.Read(data, data.Length, out kind);
      if (kind == Datagram.Connect)
      {
        if (!m_clients.Contains(from))
        {
          m_clients.Add(from);
        }
        Send(from, Datagram.Accept, 0, null);
      }
      else if (kind == Datagram.Disconnect)
      {
        m_clients.Remove(from);
      }
      else if (kind == Datagram.Operation && message.OperationCode == LoggingClientInterface_client.kOpLog)
      {
        string text = (string)message.Parameters[LoggingClientInterface_client.kParamText];
        m_output.WriteLine("{0} {1}", message.Parameters[LoggingClientInterface_client.kParamType],
          text.Replace("\r", string.Empty).Replace("\n", "\\n"));
      }
      else if (kind == Datagram.Operation && message.OperationCode == LoggingClientInterface_client.kOpNewsOfTheDay)
      {
        Send(from, Datagram.Response, LoggingClientInterface_client.kOpNewsOfTheDay, m_news);
      }
    }

    private void PushNewsWhenChanged()
    {
      m_sinceNewsRead.Restart();
      string news = ReadNews();
      if (news != m_news)
      {
        m_news = news;
        foreach (IPEndPoint client in m_clients)
        {
          Send(client, Datagram.Event, LoggingClientInterface_client.kEvNewsOfTheDayChanged, m_news);
        }
      }
    }

    /// <summary>
    /// A file being written keeps the news read before.
    /// </summary>
    private string ReadNews()
    {
      try
      {
        return m_newsFile == null ? "{}" : File.ReadAllText(m_newsFile);
      }
      catch (IOException)
      {
        return m_news ?? "{}";
      }
    }

    private void Send(IPEndPoint to, byte kind, byte code, string news)
    {
      var parameters = new Dictionary<byte, object>();
      if (news != null)
      {
        parameters[LoggingClientInterface_client.kParamData] = news;
      }
      byte[] data = Datagram.Write(kind, code, parameters);
      m_socket.Send(data, data.Length, to);
    }
  }
}
