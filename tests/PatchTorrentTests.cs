/*
 * Tests MonoTorrentManager against torrent files written into a fresh temp folder. Put and
 * WriteTorrent build bencoded single-file torrents over a fixed 64-byte payload. Part of the
 * payload is placed on disk to set how complete the download starts. Dispose shuts down each
 * patcher started here, restores the console writer and platform, and deletes the folder. Log
 * assertions read the captured console text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Mono.Nat;
using MonoTorrent.Client;
using MonoTorrent.Common;
using UnityEngine;
using Xunit;

public class PatchTorrentTests : IDisposable
{
    private readonly string m_dir = Path.Combine(Path.GetTempPath(), "patch-tests-" + Guid.NewGuid().ToString("N"));
    private readonly TextWriter m_oldOut = Console.Out;
    private readonly StringWriter m_log = new StringWriter();
    private readonly RuntimePlatform m_oldPlatform = Application.platform;
    private readonly List<MonoTorrentManager> m_patchers = new List<MonoTorrentManager>();
    /// <summary>
    /// Each byte is i*7 truncated to a byte; for example, i=37 gives 259, stored as 3. The 64 bytes
    /// make four 16-byte pieces.
    /// </summary>
    private static readonly byte[] Data = Enumerable.Range(0, 64).Select(i => (byte)(i * 7)).ToArray();

    public PatchTorrentTests()
    {
        Directory.CreateDirectory(m_dir);
        Console.SetOut(m_log);
    }

    public void Dispose()
    {
        m_patchers.ForEach(patcher => patcher.Shutdown());
        Console.SetOut(m_oldOut);
        Application.platform = m_oldPlatform;
        Directory.Delete(m_dir, true);
    }

    /// <summary>
    /// Bencodes a value: strings as UTF-8 bytes and byte arrays as length, colon and bytes. Ints
    /// are written as i…e, and dictionaries as d…e with keys in the SortedDictionary's order. Any
    /// other type writes nothing.
    /// </summary>
    private static void Put(Stream s, object value)
    {
        switch (value)
        {
        case string text:
            Put(s, Encoding.UTF8.GetBytes(text));
            break;
        case byte[] bytes:
            s.Write(Encoding.ASCII.GetBytes(bytes.Length + ":"));
            s.Write(bytes);
            break;
        case int number:
            s.Write(Encoding.ASCII.GetBytes("i" + number + "e"));
            break;
        case SortedDictionary<string, object> dictionary:
            s.WriteByte((byte)'d');
            foreach (var pair in dictionary)
            {
                Put(s, pair.Key);
                Put(s, pair.Value);
            }
            s.WriteByte((byte)'e');
            break;
        }
    }

    private string WriteTorrent(string file, string name, int dataBytesOnDisk, string folder = null)
    {
        // Four 20-byte SHA-1 hashes, one per 16-byte piece, are concatenated into the 80-byte
        // pieces string.
        byte[] pieces = Data.Chunk(16).SelectMany(SHA1.HashData).ToArray();
        var info = new SortedDictionary<string, object> { { "length", Data.Length }, { "name", name }, { "piece length", 16 }, { "pieces", pieces } };
        var stream = new MemoryStream();
        Put(stream, new SortedDictionary<string, object> { { "info", info } });
        folder = folder ?? m_dir;
        string path = Path.Combine(folder, file);
        File.WriteAllBytes(path, stream.ToArray());
        // Writing only dataBytesOnDisk bytes of the payload sets the starting progress; 32 of 64
        // bytes covers two of four pieces, or 50 percent.
        File.WriteAllBytes(Path.Combine(folder, name), Data.Take(dataBytesOnDisk).ToArray());
        return path;
    }

    private MonoTorrentManager StartPatcher(bool useBitTorrent = true)
    {
        var patcher = new MonoTorrentManager(new PatchClientPreferences { UseBitTorrent = useBitTorrent });
        patcher.Start(Path.Combine(m_dir, "dht.nodes"), m_dir);
        m_patchers.Add(patcher);
        return patcher;
    }

    [Fact]
    public void Patcher_StartAddAndShutdown_SeedsCompleteTorrentAndKeepsDhtNodes()
    {
        string folder = Path.Combine(m_dir, "torrents");
        string nodeFile = Path.Combine(m_dir, "dht.nodes");
        byte[] nodes = { 1, 2, 3, 4 };
        File.WriteAllBytes(nodeFile, nodes);
        var patcher = new MonoTorrentManager(new PatchClientPreferences { P2PListenPort = 39123 });

        INatDevice router = null;
        // The test relies on DeviceFound having fired by the time StartDiscovery returns, since
        // router is used right after.
        EventHandler<DeviceEventArgs> found = (sender, e) => router = e.Device;
        NatUtility.DeviceFound += found;
        NatUtility.StartDiscovery();
        // Only a UDP mapping exists beforehand. Start is expected to report it and to create the
        // TCP mapping checked below.
        router.CreatePortMap(new Mapping(Protocol.Udp, 39123, 39123));
        patcher.Start(nodeFile, folder);
        NatUtility.DeviceFound -= found;
        // The file is deleted after Start has read it, so the file found after Shutdown must have
        // been written back with the same bytes.
        File.Delete(nodeFile);

        Assert.True(Directory.Exists(folder));
        Assert.Contains("Log: Create Port Mapping: public=39123, private=39123", m_log.ToString());
        Assert.Contains("Log: Specific Mapping: protocol=Udp, public=39123, private=39123", m_log.ToString());
        Assert.Equal(39123, router.GetSpecificMapping(Protocol.Tcp, 39123).PrivatePort);
        string torrent = WriteTorrent("patch.torrent", "patch.bin", Data.Length, folder);
        Assert.Equal(Data.Length, patcher.GetDownloadSizeForTorrent(torrent));
        Assert.True(patcher.AddTorrent(torrent));
        Assert.Equal(TorrentState.Seeding, patcher.WatchedTorrent.State);
        Assert.Equal(100, patcher.ActiveDownloadProgressPercent);
        // A seeding torrent needs no further polling, so this returns false.
        Assert.False(patcher.PollWatchedTorrent());

        patcher.Shutdown();
        m_log.GetStringBuilder().Clear();
        // With the log cleared, a new discovery after Shutdown must go unreported, showing the
        // patcher no longer reacts to found devices.
        NatUtility.StartDiscovery();

        Assert.Equal(TorrentState.Stopped, patcher.WatchedTorrent.State);
        Assert.Equal(nodes, File.ReadAllBytes(nodeFile));
        Assert.DoesNotContain("NAT Device found", m_log.ToString());
    }

    [Fact]
    public void AddTorrent_OfPartialData_DownloadsAtMatchingPercent_AndAgainWatchesTheSameOne()
    {
        MonoTorrentManager patcher = StartPatcher();
        string partial = WriteTorrent("partial.torrent", "partial.bin", 32);

        Assert.True(patcher.AddTorrent(partial));
        TorrentManager first = patcher.WatchedTorrent;
        Assert.Equal(TorrentState.Downloading, first.State);
        Assert.Equal(50, patcher.ActiveDownloadProgressPercent);
        Assert.True(patcher.PollWatchedTorrent());

        // Re-adding the partial torrent after another one makes the same manager the watched one
        // again, not a new manager.
        Assert.True(patcher.AddTorrent(WriteTorrent("other.torrent", "other.bin", 0)));
        Assert.True(patcher.AddTorrent(partial));
        Assert.Same(first, patcher.WatchedTorrent);
    }

    [Fact]
    public void AddTorrent_OfMissingPathOrNonTorrent_IsFalse_AndSizeOfNonTorrentIsMinusOne()
    {
        MonoTorrentManager patcher = StartPatcher();
        string junk = Path.Combine(m_dir, "junk.torrent");
        File.WriteAllText(junk, "not a torrent");

        Assert.False(patcher.AddTorrent(Path.Combine(m_dir, "missing.torrent")));
        Assert.False(patcher.AddTorrent(junk));
        Assert.Equal(-1, patcher.GetDownloadSizeForTorrent(junk));
        Assert.Null(patcher.WatchedTorrent);
    }

    [Theory]
    [InlineData(true, 2)]
    [InlineData(false, 0)]
    public void SeedOldTorrents_StartsEveryTorrentInFolder_OnlyWithBitTorrentOn(bool useBitTorrent, int started)
    {
        MonoTorrentManager patcher = StartPatcher(useBitTorrent);
        WriteTorrent("a.torrent", "a.bin", Data.Length);
        WriteTorrent("b.torrent", "b.bin", 0);

        patcher.SeedOldTorrents();

        // Counts start lines in the log: both torrents in the folder start with BitTorrent on, and
        // none with it off.
        Assert.Equal(started, m_log.ToString().Split('\n').Count(l => l.StartsWith("Log: Starting torrent manager for ")));
    }

    [Fact]
    public void PollWatchedTorrent_StalledPastTwoMinutes_AddsBackupWebSeedOnce_ButNotOnLinux()
    {
        MonoTorrentManager patcher = StartPatcher();
        patcher.AddTorrent(WriteTorrent("slow.torrent", "slow.bin", 0));
        // The same list instance is read after each poll below.
        List<string> seeds = patcher.WatchedTorrent.Torrent.GetRightHttpSeeds;

        Application.platform = RuntimePlatform.WindowsPlayer;
        Assert.True(patcher.PollWatchedTorrent());
        Assert.Empty(seeds);

        // Backdates the start to 121 seconds ago, just past two minutes; on Linux this still adds
        // no web seed.
        typeof(TorrentManager).GetProperty("StartTime").SetValue(patcher.WatchedTorrent, DateTime.Now.AddSeconds(-121));
        Application.platform = RuntimePlatform.LinuxPlayer;
        Assert.True(patcher.PollWatchedTorrent());
        Assert.Empty(seeds);

        Application.platform = RuntimePlatform.WindowsPlayer;
        // Two stalled polls on Windows still leave exactly one web seed.
        patcher.PollWatchedTorrent();
        patcher.PollWatchedTorrent();
        Assert.Equal(new[] { "http://patchserver.example/live/patchfiles/slow.bin" }, seeds);
    }
}
