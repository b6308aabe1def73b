// Part of the stand-in for the MonoTorrent library (no registry serves it): a torrent's download.
// No peer exists here, so no data moves; starting hash-checks what is already on disk, for real.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using MonoTorrent.Common;

namespace MonoTorrent.Client
{
  public class TorrentStateChangedEventArgs : EventArgs
  {
    public TorrentStateChangedEventArgs(TorrentState oldState, TorrentState newState)
    {
      OldState = oldState;
      NewState = newState;
    }

    public TorrentState OldState { get; private set; }
    public TorrentState NewState { get; private set; }
  }

  public class ConnectionMonitor
  {
    /// <summary>
    /// Stays 0: no peer is ever sent data here.
    /// </summary>
    public long DataBytesUploaded { get; private set; }
  }

  public class Peer
  {
    public Peer(string peerId, Uri connectionUri)
    {
    }
  }

  public class TorrentManager
  {
    private readonly string m_savePath;

    public TorrentManager(Torrent torrent, string savePath, TorrentSettings settings)
    {
      Torrent = torrent;
      m_savePath = savePath;
    }

    public event EventHandler<TorrentStateChangedEventArgs> TorrentStateChanged;

    public Torrent Torrent { get; private set; }
    public TorrentState State { get; private set; }
    public ConnectionMonitor Monitor { get; } = new ConnectionMonitor();
    public DateTime StartTime { get; private set; }

    /// <summary>
    /// The percent of pieces that are complete.
    /// </summary>
    public double Progress { get; private set; }

    /// <summary>
    /// No peer can be reached here, so a peer is not kept.
    /// </summary>
    public void AddPeers(Peer peer)
    {
    }

    /// <summary>
    /// Hash-checks the files under the save path, then seeds when every piece matches and
    /// downloads otherwise.
    /// </summary>
    public void Start()
    {
      StartTime = DateTime.Now;
      int pieceCount = Torrent.PieceHashes.Length / 20;
      int goodPieces = CountGoodPieces();
      Progress = pieceCount == 0 ? 100 : 100.0 * goodPieces / pieceCount;
      SetState(goodPieces == pieceCount ? TorrentState.Seeding : TorrentState.Downloading);
    }

    public void Stop()
    {
      SetState(TorrentState.Stopped);
    }

    private void SetState(TorrentState state)
    {
      TorrentState old = State;
      State = state;
      if (old != state)
      {
        TorrentStateChanged?.Invoke(this, new TorrentStateChangedEventArgs(old, state));
      }
    }

    /// <summary>
    /// Reads the files in the torrent's order as one run of pieces; a piece with bytes missing
    /// from disk does not count.
    /// </summary>
    private int CountGoodPieces()
    {
      var piece = new byte[Torrent.PieceLength];
      int filled = 0;
      int index = 0;
      int good = 0;
      bool missing = false;
      foreach (TorrentFile file in Torrent.Files)
      {
        string path = Path.Combine(m_savePath, Torrent.DataFolder, file.Path);
        using (Stream stream = File.Exists(path) ? File.OpenRead(path) : Stream.Null)
        {
          for (long left = file.Length; left > 0; )
          {
            int wanted = (int)Math.Min(piece.Length - filled, left);
            int read = stream.ReadAtLeast(piece.AsSpan(filled, wanted), wanted, false);
            missing |= read < wanted;
            filled += wanted;
            left -= wanted;
            if (filled == piece.Length)
            {
              good += CheckPiece(piece, filled, index++, missing);
              filled = 0;
              missing = false;
            }
          }
        }
      }
      if (filled > 0)
      {
        good += CheckPiece(piece, filled, index, missing);
      }
      return good;
    }

    private int CheckPiece(byte[] piece, int length, int index, bool missing)
    {
      byte[] expected = Torrent.PieceHashes.Skip(index * 20).Take(20).ToArray();
      return !missing && SHA1.HashData(piece.AsSpan(0, length)).SequenceEqual(expected) ? 1 : 0;
    }
  }
}
