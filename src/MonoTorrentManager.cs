/*
 * Runs a BitTorrent client for patch downloads and seeding, built on the MonoTorrent engine, with
 * a DHT node and UPnP/NAT port mapping on one shared port. Start must run first: it creates the
 * torrent list, engine, DHT and NAT discovery, and only at its end sets m_torrentsEnabled, which
 * guards the speed, upload and polling members and Shutdown. AddTorrent and SeedOldTorrents load
 * .torrent files through StartTorrent, which registers and starts each one and records it in
 * m_torrents. The caller then calls PollWatchedTorrent repeatedly for the one watched torrent,
 * which adds a backup web seed when the download stays slow. Shutdown stops everything and saves
 * the DHT nodes.
 */
using UnityEngine;
using Mono.Nat;
using MonoTorrent.Client;
using MonoTorrent.Common;
using MonoTorrent.Dht;
using MonoTorrent.Dht.Listeners;
using MonoTorrent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Timers;

class MonoTorrentManager
{
    private ClientEngine                    m_torrentEngine;
    private List<TorrentManager>            m_torrents;
    private TorrentSettings                 m_torrentDefaults;
    private string                          m_dhtNodeFile;
    private string                          m_torrentsPath;
    /// <summary>
    /// Becomes true only at the end of Start and is never cleared here, so the getters return zero
    /// until Start has finished.
    /// </summary>
    private Boolean                         m_torrentsEnabled               = false;

    /// <summary>
    /// The same two limits feed the engine's per-torrent web seed settings in Start and the manual
    /// check in PollWatchedTorrent.
    /// </summary>
    const int kNumSecondsToWaitForBackupWebSeed = 120;
    const int kMaxDownloadSpeedToUseBackupWebSeedKbps = 5;
    /// <summary>
    /// Turns bytes per second into KB per second by integer division, e.g. 6143 / 1024 = 5, which
    /// still counts as slow.
    /// </summary>
    const int kByteConversionFactor = 1024;

    private TorrentManager                  m_watchedTorrent                = null;
    /// <summary>
    /// Keeps the backup web seed to one addition per watched torrent; the WatchedTorrent setter
    /// clears it.
    /// </summary>
    private bool                            m_watchedTorrentWebseedAdded    = false;

    private System.Timers.Timer             m_uPnPTimer;
    /// <summary>
    /// NAT discovery is restarted on this interval so that routers are found again and their port
    /// mappings are renewed.
    /// </summary>
    private TimeSpan                        m_uPnPTimeBetweenDiscoveries    = TimeSpan.FromMinutes(15);
    private static string                   kBackupWebSeedBaseURL           = "http://patchserver.example/live/patchfiles/";
    private PatchClientPreferences          m_patchClientPreferences        = null;


    public MonoTorrentManager(PatchClientPreferences patchClientPreferences)
    {
        m_patchClientPreferences = patchClientPreferences;
    }


    public TorrentManager WatchedTorrent
    {
        get
        {
            return m_watchedTorrent;
        }
        set
        {
            // Every assignment clears the flag, even one that sets the same manager again, so the
            // new torrent can get its own backup seed.
            m_watchedTorrentWebseedAdded = false;
            m_watchedTorrent = value;
        }
    }

    public int GlobalDownloadSpeed
    {
        get
        {
            if (Enabled)
            {
                return m_torrentEngine.TotalDownloadSpeed;
            }
            return 0;
        }
    }

    public int GlobalUploadSpeed
    {
        get
        {
            if (Enabled)
            {
                return m_torrentEngine.TotalUploadSpeed;
            }
            return 0;
        }
    }

    public double ActiveDownloadProgressPercent
    {
        get
        {
            if (WatchedTorrent != null)
            {
                return WatchedTorrent.Progress;
            }
            return 0;
        }
    }

    /// <summary>
    /// Sums the uploaded data bytes of every torrent started through StartTorrent, seeding ones
    /// included.
    /// </summary>
    public long TotalBytesUploaded
    {
        get
        {
            if (m_torrentsEnabled)
            {
                long bytes = 0;
                foreach (TorrentManager torrentManager in m_torrents)
                {
                    bytes += torrentManager.Monitor.DataBytesUploaded;
                }
                return bytes;
            }
            return 0;
        }
    }

    public Boolean Enabled
    {
        get
        {
            return m_torrentsEnabled;
        }
    }

