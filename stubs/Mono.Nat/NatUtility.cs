// Stand-in for the Mono.Nat library and the network's router: discovery finds one stand-in router
// in this process; no traffic leaves it. (The served Mono.Nat lacks the calls the project makes,
// and its discovery would send to the real router.)
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mono.Nat
{
  public enum Protocol
  {
    Tcp,
    Udp,
  }

  public class Mapping
  {
    public Mapping(Protocol protocol, int privatePort, int publicPort)
    {
      Protocol = protocol;
      PrivatePort = privatePort;
      PublicPort = publicPort;
    }

    public Protocol Protocol { get; private set; }
    public int PrivatePort { get; private set; }
    public int PublicPort { get; private set; }
  }

  public interface INatDevice
  {
    void CreatePortMap(Mapping mapping);
    Mapping GetSpecificMapping(Protocol protocol, int port);
  }

  public class DeviceEventArgs : EventArgs
  {
    public DeviceEventArgs(INatDevice device)
    {
      Device = device;
    }

    public INatDevice Device { get; private set; }
  }

  public static class NatUtility
  {
    private static readonly StandInRouter s_router = new StandInRouter();
    private static bool s_found;

    public static event EventHandler<DeviceEventArgs> DeviceFound;
    public static event EventHandler<DeviceEventArgs> DeviceLost;

    public static void StartDiscovery()
    {
      s_found = true;
      DeviceFound?.Invoke(null, new DeviceEventArgs(s_router));
    }

    /// <summary>
    /// Forgets the router found; the router itself keeps its port maps.
    /// </summary>
    public static void StopDiscovery()
    {
      if (s_found)
      {
        s_found = false;
        DeviceLost?.Invoke(null, new DeviceEventArgs(s_router));
      }
    }
  }

  internal class StandInRouter : INatDevice
  {
    private readonly List<Mapping> m_maps = new List<Mapping>();

    /// <summary>
    /// Refuses a map for a public port and protocol that is mapped already.
    /// </summary>
    public void CreatePortMap(Mapping mapping)
    {
      lock (m_maps)
      {
        if (m_maps.Any(m => m.Protocol == mapping.Protocol && m.PublicPort == mapping.PublicPort))
        {
          throw new InvalidOperationException("The port is mapped already");
        }
        m_maps.Add(mapping);
      }
    }

    public Mapping GetSpecificMapping(Protocol protocol, int port)
    {
      lock (m_maps)
      {
        Mapping mapping = m_maps.FirstOrDefault(m => m.Protocol == protocol && m.PublicPort == port);
        if (mapping == null)
        {
          throw new InvalidOperationException("No such mapping");
        }
        return mapping;
      }
    }
  }
}
