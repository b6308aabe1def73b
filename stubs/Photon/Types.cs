// Stand-in for the Photon client library's listener and message types (no registry serves the
// library): the members the project calls.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
  public enum ConnectionProtocol
  {
    Udp,
  }

  public enum PeerStateValue
  {
    Disconnected,
    Connecting,
    Connected,
  }

  public enum DebugLevel
  {
    Error,
  }

  /// <summary>
  /// Members here take default values counted from 0, unlike Photon's StatusCode, whose codes are
  /// fixed numbers such as 1024 for Connect.
  /// </summary>
  public enum StatusCode
  {
    Connect,
    Disconnect,
    Exception,
    ExceptionOnConnect,
    Exception_Hangup,
    EncryptionEstablished,
    DisconnectByServer,
    DisconnectByServerUserLimit,
    DisconnectByServerLogic,
  }

  public interface IPhotonPeerListener
  {
    void DebugReturn(DebugLevel level, string message);
    void OnOperationResponse(OperationResponse operationResponse);
    void OnStatusChanged(StatusCode statusCode);
    void OnEvent(EventData eventData);
  }

  public class EventData
  {
    public byte Code;
    public Dictionary<byte, object> Parameters;
  }

  public class OperationResponse
  {
    public byte OperationCode;
    public short ReturnCode;
    public string DebugMessage;
    public Dictionary<byte, object> Parameters;
  }
}