    /// <summary>
    /// Empty, so the direct-peer loop in StartTorrent adds no peers.
    /// </summary>
    private static string[] kDirectPeers = new string[0];

    public void Start(string dhtnodefile, string torrentspath)
    {
        m_torrents              = new List<TorrentManager>();
        m_dhtNodeFile           = dhtnodefile;
        m_torrentsPath          = torrentspath;

        // The torrents folder serves as the engine's save path as well as the place where .torrent
        // files are kept.
        EngineSettings engine                   = new EngineSettings(m_torrentsPath, m_patchClientPreferences.P2PListenPort);
        engine.PreferEncryption                 = false;
        engine.AllowedEncryption                = Encryption.EncryptionTypes.All;
        int maxConnections = 10;
        // With BitTorrent turned off, upload is capped at 10 and the connection value drops to 1,
        // so the client mostly only downloads.
        if (m_patchClientPreferences.UseBitTorrent)
        {
            engine.GlobalMaxUploadSpeed = m_patchClientPreferences.MaxUploadSpeed;
        }
        else
        {
            engine.GlobalMaxUploadSpeed = 10;
            maxConnections = 1;
        }

        m_torrentDefaults                       = new TorrentSettings(maxConnections, 50, 0, 0);
        m_torrentDefaults.WebSeedConnectDelaySeconds = kNumSecondsToWaitForBackupWebSeed;
        m_torrentDefaults.WebSeedDownloadSpeedThresholdKB = kMaxDownloadSpeedToUseBackupWebSeedKbps;

        m_torrentEngine                         = new ClientEngine(engine);
        // TCP peers listen on the same port as the UDP DHT listener below, which is why the NAT
        // handler maps both protocols.
        m_torrentEngine.ChangeListenEndpoint(new IPEndPoint(IPAddress.Any, m_patchClientPreferences.P2PListenPort));

        byte[] nodes = null;
        // A missing or unreadable node file is not an error: nodes stays null and the DHT starts
        // with no saved nodes.
        try
        {
            nodes = File.ReadAllBytes(m_dhtNodeFile);
        }
        catch
        {
            Console.WriteLine("No existing dht nodes could be loaded");
        }

        DhtListener dhtListener     = new DhtListener(new IPEndPoint(IPAddress.Any, m_patchClientPreferences.P2PListenPort));
        DhtEngine dht               = new DhtEngine(dhtListener);
        m_torrentEngine.RegisterDht(dht);

        // The listener starts before the DHT engine so that the engine has a bound socket when it
        // begins contacting nodes.
        dhtListener.Start();
        m_torrentEngine.DhtEngine.Start(nodes);

        if (!Directory.Exists(m_torrentEngine.Settings.SavePath))
        {
            Directory.CreateDirectory(m_torrentEngine.Settings.SavePath);
        }

        if (!Directory.Exists(m_torrentsPath))
        {
            Directory.CreateDirectory(m_torrentsPath);
        }

        m_torrentsEnabled = true;

        // Register services to search

        NatUtility.DeviceFound += NatUtility_DeviceFound;
        NatUtility.DeviceLost += NatUtility_DeviceLost;
        
        NatUtility.StartDiscovery();

        // Fires every 15 minutes (900000 ms) and repeats because AutoReset is true. It runs on a
        // timer thread, not the Unity main thread.
        m_uPnPTimer = new System.Timers.Timer(m_uPnPTimeBetweenDiscoveries.TotalMilliseconds);
        m_uPnPTimer.Elapsed += m_uPnPTimer_Elapsed;
        m_uPnPTimer.AutoReset = true;
        m_uPnPTimer.Enabled = true;
    }

