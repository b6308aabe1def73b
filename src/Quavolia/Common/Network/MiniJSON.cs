/*
 * Turns JSON text into values and values back into JSON text. jsonDecode hands the text and a
 * shared index, passed by ref, to ParseValue. ParseValue looks at the first character that is not
 * whitespace and hands off to the object, array, string, number or literal parser, and each of
 * these moves the index past what it read. A false from any level passes up unchanged, so
 * malformed input gives null. Encode walks a value through one fixed order of type checks and
 * appends everything to a single StringBuilder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Quavolia.Common.Network
{
  /// <summary>
  /// JSON text to values and back. Objects decode to a JSONPropertyBag, arrays to an IList, numbers
  /// to double; text that is not JSON decodes to null.
  /// </summary>
  public static class MiniJSON
  {
    /// <summary>
    /// Literals are matched as an ordinal prefix, so a cut-off text such as "tru" does not match;
    /// any character after the literal is judged by the caller.
    /// </summary>
    private static readonly KeyValuePair<string, object>[] s_literals =
    {
      new KeyValuePair<string, object>("true", true),
      new KeyValuePair<string, object>("false", false),
      new KeyValuePair<string, object>("null", null),
    };

    public static object jsonDecode(string json)
    {
      int index = 0;
      object value;
      // A failed parse and the text null both decode to null, so the caller cannot tell them
      // apart.
      if (!ParseValue(json, ref index, out value))
      {
        return null;
      }
      SkipWhitespace(json, ref index);
      // The whole text must be used up: "[1] x" parses [1] but then returns null.
      return index == json.Length ? value : null;
    }

    public static string jsonEncode(object value)
    {
      var builder = new StringBuilder();
      Encode(value, builder);
      return builder.ToString();
    }

    /// <summary>
    /// Writes the text into outChars; false, with length 0, when it does not fit.
    /// </summary>
    public static bool jsonEncode(object value, char[] outChars, out int length)
    {
      string text = jsonEncode(value);
      // Text exactly as long as the array still fits.
      if (text.Length > outChars.Length)
      {
        length = 0;
        return false;
      }
      text.CopyTo(0, outChars, 0, text.Length);
      length = text.Length;
      return true;
    }

    private static void SkipWhitespace(string json, ref int index)
    {
      while (index < json.Length && char.IsWhiteSpace(json[index]))
      {
        index++;
      }
    }

    private static bool ParseValue(string json, ref int index, out object value)
    {
      value = null;
      SkipWhitespace(json, ref index);
      // Empty or whitespace-only input fails here.
      if (index == json.Length)
      {
        return false;
      }
      char c = json[index];
      if (c == '{')
      {
        return ParseObject(json, ref index, out value);
      }
      if (c == '[')
      {
        return ParseArray(json, ref index, out value);
      }
      if (c == '"')
      {
        string text;
        bool ok = ParseString(json, ref index, out text);
        value = text;
        return ok;
      }
      // A number may only start with '-' or a digit, so "+1" and ".5" fall through to the literals
      // and fail.
      if (c == '-' || char.IsDigit(c))
      {
        return ParseNumber(json, ref index, out value);
      }
      foreach (var literal in s_literals)
      {
        if (string.CompareOrdinal(json, index, literal.Key, 0, literal.Key.Length) == 0)
        {
          index += literal.Key.Length;
          value = literal.Value;
          return true;
        }
      }
      return false;
    }

    private static bool ParseObject(string json, ref int index, out object value)
    {
      var bag = new JSONPropertyBag();
      value = bag;
      index++;
      SkipWhitespace(json, ref index);
      if (index < json.Length && json[index] == '}')
      {
        index++;
        return true;
      }
      while (true)
      {
        string key;
        object item;
        SkipWhitespace(json, ref index);
        // Keys must be JSON strings, so an empty key slot such as {"a":1,} fails here.
        if (index == json.Length || json[index] != '"' || !ParseString(json, ref index, out key))
        {
          return false;
        }
        SkipWhitespace(json, ref index);
        // The index++ steps over the colon only when one is there; the whole condition fails
        // otherwise.
        if (index == json.Length || json[index++] != ':' || !ParseValue(json, ref index, out item))
        {
          return false;
        }
        bag[key] = item;
        if (!NextItem(json, ref index, '}'))
        {
          return false;
        }
        // NextItem has just stepped over either a comma or the closing brace. For {"a":1,"b":2}
        // the comma after 1 loops again, and the brace after 2 ends the object.
        if (json[index - 1] == '}')
        {
          return true;
        }
      }
    }

    private static bool ParseArray(string json, ref int index, out object value)
    {
      var list = new List<object>();
      value = list;
      index++;
      SkipWhitespace(json, ref index);
      if (index < json.Length && json[index] == ']')
      {
        index++;
        return true;
      }
      while (true)
      {
        object item;
        // After a comma a value must follow, so "[1,]" fails here when ParseValue meets ']'.
        if (!ParseValue(json, ref index, out item))
        {
          return false;
        }
        list.Add(item);
        if (!NextItem(json, ref index, ']'))
        {
          return false;
        }
        if (json[index - 1] == ']')
        {
          return true;
        }
      }
    }

    /// <summary>
    /// Steps over the comma or the closing bracket after an item; false for anything else.
    /// </summary>
    private static bool NextItem(string json, ref int index, char close)
    {
      SkipWhitespace(json, ref index);
      // Anything other than a comma or the matching close fails, and so does the end of the text,
      // which rejects "[1" and "[1 2]".
      if (index == json.Length || (json[index] != ',' && json[index] != close))
      {
        return false;
      }
      index++;
      return true;
    }

    private static bool ParseString(string json, ref int index, out string value)
    {
      var builder = new StringBuilder();
      value = null;
      // The index points at the opening quote on entry; this steps over it.
      index++;
      while (index < json.Length)
      {
        char c = json[index++];
        if (c == '"')
        {
          value = builder.ToString();
          return true;
        }
        if (c != '\\')
        {
          builder.Append(c);
          continue;
        }
        if (index == json.Length)
        {
          return false;
        }
        c = json[index++];
        // An escape letter and its decoded character sit at the same position in the two strings:
        // 'n' is at position 5, and "\n" is at position 5 of the other.
        int escape = "\"\\/bfnrt".IndexOf(c);
        if (escape >= 0)
        {
          builder.Append("\"\\/\b\f\n\r\t"[escape]);
        }
        else if (c == 'u' && index + 4 <= json.Length &&
                 ushort.TryParse(json.Substring(index, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out ushort code))
        {
          builder.Append((char)code);
          index += 4;
        }
        else
        {
          return false;
        }
      }
      // Reaching the end without a closing quote fails.
      return false;
    }

    private static bool ParseNumber(string json, ref int index, out object value)
    {
      int start = index;
      // The scan takes every number-like character, and the whole run is then checked by TryParse.
      // "1e3" gives 1000.0, while "1-2" is taken as one run and rejected.
      while (index < json.Length && "+-.eE0123456789".IndexOf(json[index]) >= 0)
      {
        index++;
      }
      double number;
      bool ok = double.TryParse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
      // Every number decodes as a double, whole ones included.
      value = number;
      return ok;
    }

    private static void Encode(object value, StringBuilder builder)
    {
      // The order of checks matters. string is IEnumerable and is tested first, and IDictionary
      // and IJSONSerializeHelper are tested before IEnumerable, so they never encode as arrays.
      if (value == null)
      {
        builder.Append("null");
      }
      else if (value is string)
      {
        EncodeString((string)value, builder);
      }
      else if (value is bool)
      {
        builder.Append((bool)value ? "true" : "false");
      }
      else if (value is IJSONSerializeHelper)
      {
        Encode(((IJSONSerializeHelper)value).CreateJSONSerializableObject(), builder);
      }
      else if (value is IDictionary)
      {
        builder.Append('{');
        string separator = string.Empty;
        foreach (DictionaryEntry entry in (IDictionary)value)
        {
          builder.Append(separator);
          EncodeString(entry.Key.ToString(), builder);
          builder.Append(':');
          Encode(entry.Value, builder);
          separator = ",";
        }
        builder.Append('}');
      }
      else if (value is DataBuffer)
      {
        // The bytes then encode through IEnumerable, with each byte as a number: bytes 1 and 2
        // give [1,2].
        Encode(((DataBuffer)value).ToArray(), builder);
      }
      else if (value is IEnumerable)
      {
        builder.Append('[');
        string separator = string.Empty;
        foreach (object item in (IEnumerable)value)
        {
          builder.Append(separator);
          Encode(item, builder);
          separator = ",";
        }
        builder.Append(']');
      }
      else if (value is char)
      {
        // A char encodes as its code number, so 'A' gives 65.
        builder.Append((int)(char)value);
      }
      else if (value is Enum)
      {
        // Format "D" writes an enum's underlying number rather than its name.
        builder.Append(((Enum)value).ToString("D"));
      }
      else if (value is DateTime)
      {
        // Format "o" gives a round-trip text such as 2000-01-02T03:04:05.0000000.
        EncodeString(((DateTime)value).ToString("o", CultureInfo.InvariantCulture), builder);
      }
      else if (value is IConvertible && value is IFormattable)
      {
        // The invariant culture keeps 1.5 as "1.5" whatever the machine's culture.
        builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
      }
      else
      {
        EncodeString(value.ToString(), builder);
      }
    }

    private static void EncodeString(string text, StringBuilder builder)
    {
      builder.Append('"');
      foreach (char c in text)
      {
        // Characters map by position as in ParseString; '/' is left unescaped.
        int escape = "\"\\\b\f\n\r\t".IndexOf(c);
        if (escape >= 0)
        {
          builder.Append('\\').Append("\"\\bfnrt"[escape]);
        }
        else if (c < ' ')
        {
          builder.Append("\\u").Append(((int)c).ToString("x4"));
        }
        else
        {
          builder.Append(c);
        }
      }
      builder.Append('"');
    }
  }
}
