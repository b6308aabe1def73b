// Part of the stand-in for the MonoTorrent library (no registry serves it): reads bencoded data,
// the format of .torrent files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MonoTorrent
{
  /// <summary>
  /// Integers read as long, strings as byte arrays, lists as lists and dictionaries keyed by text.
  /// Malformed data throws.
  /// </summary>
  internal class BEncodedReader
  {
    private readonly byte[] m_data;
    private int m_index;
    private int m_depth;

    public BEncodedReader(byte[] data)
    {
      m_data = data;
    }

    /// <summary>
    /// Where the value of the outermost dictionary's "info" key starts and ends.
    /// </summary>
    public int InfoStart { get; private set; }
    public int InfoEnd { get; private set; }

    public object ReadValue()
    {
      switch ((char)m_data[m_index])
      {
      case 'i':
        long number = long.Parse(ReadUntil('e'), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        return number;
      case 'l':
        m_index++;
        var list = new List<object>();
        while (m_data[m_index] != 'e')
        {
          list.Add(ReadValue());
        }
        m_index++;
        return list;
      case 'd':
        m_index++;
        m_depth++;
        var dictionary = new Dictionary<string, object>();
        while (m_data[m_index] != 'e')
        {
          string key = Encoding.UTF8.GetString((byte[])ReadValue());
          int start = m_index;
          dictionary[key] = ReadValue();
          if (key == "info" && m_depth == 1)
          {
            InfoStart = start;
            InfoEnd = m_index;
          }
        }
        m_depth--;
        m_index++;
        return dictionary;
      default:
        m_index--;
        int length = int.Parse(ReadUntil(':'), NumberStyles.None, CultureInfo.InvariantCulture);
        var bytes = new byte[length];
        Buffer.BlockCopy(m_data, m_index, bytes, 0, length);
        m_index += length;
        return bytes;
      }
    }

    /// <summary>
    /// The text after the current byte up to the terminator, which is stepped over.
    /// </summary>
    private string ReadUntil(char terminator)
    {
      int end = Array.IndexOf(m_data, (byte)terminator, m_index + 1);
      string text = Encoding.ASCII.GetString(m_data, m_index + 1, end - m_index - 1);
      m_index = end + 1;
      return text;
    }
  }
}
