using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Reflection;

#if UNITY3D
using UnityEngine;
#endif

namespace Quavolia.Common.Network
{
public partial class JSONPropertyBag : IEnumerable<KeyValuePair<string, object>>, IDictionary<string, object>, IDictionary
{
    private readonly Dictionary<string, object> m_properties;

    public JSONPropertyBag()
    {
        m_properties = new Dictionary<string, object>();
    }

    public JSONPropertyBag(int capacity)
    {
        m_properties = new Dictionary<string, object>(capacity);
    }

    public JSONPropertyBag(IEnumerable<KeyValuePair<string, object>> items)
    {
        if (items == null) throw new ArgumentNullException("items");

        m_properties = new Dictionary<string, object>();

        foreach (var pair in items)
            Add(pair.Key, pair.Value);
    }

    public JSONPropertyBag(string messageData)
    {
        try
        {
            if (messageData == null) throw new ArgumentNullException("messageData");

            m_properties = string.IsNullOrEmpty(messageData)
                ? new Dictionary<string, object>()
                : ((JSONPropertyBag)MiniJSON.jsonDecode(messageData)).m_properties;
        }
        catch (Exception e)
        {
            m_properties = new Dictionary<string, object>();
            PortDebug.LogError("Not valid JSON. StackTrace:\n" + e.StackTrace);
        }
    }

#region "IDictionary non-generic Interface implementation"

    /** Returns whether element exists at key */
    bool IDictionary.Contains(object key) 
    {
        string keyStr = key as string;
        if (keyStr == null)
            throw new ArgumentException("key must be a string", "key");

        return m_properties.ContainsKey(keyStr);
    }

    /** Returns a Dictionary Enumerator list of the inner dictionary */
    IDictionaryEnumerator IDictionary.GetEnumerator() 
    {
        return ((IDictionary)m_properties).GetEnumerator();
    }

    /** Returns whether the dictionary has a fixed size, always false */
    bool IDictionary.IsFixedSize 
    {
        get { return false; }
    }

    /** Returns an Inner ICollection of Dictionary Keys */
    ICollection IDictionary.Keys 
    {
        get { return m_properties.Keys; }
    }

    /** Returns an Inner ICollection list of Dictionary Values */
    ICollection IDictionary.Values 
    {
        get { return m_properties.Values; }
    }

    /** gets/sets an element using a string key */ 
    object IDictionary.this[object key] 
    {
        get
        {
            string keyStr = key as string;
            if (keyStr == null)
                throw new ArgumentException("key must be a string", "key");

            return this[keyStr];
        }
        set
        {
            string keyStr = key as string;
            if (keyStr == null)
                throw new ArgumentException("key must be a string", "key");

            this[keyStr] = value;
        }
    }

    /** returns a copy of the entire JSONPropertyBag Dictionary into an Array */
    void ICollection.CopyTo(Array array, int index) 
    {
        ((ICollection)m_properties).CopyTo(array, index);
    }

    /** returns whether the inner dictionary can be accessed from multiple threads or not */
    bool ICollection.IsSynchronized 
    {
        get { return false; }
    }

    /** The InnerDictionary that is synching the threads for us */ 
    object ICollection.SyncRoot 
    {
        get { return ((ICollection)m_properties).SyncRoot; }
    }

    /** Returns an enumerator that iterates through the inner dictionary */
    IEnumerator IEnumerable.GetEnumerator()
    {
        return ((IEnumerable)m_properties).GetEnumerator();
    }

#endregion

#region "IDictionary<string,object> Generic Interface implementation"

    void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) 
    {
        Add(item.Key, item.Value);
    }

    bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) 
    {
        return m_properties.ContainsKey(item.Key) && Equals(GetValue(item.Key), item.Value);
    }

    void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) 
    {
        foreach (var pair in m_properties)
            array[arrayIndex++] = pair;
    }

    bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) 
    {
        return ((ICollection<KeyValuePair<string, object>>)this).Contains(item) && m_properties.Remove(item.Key);
    }

    public object this[string key]
    {
        get
        {
            return GetValue(key);
        }

        set
        {
            if (key == null) throw new ArgumentNullException("key");
            m_properties[key] = value;
        }
    }
