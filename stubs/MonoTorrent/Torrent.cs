// Part of the stand-in for the MonoTorrent library (no registry serves it): a .torrent file's
// metadata, read for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace MonoTorrent
{
  public class TorrentException : Exception
  {
    public TorrentException(string message)
      : base(message)
    {
    }
  }
}

namespace MonoTorrent.Common
{
  public enum TorrentState
  {
    Stopped,
    Downloading,
    Seeding,
  }

  public class TorrentFile
  {
    public TorrentFile(string path, long length)
    {
      Path = path;
      Length = length;
    }

    /// <summary>
    /// The file's path inside the torrent, with '/' between folders.
    /// </summary>
    public string Path { get; private set; }
    public long Length { get; private set; }
  }

  public class Torrent
  {
    public string Name { get; private set; }
    public long Size { get; private set; }
    public TorrentFile[] Files { get; private set; }

    /// <summary>
    /// The SHA-1 of the bencoded info dictionary, in hex.
    /// </summary>
    public string InfoHash { get; private set; }

    /// <summary>
    /// The web seeds (url-list); callers may add more.
    /// </summary>
    public List<string> GetRightHttpSeeds { get; } = new List<string>();

    internal int PieceLength { get; private set; }
    internal byte[] PieceHashes { get; private set; }

    /// <summary>
    /// Where the files lie under the save path: a folder named after a multi-file torrent, none
    /// for a single file.
    /// </summary>
    internal string DataFolder { get; private set; }

    /// <summary>
    /// Throws for a file that is not a torrent.
    /// </summary>
    public static Torrent Load(string path)
    {
      byte[] data = File.ReadAllBytes(path);
      var reader = new BEncodedReader(data);
      var root = (Dictionary<string, object>)reader.ReadValue();
      var info = (Dictionary<string, object>)root["info"];
      var torrent = new Torrent
      {
        Name = Text(info["name"]),
        PieceLength = checked((int)(long)info["piece length"]),
        PieceHashes = (byte[])info["pieces"],
        InfoHash = Convert.ToHexString(SHA1.HashData(data.AsSpan(reader.InfoStart, reader.InfoEnd - reader.InfoStart))),
        DataFolder = string.Empty,
      };

      object files;
      if (info.TryGetValue("files", out files))
      {
        torrent.DataFolder = torrent.Name;
        torrent.Files = ((List<object>)files).Cast<Dictionary<string, object>>()
          .Select(f => new TorrentFile(string.Join("/", ((List<object>)f["path"]).Select(Text)), (long)f["length"]))
          .ToArray();
      }
      else
      {
        torrent.Files = new[] { new TorrentFile(torrent.Name, (long)info["length"]) };
      }
      torrent.Size = torrent.Files.Sum(f => f.Length);

      object seeds;
      if (root.TryGetValue("url-list", out seeds))
      {
        torrent.GetRightHttpSeeds.AddRange(seeds is byte[] ? new[] { Text(seeds) } : ((List<object>)seeds).Select(Text));
      }
      return torrent;
    }

    private static string Text(object value)
    {
      return Encoding.UTF8.GetString((byte[])value);
    }
  }
}
