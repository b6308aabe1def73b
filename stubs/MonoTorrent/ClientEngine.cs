// Part of the stand-in for the MonoTorrent library (no registry serves it): the engine and its
// settings. No peer exists here: nothing listens and nothing is sent or received.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using MonoTorrent.Dht;

namespace MonoTorrent.Client
{
  public static class Encryption
  {
    public enum EncryptionTypes
    {
      All,
    }
  }

  public class EngineSettings
  {
    public EngineSettings(string savePath, int listenPort)
    {
      SavePath = savePath;
    }

    public string SavePath;
    public bool PreferEncryption;
    public Encryption.EncryptionTypes AllowedEncryption;
    public int GlobalMaxUploadSpeed;
  }

  public class TorrentSettings
  {
    public TorrentSettings(int uploadSlots, int maxConnections, int maxDownloadSpeed, int maxUploadSpeed)
    {
    }

    public int WebSeedConnectDelaySeconds;
    public int WebSeedDownloadSpeedThresholdKB;
  }

  public class ClientEngine : IDisposable
  {
    private readonly List<TorrentManager> m_torrents = new List<TorrentManager>();

    public ClientEngine(EngineSettings settings)
    {
      Settings = settings;
    }

    public EngineSettings Settings { get; private set; }
    public DhtEngine DhtEngine { get; private set; }

    /// <summary>
    /// Bytes per second: 0, as no peer sends or takes data here.
    /// </summary>
    public int TotalDownloadSpeed { get { return 0; } }
    public int TotalUploadSpeed { get { return 0; } }

    public void ChangeListenEndpoint(IPEndPoint endpoint)
    {
    }

    public void RegisterDht(DhtEngine engine)
    {
      DhtEngine = engine;
    }

    /// <summary>
    /// Throws when a torrent with the same infohash is registered already.
    /// </summary>
    public void Register(TorrentManager manager)
    {
      if (m_torrents.Any(t => t.Torrent.InfoHash == manager.Torrent.InfoHash))
      {
        throw new TorrentException("A manager for this torrent has already been registered");
      }
      m_torrents.Add(manager);
    }

    public void Dispose()
    {
      m_torrents.Clear();
    }
  }
}