    /// <summary>
    /// Stopping and then starting discovery lets routers be reported again, so DeviceFound creates
    /// their port mappings again.
    /// </summary>
    private void m_uPnPTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        NatUtility.StopDiscovery();
        NatUtility.StartDiscovery();
    }


    /// <summary>
    /// Maps the listen port to itself for UDP and then TCP. A UDP failure is caught on its own,
    /// while a failure in the TCP mapping or in the lookup is only logged.
    /// </summary>
    void NatUtility_DeviceFound(object sender, DeviceEventArgs args)
    {
        INatDevice device = args.Device;
        Debug.Log("NAT Device found, Type: " + device.GetType());

        try
        {
            try
            {
                device.CreatePortMap(new Mapping(Protocol.Udp, m_patchClientPreferences.P2PListenPort, m_patchClientPreferences.P2PListenPort));
            }
            catch (Exception)
            {
                // Mapped already, e.g. by a previous run: the TCP mapping is still made.
            }
            device.CreatePortMap(new Mapping(Protocol.Tcp, m_patchClientPreferences.P2PListenPort, m_patchClientPreferences.P2PListenPort));
            Debug.Log(string.Format("Create Port Mapping: public={0}, private={1}", m_patchClientPreferences.P2PListenPort, m_patchClientPreferences.P2PListenPort));

            Mapping mapping = device.GetSpecificMapping(Protocol.Udp, m_patchClientPreferences.P2PListenPort);
            Debug.Log(string.Format("Specific Mapping: protocol={0}, public={1}, private={2}",
                mapping.Protocol, mapping.PublicPort, mapping.PrivatePort));

        }
        catch (Exception)
        {
            Debug.Log("Couldnt get specific mapping or mapping already created");
        }
    }

    /// <summary>
    /// Only logs the loss; no mapping is removed and nothing else changes.
    /// </summary>
    void NatUtility_DeviceLost(object sender, DeviceEventArgs args)
    {
        INatDevice device = args.Device;
        Debug.Log("Device Lost");
        Debug.Log(string.Format("Type: {0}", device.GetType().Name));
    }


    /// <summary>
    /// Restarts each file in the torrents folder whose name ends in ".torrent" (a case-sensitive
    /// match); files that fail to load or are already registered are skipped silently.
    /// </summary>
    public void SeedOldTorrents()
    {
        if (m_patchClientPreferences.UseBitTorrent)
        {
            string[] files = Directory.GetFiles(m_torrentsPath);
            for(int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                if (file.EndsWith(".torrent"))
                {
                    StartTorrent(file);
                }
            }
        }
    }


    /// <summary>
    /// Returns null after logging if the file can't be read or decoded, so callers must check for
    /// null.
    /// </summary>
    private Torrent LoadTorrentFile(string torrentFilePath)
    {
        Torrent decodedTorrent = null;
        try
        {
            decodedTorrent = Torrent.Load(torrentFilePath);
            Console.WriteLine("Torrent Loaded, infohash: " + decodedTorrent.InfoHash.ToString());
        }
        catch (Exception e)
        {
            Console.Write("Couldn't decode {0}: ", torrentFilePath);
            Console.WriteLine(e.Message);
        }

        return decodedTorrent;
    }


    /// <summary>
    /// Decodes the file without registering it and returns the torrent's total size in bytes, or -1
    /// if it can't be loaded.
    /// </summary>
    public long GetDownloadSizeForTorrent(string torrentFilePath)
    {
        Torrent decodedTorrent = LoadTorrentFile(torrentFilePath);

        if (decodedTorrent != null)
        {
            return decodedTorrent.Size;
        }
        return -1;
    }

    /// <summary>
    /// Steps are: load, build the manager, add direct peers, register with the engine, record it,
    /// hook state logging, then start. It returns null when loading fails or when the engine
    /// already has this torrent.
    /// </summary>
    private TorrentManager StartTorrent(string torrentFilePath)
    {
        Torrent decodedTorrent = LoadTorrentFile(torrentFilePath);

        if (decodedTorrent == null)
        {
            Debug.Log("Failed to LoadTorrentFile");
            return null;
        }

        TorrentManager manager = new TorrentManager(decodedTorrent, m_torrentsPath, m_torrentDefaults);

        try
        {
            int peernum = 0;
            foreach (string peer in kDirectPeers)
            {
                // Peers are named PortDirect0, PortDirect1 and so on, in array order.
                manager.AddPeers(new Peer("PortDirect" + peernum++, new Uri(peer)));
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error adding direct peers: " + e.ToString());
        }

        try
        {
            m_torrentEngine.Register(manager);
        }
        catch (TorrentException)
        {
            Debug.Log("Torrent already registered: " + torrentFilePath);
            return null;
        }

        // The manager is added only after registration succeeds, so m_torrents holds only managers
        // the engine knows about.
        m_torrents.Add(manager);

        manager.TorrentStateChanged += delegate(object o, TorrentStateChangedEventArgs e) { Debug.Log("OldState: " + e.OldState.ToString() + " NewState: " + e.NewState.ToString()); };

        Debug.Log("Starting torrent manager for " + manager.Torrent.Name);
        manager.Start();

        return manager;
    }
    

    /// <summary>
    /// Returns true while the watched torrent is still downloading, and false when torrents are
    /// disabled, nothing is watched, or it is seeding. For example, 150 s after start at 3072 B/s
    /// the rate is 3 KB/s, and since 150 &gt; 120 and 3 &lt;= 5 the backup web seed is added.
    /// </summary>
    public Boolean PollWatchedTorrent()
    {
        if (!m_torrentsEnabled || WatchedTorrent == null)
        {
            return false;
        }
        if (WatchedTorrent.State == TorrentState.Seeding)
        {
            return false;
        }

        if (Application.platform != RuntimePlatform.LinuxPlayer)
        {
            int downloadSpeedKbps = GlobalDownloadSpeed / kByteConversionFactor;
            // Measures the time since the watched torrent's StartTime, using local clock time.
            double secondsSinceStart = (DateTime.Now - WatchedTorrent.StartTime).TotalSeconds;
            if (secondsSinceStart > kNumSecondsToWaitForBackupWebSeed &&
                downloadSpeedKbps <= kMaxDownloadSpeedToUseBackupWebSeedKbps)
            {
                AddWebSeedToWatchedTorrent();
            }
        }

        return true;
    }

    private void AddWebSeedToWatchedTorrent()
    {
        // The flag is set before the file check, so a torrent with no files is not tried again on
        // later polls.
        if (!m_watchedTorrentWebseedAdded)
        {
            m_watchedTorrentWebseedAdded = true;
            if (m_watchedTorrent.Torrent.Files.Length > 0)
            {
                // Only the first file's path is joined to the base URL.
                string webseed = kBackupWebSeedBaseURL + m_watchedTorrent.Torrent.Files[0].Path;
                WatchedTorrent.Torrent.GetRightHttpSeeds.Add(webseed);
                Debug.Log("Backup web seed added!");
            }
        }
    }

    /// <summary>
    /// Returns false if the file does not exist or StartTorrent fails. Otherwise the matched or new
    /// manager becomes the watched torrent.
    /// </summary>
    public Boolean AddTorrent(string pathToTorrentFile)
    {
        if(!File.Exists(pathToTorrentFile))
        {
            return false;
        }

        foreach (TorrentManager manager in m_torrents)
        {
            // Names match without their extensions, so a file "patch.torrent" matches a torrent
            // named "patch" or "patch.zip". In that case the existing manager is watched again and
            // not restarted.
            if (Path.GetFileNameWithoutExtension(manager.Torrent.Name) == Path.GetFileNameWithoutExtension(pathToTorrentFile))
            {
                Debug.Log("AddTorrent torrent " + manager.Torrent.Name + " already added.");
                WatchedTorrent = manager;
                return true;
            }
        }

        TorrentManager createdManager = StartTorrent(pathToTorrentFile);
        if (createdManager != null)
        {
            WatchedTorrent = createdManager;
            return true;
        }

        return false;
    }


    /// <summary>
    /// Order: stop the UPnP timer and NAT discovery, stop every torrent, save the DHT nodes while
    /// the engine still exists, dispose the engine, then flush and close the trace listeners.
    /// </summary>
    public void Shutdown()
    {
        if(!m_torrentsEnabled)
        {
            return;
        }

        m_uPnPTimer.Dispose();
        NatUtility.StopDiscovery();
        NatUtility.DeviceFound -= NatUtility_DeviceFound;
        NatUtility.DeviceLost -= NatUtility_DeviceLost;

        for (int i = 0; i < m_torrents.Count; i++)
        {
            m_torrents[i].Stop();

            // A torrent that has not reached Stopped gets one 250 ms pause; its state is not
            // checked again.
            if (m_torrents[i].State != TorrentState.Stopped)
            {
                Console.WriteLine("{0} is {1}", m_torrents[i].Torrent.Name, m_torrents[i].State);
                Thread.Sleep(250);
            }
        }

        if (m_torrentEngine != null && m_torrentEngine.DhtEngine != null)
            File.WriteAllBytes(m_dhtNodeFile, m_torrentEngine.DhtEngine.SaveNodes());

        if (m_torrentEngine != null)
            m_torrentEngine.Dispose();

        // Flushes and closes every listener in the process-wide Trace.Listeners collection, not
        // only ones this class added.
        foreach (System.Diagnostics.TraceListener listener in System.Diagnostics.Trace.Listeners)
        {
            listener.Flush();
            listener.Close();
        }
    }
}
