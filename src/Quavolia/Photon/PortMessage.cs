using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace Quavolia.Photon
{
  /// <summary>
  /// An incoming Photon event or operation response, as the client interfaces read it.
  /// </summary>
  public class PortMessage
  {
    public PortMessage(EventData eventData)
    {
      OpCode = eventData.Code;
      Parameters = eventData.Parameters;
    }

    public PortMessage(OperationResponse operationResponse)
    {
      OpCode = operationResponse.OperationCode;
      Parameters = operationResponse.Parameters;
    }

    /// <summary>
    /// The event code or the operation code.
    /// </summary>
    public byte OpCode { get; private set; }

    public Dictionary<byte, object> Parameters { get; private set; }

    public override string ToString()
    {
      return string.Format("OpCode={0}, Parameters={{{1}}}", OpCode,
        string.Join(", ", Parameters.Select(p => p.Key + "=" + p.Value)));
    }
  }
}
