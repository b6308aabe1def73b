using System.Collections.Generic;
using ExitGames.Client.Photon;
using Quavolia.Common.Network;
using Quavolia.Photon;

namespace Quavolia.SotA.LoggingServer
{
  /// <summary>
  /// The client side of the logging server's interface: the requests it takes and the responses and
  /// events it sends. The codes are the server's too.
  /// </summary>
  public class LoggingClientInterface_client
  {
    public const byte kOpLog = 1;
    public const byte kOpNewsOfTheDay = 2;
    public const byte kEvNewsOfTheDayChanged = 1;

    public const byte kParamType = 1;
    public const byte kParamText = 2;
    /// <summary>
    /// The news as JSON text, a bag with the keys of MessageOfTheDayParameter.
    /// </summary>
    public const byte kParamData = 3;

    public interface IEvent
    {
      void NewsOfTheDayChanged(JSONPropertyBag Data);
    }

    public interface IOperationResponse
    {
      void NewsOfTheDayResponse(JSONPropertyBag Data);
    }

    private readonly ILogger _log;

    public LoggingClientInterface_client(ILogger log)
    {
      _log = log;
    }

    /// <summary>
    /// The server answers nothing to a log line.
    /// </summary>
    public void Request_Log(PhotonPeer peer, string type, string text)
    {
      Send(peer, kOpLog, new Dictionary<byte, object> { { kParamType, type }, { kParamText, text } });
    }

    public void Request_NewsOfTheDay(PhotonPeer peer)
    {
      Send(peer, kOpNewsOfTheDay, new Dictionary<byte, object>());
    }

    /// <summary>
    /// False for an operation this interface does not know.
    /// </summary>
    public bool RcvOperationResponse(IOperationResponse listener, PortMessage message)
    {
      if (message.OpCode != kOpNewsOfTheDay)
      {
        return false;
      }
      listener.NewsOfTheDayResponse(ReadData(message));
      return true;
    }

    /// <summary>
    /// False for an event this interface does not know.
    /// </summary>
    public bool RcvEvent(IEvent listener, PortMessage message)
    {
      if (message.OpCode != kEvNewsOfTheDayChanged)
      {
        return false;
      }
      listener.NewsOfTheDayChanged(ReadData(message));
      return true;
    }

    private static JSONPropertyBag ReadData(PortMessage message)
    {
      object data;
      message.Parameters.TryGetValue(kParamData, out data);
      return (JSONPropertyBag)(data as string);
    }

    private void Send(PhotonPeer peer, byte operationCode, Dictionary<byte, object> parameters)
    {
      if (!peer.OpCustom(operationCode, parameters, true))
      {
        _log.WarnFormat("LoggingClientInterface: operation {0} not sent", operationCode);
      }
    }
  }
}
