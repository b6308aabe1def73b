// Part of the stand-in for the Photon client library: the stand-in's own datagram layout, shared by
// PhotonPeer and the logging server stand-in.
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
  /// <summary>
  /// A datagram is its kind, a code, then the parameters, each a key and a string value.
  /// </summary>
  public static class Datagram
  {
    public const byte Connect = 1;
    public const byte Accept = 2;
    public const byte Operation = 3;
    public const byte Response = 4;
    public const byte Event = 5;
    public const byte Disconnect = 6;

    public static byte[] Write(byte kind, byte code, Dictionary<byte, object> parameters)
    {
      var stream = new MemoryStream();
      using (var writer = new BinaryWriter(stream))
      {
        writer.Write(kind);
        writer.Write(code);
        writer.Write((byte)(parameters == null ? 0 : parameters.Count));
        foreach (KeyValuePair<byte, object> pair in parameters ?? new Dictionary<byte, object>())
        {
          writer.Write(pair.Key);
          writer.Write((string)pair.Value);
        }
      }
      return stream.ToArray();
    }

    /// <summary>
    /// Reads a datagram of any kind into the code and parameters of a response (no error is ever
    /// sent: ReturnCode 0, no DebugMessage); throws on a malformed one.
    /// </summary>
    public static OperationResponse Read(byte[] data, int length, out byte kind)
    {
      using (var reader = new BinaryReader(new MemoryStream(data, 0, length)))
      {
        kind = reader.ReadByte();
        var message = new OperationResponse
        {
          OperationCode = reader.ReadByte(),
          Parameters = new Dictionary<byte, object>(),
        };
        for (int count = reader.ReadByte(); count > 0; count--)
        {
          message.Parameters[reader.ReadByte()] = reader.ReadString();
        }
        return message;
      }
    }
  }
}