#endregion

    public bool ContainsKey(string key)
    {
        return m_properties.ContainsKey(key);
    }

    public object GetValue(string key)
    {
        object o;
        m_properties.TryGetValue(key, out o);
        return o;
    }

    public bool TryGetValue(string key, out object value)
    {
        return m_properties.TryGetValue(key, out value);
    }

    public object GetValueAsObject(string key)
    {
        return GetValue(key);
    }

    public bool TryGetValueAsObject(string key, out object value)
    {
        return TryGetValue(key, out value);
    }

    public static double ConvertObjectToNumber(object v)
    {
        if (v == null)
            return 0;

        if (v is string)
            return double.Parse((string)v, CultureInfo.InvariantCulture);

        if (v is double)
            return (double)v;

        return Convert.ToDouble(v);
    }

    public double GetValueAsNumber(string key)
    {
        return ConvertObjectToNumber(GetValue(key));
    }

    public bool TryGetValueAsNumber(string key, out double value)
    {
        object t;
        if (this.TryGetValue(key, out t))
        {
            value = ConvertObjectToNumber(t);
            return true;
        }

        value = 0;
        return false;
    }

    public DataBuffer GetValueAsDataBuffer(string key)
    {
        DataBuffer value;

        this.TryGetValueAsDataBuffer(key, out value);

        return value;
    }

    public bool TryGetValueAsDataBuffer(string key, out DataBuffer value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            DataBuffer buffer = v as DataBuffer;

            if (buffer != null)
            {
                value = new DataBuffer(buffer);
                return true;
            }

            ICollection<byte> byteCol = v as ICollection<byte>;

            if (byteCol != null)
            {
                value = new DataBuffer(byteCol);
                return true;
            }

            byte[] byteArray;

            if (this.TryGetValueAsByteArray(key, out byteArray))
            {
                value = new DataBuffer(byteArray);
                return true;
            }
        }
        value = null;
        return false;
    }

    public JSONPropertyBag GetValueAsJSONPropertyBag(string key)
    {
        JSONPropertyBag value;

        this.TryGetValueAsJSONPropertyBag(key, out value);

        return value;
    }

    public bool TryGetValueAsJSONPropertyBag(string key, out JSONPropertyBag value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            JSONPropertyBag bag = v as JSONPropertyBag;

            if (bag != null)
            {
                value = new JSONPropertyBag(bag.m_properties);
                return true;
            }

            string text = v as string;

            if (text != null)
            {
                value = (JSONPropertyBag)text;
                return true;
            }

            IEnumerable<KeyValuePair<string, object>> pairs = v as IEnumerable<KeyValuePair<string, object>>;

            if (pairs != null)
            {
                value = new JSONPropertyBag(pairs);
                return true;
            }
        }

        value = null;
        return false;
    }

    public IList GetValueAsList(string key)
    {
        IList value;

        this.TryGetValueAsList(key, out value);

        return value;
    }

    public bool TryGetValueAsList(string key, out IList value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            ICollection c = v as ICollection;

            if (c != null)
            {
                value = new ArrayList(c);
                return true;
            }
        }
        value = null;
        return false;
    }

    public bool GetValueAsBoolean(string key)
    {
        bool value;

        this.TryGetValueAsBoolean(key, out value);

        return value;
    }

    public bool TryGetValueAsBoolean(string key, out bool value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
                return bool.TryParse((string)v, out value);

            if (v is bool)
            {
                value = (bool)v;
                return true;
            }
        }

        value = false;
        return false;
    }

    public string GetValueAsString(string key)
    {
        string value;

        this.TryGetValueAsString(key, out value);

        return value;
    }

    public bool TryGetValueAsString(string key, out string value)
    {
        object v;

        if (this.TryGetValue(key, out v) && (v is string))
        {
            value = (string)v;
            return true;
        }

        value = null;
        return false;
    }

    public char GetValueAsChar(string key)
    {
        char value;

        this.TryGetValueAsChar(key, out value);

        return value;
    }

    public bool TryGetValueAsChar(string key, out char value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is char)
            {
                value = (char)v;
                return true;
            }

            if (v is double)
            {
                value = (char)(ushort)(double)v;
                return true;
            }
        }

        value = '\0'; // unicode NUL
        return false;
    }

    public byte GetValueAsByte(string key)
    {
        byte value;

        this.TryGetValueAsByte(key, out value);

        return value;
    }

    public bool TryGetValueAsByte(string key, out byte value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is byte)
            {
                value = (byte)v;
                return true;
            }

            if (v is double)
            {
                value = (byte)(double)v;
                return true;
            }
        }

        value = 0;
        return false;
    }

    public long GetValueAsInt64(string key)
    {
        long value;

        this.TryGetValueAsInt64(key, out value);

        return value;
    }

    public bool TryGetValueAsInt64(string key, out long value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
                return long.TryParse((string)v, out value);

            if (v is double)
                value = (long)(double)v;
            else if (v is long)
                value = (long)v;
            else
                value = Convert.ToInt64(v);
            return true;
        }

        value = 0;
        return false;
    }

    public ulong GetValueAsUInt64(string key)
    {
        ulong value;

        this.TryGetValueAsUInt64(key, out value);

        return value;
    }

    public bool TryGetValueAsUInt64(string key, out ulong value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
                return ulong.TryParse((string)v, out value);

            if (v is double)
                value = (ulong)(double)v;
            else if (v is ulong)
                value = (ulong)v;
            else
                value = Convert.ToUInt64(v);
            return true;
        }

        value = 0;
        return false;
    }

    public int GetValueAsInt32(string key)
    {
        int value;

        this.TryGetValueAsInt32(key, out value);

        return value;
    }

    public bool TryGetValueAsInt32(string key, out int value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
                return int.TryParse((string)v, out value);

            if (v is double)
                value = (int)(double)v;
            else if (v is int)
                value = (int)v;
            else
                value = Convert.ToInt32(v);
            return true;
        }

        value = 0;
        return false;
    }

    public uint GetValueAsUInt32(string key)
    {
        uint value;

        this.TryGetValueAsUInt32(key, out value);

        return value;
    }

    public bool TryGetValueAsUInt32(string key, out uint value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
                return uint.TryParse((string)v, out value);

            if (v is double)
                value = (uint)(double)v;
            else if (v is uint)
                value = (uint)v;
            else
                value = Convert.ToUInt32(v);
            return true;
        }

        value = 0;
        return false;
    }

    public short GetValueAsInt16(string key)
    {
        short value;

        this.TryGetValueAsInt16(key, out value);

        return value;
    }

    public bool TryGetValueAsInt16(string key, out short value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
                return short.TryParse((string)v, out value);

            if (v is double)
                value = (short)(double)v;
            else if (v is short)
                value = (short)v;
            else
                value = Convert.ToInt16(v);
            return true;
        }

        value = 0;
        return false;
    }

    public ushort GetValueAsUInt16(string key)
    {
        ushort value;

        this.TryGetValueAsUInt16(key, out value);

        return value;
    }

    public bool TryGetValueAsUInt16(string key, out ushort value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
                return ushort.TryParse((string)v, out value);

            if (v is double)
                value = (ushort)(double)v;
            else if (v is ushort)
                value = (ushort)v;
            else
                value = Convert.ToUInt16(v);
            return true;
        }

        value = 0;
        return false;
    }

    public float GetValueAsSingle(string key)
    {
        float value;

        this.TryGetValueAsSingle(key, out value);

        return value;
    }

    public bool TryGetValueAsSingle(string key, out float value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
                return float.TryParse((string)v, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);

            if (v is double)
                value = (float)(double)v;
            else if (v is float)
                value = (float)v;
            else
                value = Convert.ToSingle(v);
            return true;
        }

        value = 0;
        return false;
    }

    public double GetValueAsDouble(string key)
    {
        double value;

        this.TryGetValueAsDouble(key, out value);

        return value;
    }

    public bool TryGetValueAsDouble(string key, out double value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
                return double.TryParse((string)v, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);

            if (v is double)
                value = (double)v;
            else
                value = Convert.ToDouble(v);
            return true;
        }

        value = 0;
        return false;
    }

    public Guid GetValueAsGuid(string key)
    {
        Guid value;

        this.TryGetValueAsGuid(key, out value);

        return value;
    }

    public bool TryGetValueAsGuid(string key, out Guid value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
            {
                value = new Guid((string)v);
            }
            else if (v is Guid)
            {
                value = (Guid)v;
            }
            else
            {
                value = new Guid();
            }
            return true;
        }

        value = new Guid();
        return false;
    }

    public string[] GetValueAsStringArray(string key)
    {
        string[] value;

        this.TryGetValueAsStringArray(key, out value);

        return value;
    }

    public bool TryGetValueAsStringArray(string key, out string[] value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            IList vAsArray = v as IList;

            if (vAsArray != null)
            {
                string[] result = new string[vAsArray.Count];
                vAsArray.CopyTo(result, 0);
                value = result;
                return true;
            }
        }

        value = null;
        return false;
    }

    public JSONPropertyBag[] GetValueAsJSONPropertyBagArray(string key)
    {
        JSONPropertyBag[] value;

        this.TryGetValueAsJSONPropertyBagArray(key, out value);

        return value;
    }

    public bool TryGetValueAsJSONPropertyBagArray(string key, out JSONPropertyBag[] value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            IList vAsArray = v as IList;

            if (vAsArray != null)
            {
                JSONPropertyBag[] result = new JSONPropertyBag[vAsArray.Count];
                vAsArray.CopyTo(result, 0);
                value = result;
                return true;
            }
        }

        value = null;
        return false;
    }

    public T[] GetValueAsArray<T>(string key)
    {
        T[] value;

        this.TryGetValueAsArray<T>(key, out value);

        return value;
    }

    public bool TryGetValueAsArray<T>(string key, out T[] value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            IList vAsArray = v as IList;

            if (vAsArray != null)
            {
                T[] result = new T[vAsArray.Count];
                vAsArray.CopyTo(result, 0);
                value = result;
                return true;
            }
        }
        
        value = null;
        return false;
    }

    public T[] GetValueAsArray<T>(string key, Converter<object, T> Convert)
    {
        T[] value;

        this.TryGetValueAsArray<T>(key, Convert, out value);

        return value;
    }
    public bool TryGetValueAsArray<T>(string key, Converter<object, T> Convert, out T[] value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            IList vAsArray = v as IList;

            if (vAsArray != null)
            {
                T[] result = new T[vAsArray.Count];

                for (int i = 0; i < vAsArray.Count; i++)
                {
                    result[i] = Convert(vAsArray[i]);
                }

                value = result;
                return true;
            }
        }

        value = null;
        return false;
    }

    public T[] GetValueAsEnumArray<T>(string key)
    {
        T[] value;

        this.TryGetValueAsEnumArray<T>(key, out value);

        return value;
    }

    public bool TryGetValueAsEnumArray<T>(string key, out T[] value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            IList vAsArray = v as IList;

            if (vAsArray != null)
            {
                T[] result = new T[vAsArray.Count];
                for (int i = 0; i < vAsArray.Count; i++)
                {
                    result[i] = JSONPropertyBag.InternalConvertToEnum<T>(vAsArray[i]);
                }
                value = result;
                return true;
            }
        }

        value = null;
        return false;
    }

    public byte[] GetValueAsByteArray(string key)
    {
        byte[] value;

        TryGetValueAsByteArray(key, out value);

        return value;
    }

    public bool TryGetValueAsByteArray(string key, out byte[] value)
    {
        DataBuffer buffer = this.GetValue(key) as DataBuffer;

        if (buffer != null)
        {
            value = new byte[buffer.Length];
            buffer.Seek(0, System.IO.SeekOrigin.Begin);
            buffer.Read(value, 0, value.Length);
            return true;
        }

        return this.TryGetValueAsArray<byte>(key, delegate(object v) {
            return (v is byte) ? (byte)v : (byte)JSONPropertyBag.ConvertObjectToNumber(v);
        }, out value);
    }

    public bool[] GetValueAsBooleanArray(string key)
    {
        bool[] value;

        TryGetValueAsBooleanArray(key, out value);

        return value;
    }

    public bool TryGetValueAsBooleanArray(string key, out bool[] value)
    {
        return this.TryGetValueAsArray<bool>(key, out value);
    }

    public int[] GetValueAsInt32Array(string key)
    {
        int[] value;

        TryGetValueAsInt32Array(key, out value);

        return value;
    }

    public bool TryGetValueAsInt32Array(string key, out int[] value)
    {
        return this.TryGetValueAsArray<int>(key, delegate(object v) {
            return (v is int) ? (int)v : (int)JSONPropertyBag.ConvertObjectToNumber(v);
        }, out value);
    }

    public short[] GetValueAsInt16Array(string key)
    {
        short[] value;

        TryGetValueAsInt16Array(key, out value);

        return value;
    }

    public bool TryGetValueAsInt16Array(string key, out short[] value)
    {
        return this.TryGetValueAsArray<short>(key, delegate(object v) {
            return (v is short) ? (short)v : (short)JSONPropertyBag.ConvertObjectToNumber(v);
        }, out value);
    }

    public double[] GetValueAsDoubleArray(string key)
    {
        double[] value;

        TryGetValueAsDoubleArray(key, out value);

        return value;
    }

    public bool TryGetValueAsDoubleArray(string key, out double[] value)
    {
        return this.TryGetValueAsArray<double>(key, delegate(object v) {
            return JSONPropertyBag.ConvertObjectToNumber(v);
        }, out value);
    }

    public float[] GetValueAsSingleArray(string key)
    {
        float[] value;

        TryGetValueAsSingleArray(key, out value);

        return value;
    }

    public bool TryGetValueAsSingleArray(string key, out float[] value)
    {
        return this.TryGetValueAsArray<float>(key, delegate(object v) {
            return (float)JSONPropertyBag.ConvertObjectToNumber(v);
        }, out value);
    }

    private DateTime ParseDateTime(string s)
    {
        return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AssumeUniversal);
    }

    public DateTime GetValueAsDateTime(string key)
    {
        DateTime value;

        TryGetValueAsDateTime(key, out value);

        return value;
    }

    public bool TryGetValueAsDateTime(string key, out DateTime value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
            {
                try
                {
                    value = ParseDateTime((string)v);
                }
                catch (Exception)
                {
                    value = new DateTime();
                }
            }
            else if (v is DateTime)
            {
                value = ((DateTime)v).ToUniversalTime();
            }
            else
            {
                value = new DateTime();
            }
            return true;
        }

        value = new DateTime();
        return false;
    }

    public TimeSpan GetValueAsTimeSpan(string key)
    {
        TimeSpan value;

        TryGetValueAsTimeSpan(key, out value);

        return value;
    }

    public bool TryGetValueAsTimeSpan(string key, out TimeSpan value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v is string)
            {
                try
                {
                    string[] s = ((string)v).TrimStart('-').Split('.');

                    int days = 0;
                    string last = s[s.Length - 1];
                    bool isNoTicks = last.Contains(":");
                    long milliseconds = isNoTicks ? 0 : long.Parse(last);

                    if ((s.Length == 3) || ((s.Length == 2) && isNoTicks))
                    {
                        days = int.Parse(s[0]);
                        s = s[1].Split(':');
                    }
                    else
                    {
                        s = s[0].Split(':');
                    }

                    value = new TimeSpan(days, int.Parse(s[0]), int.Parse(s[1]),
                        int.Parse(s[2])).Add(new TimeSpan(milliseconds));
                    if (((string)v).StartsWith("-"))
                        value = value.Negate();
                }
                catch (Exception)
                {
                    value = new TimeSpan();
                }
            }
            else if (v is TimeSpan)
            {
                value = (TimeSpan)v;
            }
            else
            {
                value = new TimeSpan();
            }
            return true;
        }

        value = new TimeSpan();
        return false;
    }

    public DateTime[] GetValueAsDateTimeArray(string key)
    {
        DateTime[] value;

        TryGetValueAsDateTimeArray(key, out value);

        return value;
    }

    public bool TryGetValueAsDateTimeArray(string key, out DateTime[] value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            IList vAsArray = v as IList;

            if (vAsArray == null)
            {
                value = null;
                return v == null;
            }

            value = new DateTime[vAsArray.Count];

            for (int i = 0; i < vAsArray.Count; i++)
            {
                if (vAsArray[i] is string)
                {
                    value[i] = ParseDateTime((string)vAsArray[i]);
                }
                else if (vAsArray[i] is DateTime)
                {
                    value[i] = ((DateTime)vAsArray[i]).ToUniversalTime();
                }
                else
                {
                    value[i] = new DateTime();
                }
            }
            return true;
        }

        value = null;
        return false;
    }

    public Guid[] GetValueAsGuidArray(string key)
    {
        Guid[] value;

        TryGetValueAsGuidArray(key, out value);

        return value;
    }

    public bool TryGetValueAsGuidArray(string key, out Guid[] value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            IList vAsArray = v as IList;

            if (vAsArray == null)
            {
                value = null;
                return v == null;
            }
            value = new Guid[vAsArray.Count];

            for (int i = 0; i < vAsArray.Count; i++)
            {
                if (vAsArray[i] is string)
                {
                    value[i] = new Guid((string)vAsArray[i]);
                }
                else if (vAsArray[i] is Guid)
                {
                    value[i] = (Guid)vAsArray[i];
                }
                else
                {
                    value[i] = new Guid();
                }
            }
            return true;
        }

        value = null;
        return false;
    }

    public DataBuffer[] GetValueAsDataBufferArray(string key)
    {
        DataBuffer[] value;

        TryGetValueAsDataBufferArray(key, out value);

        return value;
    }

    public bool TryGetValueAsDataBufferArray(string key, out DataBuffer[] value)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            IList vAsArray = v as IList;

            if (vAsArray == null)
            {
                value = null;
                return v == null;
            }
            value = new DataBuffer[vAsArray.Count];

            for (int i = 0; i < vAsArray.Count; i++)
            {
                DataBuffer t = vAsArray[i] as DataBuffer;

                if (t != null)
                {
                    value[i] = new DataBuffer(t);
                }
                else
                {
                    ICollection<byte> byteCol = vAsArray[i] as ICollection<byte>;

                    if (byteCol != null)
                    {
                        value[i] = new DataBuffer(byteCol);
                    }
                    else if (vAsArray[i] is IList)
                    {
                        value[i] = new DataBuffer(Array.ConvertAll(new ArrayList((IList)vAsArray[i]).ToArray(), n => (byte)ConvertObjectToNumber(n)));
                    }
                }
            }
            return true;
        }

        value = null;
        return false;
    }
    
    public T GetValueAsEnum<T>(string key)
    {
        T value;

        this.TryGetValueAsEnum<T>(key, out value);
        
        return value;
    }
    
    public bool TryGetValueAsEnum<T>(string key, out T outVal)
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            outVal = JSONPropertyBag.InternalConvertToEnum<T>(v);
            
            return true;
        }

        outVal = default(T);
        return false;
    }

    static private T InternalConvertToEnum<T>(object v)
    {
        T value;

        if (v is string)
        {
            try
            {
                value = (T)Enum.Parse(typeof(T), (string)v);
            }
            catch (Exception)
            {
                value = default(T);
            }
        }
        else if (v is T)
        {
            value = (T)v;
        }
        else
        {
            int vAsInt;

            if (v is double)
            {
                vAsInt = (int)(double)v;
            }
            else
            {
                vAsInt = Convert.ToInt32(v);
            }

            Object vAsUnderlying = Convert.ChangeType(vAsInt, Enum.GetUnderlyingType(typeof(T)));
            value = (T)Enum.ToObject(typeof(T), vAsUnderlying);
        }
        return value;
    }

    public Nullable<T> GetValueAsNullable<T>(string key, Converter<object, T> Convert) where T : struct
    {
        Nullable<T> value;

        this.TryGetValueAsNullable<T>(key, Convert, out value);

        return value;
    }

    public bool TryGetValueAsNullable<T>(string key, Converter<object, T> Convert, out Nullable<T> value) where T : struct
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v == null)
            {
                value = null;
            }
            else
            {
                value = Convert(v);
            }
            return true;
        }

        value = null;
        return false;
    }

    public Nullable<T> GetValueAsNullableEnum<T>(string key) where T : struct
    {
        Nullable<T> value;

        this.TryGetValueAsNullableEnum<T>(key, out value);

        return value;
    }

    public bool TryGetValueAsNullableEnum<T>(string key, out Nullable<T> value) where T : struct
    {
        object v;

        if (this.TryGetValue(key, out v))
        {
            if (v == null)
            {
                value = null;
            }
            else
            {
                value = JSONPropertyBag.InternalConvertToEnum<T>(v);
            }
            return true;
        }

        value = null;
        return false;
    }

    public Nullable<byte> GetValueAsNullableByte(string key)
    {
        Nullable<byte> value;

        TryGetValueAsNullableByte(key, out value);

        return value;
    }

    public bool TryGetValueAsNullableByte(string key, out Nullable<byte> value)
    {
        return this.TryGetValueAsNullable<byte>(key, delegate(object v) {
            return (v is byte) ? (byte)v : (byte)JSONPropertyBag.ConvertObjectToNumber(v);
        }, out value);
    }

    public Nullable<bool> GetValueAsNullableBoolean(string key)
    {
        Nullable<bool> value;

        TryGetValueAsNullableBoolean(key, out value);

        return value;
    }

    public bool TryGetValueAsNullableBoolean(string key, out Nullable<bool> value)
    {
        return this.TryGetValueAsNullable<bool>(key, delegate(object v) {
            return (bool)v;
        }, out value);
    }

    public Nullable<int> GetValueAsNullableInt32(string key)
    {
        Nullable<int> value;

        TryGetValueAsNullableInt32(key, out value);

        return value;
    }

    public bool TryGetValueAsNullableInt32(string key, out Nullable<int> value)
    {
        return this.TryGetValueAsNullable<int>(key, delegate(object v) {
            return (v is int) ? (int)v : (int)JSONPropertyBag.ConvertObjectToNumber(v);
        }, out value);
    }

    public Nullable<short> GetValueAsNullableInt16(string key)
    {
        Nullable<short> value;

        TryGetValueAsNullableInt16(key, out value);

        return value;
    }

    public bool TryGetValueAsNullableInt16(string key, out Nullable<short> value)
    {
        return this.TryGetValueAsNullable<short>(key, delegate(object v) {
            return (v is short) ? (short)v : (short)JSONPropertyBag.ConvertObjectToNumber(v);
        }, out value);
    }

    public Nullable<Guid> GetValueAsNullableGuid(string key)
    {
        Nullable<Guid> value;

        TryGetValueAsNullableGuid(key, out value);

        return value;
    }

    public bool TryGetValueAsNullableGuid(string key, out Nullable<Guid> value)
    {
        return this.TryGetValueAsNullable<Guid>(key, delegate(object v) {
            return (v is Guid) ? (Guid)v : new Guid((string)v);
        }, out value);
    }

    public T DeserializeTo<T>(T Target)
    {

        Type target_type = Target.GetType();

        FieldInfo[] fis = target_type.GetFields(BindingFlags.Public | BindingFlags.Instance);


        foreach (FieldInfo fi in fis)
        {
            object value;
            if (this.TryGetValue(fi.Name, out value))
            {
                // Decoded JSON numbers are doubles; a field of another number type takes them converted.
                Type field_type = Nullable.GetUnderlyingType(fi.FieldType) ?? fi.FieldType;
                if (value is double && field_type.IsPrimitive)
                    value = Convert.ChangeType(value, field_type);
                fi.SetValue(Target, value);
            }
        }

        return Target;
    }

    static public JSONPropertyBag ConvertFrom(object obj)
    {
        JSONPropertyBag result = new JSONPropertyBag();

        Type obj_type = obj.GetType();

        FieldInfo[] fis = obj_type.GetFields(BindingFlags.Public | BindingFlags.Instance);

        foreach (FieldInfo fi in fis)
        {
            result[fi.Name] = fi.GetValue(obj);
        }

        PropertyInfo[] pis = obj_type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

        foreach (PropertyInfo pi in pis)
        {
            MethodInfo getter = pi.GetGetMethod();
            if (getter != null)
            {
                result[pi.Name] = getter.Invoke(obj, null);
            }
        }

        return result;
    }

    public JSONPropertyBag Clone()
    {
        JSONPropertyBag result = new JSONPropertyBag(m_properties.Count);

        foreach (KeyValuePair<string, object> kvp in m_properties)
        {
            result[kvp.Key] = kvp.Value;
        }

        return result;
    }

    public void SetProperties(IDictionary<string, Object> values)
    {
        foreach (KeyValuePair<string, Object> kvp in values)
        {
            if (kvp.Value == null)
                Remove(kvp.Key);
            else
                this[kvp.Key] = kvp.Value;
        }
    }

    public void SetProperties(JSONPropertyBag values)
    {
        SetProperties(values.m_properties);
    }

    //Copied from SetProperties, just handles internal JSONPropertyBagS too
    public void SetPropertiesWithDepth2(JSONPropertyBag values)
    {
        foreach (KeyValuePair<string, Object> kvp in values)
        {
            if (kvp.Value == null)
                Remove(kvp.Key);
            else
            {
                if (kvp.Value is JSONPropertyBag)
                {
                    JSONPropertyBag tmp_bag = null;

                    if ((tmp_bag = this.GetValue(kvp.Key) as JSONPropertyBag) != null)
                    {
                        tmp_bag.SetProperties(kvp.Value as JSONPropertyBag);
                        continue;
                    }
                }
                this[kvp.Key] = kvp.Value;
            }
        }
    }

    private void CopyPropertiesToDictionary(IDictionary<string, object> dict,
        IEnumerable<string> propertyKeys)
    {
        foreach (string propKey in propertyKeys)
        {
            object value;
            if (TryGetValue(propKey, out value))
            {
                dict.Add(propKey, value);
            }
        }
    }

    public JSONPropertyBag GetProperties()
    {
        return this.Clone();
    }

    public JSONPropertyBag GetProperties(IEnumerable<string> propertyKeys)
    {
        JSONPropertyBag result = new JSONPropertyBag();

        CopyPropertiesToDictionary(result.m_properties, propertyKeys);

        return result;
    }

    public override string ToString()
    {
        return MiniJSON.jsonEncode(m_properties);
    }

    public bool Serialize(char[] outChars, out int length)
    {
        return MiniJSON.jsonEncode(this.m_properties, outChars, out length);
    }

    /** Adds a key/value pair to the dictionary. */
    public void Add(object key, object value)
    {
        string keyStr = key as string;
        if (keyStr == null)
            throw new ArgumentException("key must be a string", "key");

        this[keyStr] = value;
    }

    /** Removes all keys and values from the dictionary. */
    public void Clear()
    {
        m_properties.Clear();
    }

    /** Read-Only property, always false */
    public Boolean IsReadOnly
    {
        get { return false; }
    }

    /** Removes the value associated with the specified key from the dictionary. */
    public void Remove(object key)
    {
        // For compliance with the generic dictionary, no error is thrown if the key is not found
        string keyStr = key as string;
        if (keyStr == null)
            throw new ArgumentException("key must be a string", "key");

        m_properties.Remove(keyStr);
    }

    /** Gets the number of key/value pairs contained in the Dictionary*/
    public Int32 Count
    {
        get { return m_properties.Count; }
    }

    /** Adds a key/value pair to the dictionary. */
    public void Add(String key, Object value)
    {
        if (key == null)
            throw new ArgumentException("key must be a string", "key");

        this[key] = value;
    }

    /** Returns an ICollection<String> of The Dictionaries <String, Object> set of keys */
    public ICollection<String> Keys
    {
        get { return m_properties.Keys; }
    }

    public Boolean Remove(String key)
    {
        if (key == null)
            throw new ArgumentException("key must be a string", "key");

        return m_properties.Remove(key);
    }

    /** Gets an ICollection<Object> of the Dictionaries <String, Object> set of values */
    public ICollection<Object> Values
    {
        get { return m_properties.Values; }
    }

    /** Returns an enumerator over the Dictionaries <String, Object> key/value pairs */
    public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
    {
        return m_properties.GetEnumerator();
    }
#region "JSONPropertyBag implicit converters to and from primitive values"
    
    public static explicit operator JSONPropertyBag(string messageData)
    {
        return String.IsNullOrEmpty(messageData) ? new JSONPropertyBag() : new JSONPropertyBag(messageData);
    }

    public static explicit operator string(JSONPropertyBag bag)
    {
        return MiniJSON.jsonEncode(bag.m_properties);
    }

    public static implicit operator Dictionary<string, object>(JSONPropertyBag bag)
    {
        return bag.m_properties;
    }
#endregion
}
}
