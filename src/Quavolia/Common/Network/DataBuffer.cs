using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quavolia.Common.Network
{
  /// <summary>
  /// A buffer of bytes read as a stream; each one holds its own copy.
  /// </summary>
  public class DataBuffer : MemoryStream
  {
    public DataBuffer(DataBuffer other)
      : base(other.ToArray())
    {
    }

    public DataBuffer(ICollection<byte> bytes)
      : base(bytes.ToArray())
    {
    }
  }
}
