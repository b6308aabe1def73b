// Part of the stand-in for the MonoTorrent library (no registry serves it): the DHT. No node can be
// reached here, so it keeps the saved nodes it is started with and saves them again.
using System.Net;
using MonoTorrent.Dht.Listeners;

namespace MonoTorrent.Dht.Listeners
{
  public class DhtListener
  {
    public DhtListener(IPEndPoint endpoint)
    {
    }

    public void Start()
    {
    }
  }
}

namespace MonoTorrent.Dht
{
  public class DhtEngine
  {
    private byte[] m_nodes = new byte[0];

    public DhtEngine(DhtListener listener)
    {
    }

    public void Start(byte[] initialNodes)
    {
      m_nodes = initialNodes ?? new byte[0];
    }

    public byte[] SaveNodes()
    {
      return m_nodes;
    }
  }
}
