/*
 * Defines MongoObjectId, a string-backed 24-character hex identifier, plus JSONPropertyBag
 * extension readers for it. New ids start from one shared template that holds a hashed machine
 * value at hex positions 8-15. Each GenerateNewId call copies that template and fills in the
 * big-endian Unix seconds at 0-7 and a thread-safe counter at 16-23. Equality and hashing compare
 * only Id, which reads a default instance as Empty. The readers accept stored strings or
 * ready-made ids and offer single, nullable, array and nullable-array forms. Their Get variants
 * discard the Try result.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using Quavolia.Common;

namespace ShroudDatabase
{
	/// <summary>
	/// Serializable 12-byte database ID for objects.
	/// Corresponds exactly to MongoDB's BSON ObjectId see http://www.mongodb.org/display/DOCS/Object+IDs
	/// Serialized to a 24-digit hex string.
	/// </summary>
	public struct MongoObjectId
	{
		static readonly DateTime _UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		
		static readonly StringBuilder _Builder;
		static readonly uint _MachineId;
		static int _Counter;

		public static MongoObjectId Empty;
		
		string _Id;

		#region Constructor

		public MongoObjectId(string Id)
		{
			_Id = Id;
		}

		/// <summary>
		/// Field initializers such as _UnixEpoch run before this body. Inside it, _MachineId must
		/// be set before CreateBuilder, which reads it.
		/// </summary>
		static MongoObjectId()
		{
			var builder = new StringBuilder(24);
			builder.Append('0', 24);
			Empty = new MongoObjectId(builder.ToString());

			_Counter = new Random().Next();
			_MachineId = GetMachineId();
			_Builder = CreateBuilder();
		}

		#endregion

		#region Helpers

		static uint DateTimeToUnixTimestamp(DateTime dateTime)
		{
			// Gives whole seconds since 1970 UTC; the cast truncates any fraction.
			return (uint)(dateTime - _UnixEpoch).TotalSeconds;
		}

		static uint GetMachineId()
		{
			try
			{
				foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (networkInterface.OperationalStatus == OperationalStatus.Up)
					{
						// Uses the first interface reported as up and hashes its address text. Any
						// exception is swallowed, and control falls through to the fallback below.
						return (uint)networkInterface.GetPhysicalAddress().ToString().GetHashCode();
					}
				}
			}
			catch(Exception)
			{
			}

			return (uint)string.Empty.GetHashCode();
		}

		/// <summary>
		/// Example: byte 0x3C has hi 3, giving '3', and lo 12, giving 'a'+2 = 'c', so "3c" lands at
		/// index and index+1.
		/// </summary>
		static void InsertByteToBuffer(StringBuilder builder, int index, byte b)
		{
			int hi = b >> 4;
			int lo = b & 0xF;
			
			char hiC = (char)(hi > 9 ? 'a' + (hi - 10) : '0' + hi);
			char loC = (char)(lo > 9 ? 'a' + (lo - 10) : '0' + lo);
			
			builder[index] = hiC;
			builder[index + 1] = loC;
		}
		
		static StringBuilder CreateBuilder()
		{
			var builder = new StringBuilder(24);
			// A length of 24 pads the builder with '\0', so the timestamp and counter slots hold
			// nulls until GenerateNewId overwrites them.
			builder.Length = 24;
			
			// Pack machine id to builder
			InsertByteToBuffer(builder, 8, (byte)(_MachineId >> 24));
			InsertByteToBuffer(builder, 10, (byte)(_MachineId >> 16));
			InsertByteToBuffer(builder, 12, (byte)(_MachineId >> 8));
			InsertByteToBuffer(builder, 14, (byte)(_MachineId));
			
			return builder;
		}
		
		public static MongoObjectId GenerateNewId()
		{
			// Each call builds its ids in a fresh copy and only reads _Builder, so threads never
			// write into a shared buffer.
			var id = new StringBuilder(_Builder.ToString());
			uint unixTime = DateTimeToUnixTimestamp(DateTime.UtcNow);
			
			// Pack binary data to this call's own copy of the builder
			InsertByteToBuffer(id, 0, (byte)(unixTime >> 24));
			InsertByteToBuffer(id, 2, (byte)(unixTime >> 16));
			InsertByteToBuffer(id, 4, (byte)(unixTime >> 8));
			InsertByteToBuffer(id, 6, (byte)(unixTime));
			
			// Starting from a random seed, each call gets the next 32-bit value. Past int.MaxValue
			// the counter wraps, and the uint cast keeps the bits.
			uint counter = (uint)Interlocked.Increment(ref _Counter);
			InsertByteToBuffer(id, 16, (byte)(counter >> 24));
			InsertByteToBuffer(id, 18, (byte)(counter >> 16));
			InsertByteToBuffer(id, 20, (byte)(counter >> 8));
			InsertByteToBuffer(id, 22, (byte)(counter));
			
			return new MongoObjectId(id.ToString());
		}


		#endregion

		public string Id
		{
			// A null _Id comes from default(MongoObjectId) or new MongoObjectId(null). Both read
			// as Empty's Id and therefore compare equal to Empty.
			get { return _Id ?? Empty._Id; }
		}

		public override string ToString()
		{
			return Id;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is MongoObjectId))
				return false;
			var rhs = (MongoObjectId)obj;
			return Id == rhs.Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		#region Operators

        public static bool operator == (MongoObjectId lhs, MongoObjectId rhs)
        {
            return lhs.Id == rhs.Id;
        }
        
        public static bool operator != (MongoObjectId lhs, MongoObjectId rhs)
        {
            return lhs.Id != rhs.Id;
        }
        
		#endregion
    }
}

namespace Quavolia.Common.Network
{
	using ShroudDatabase;

	public static class MongoObjectIdExt
	{
		/// <summary>
		/// This converter is passed to the bag's nullable reader. A value that is neither a
		/// MongoObjectId nor a string fails the string cast.
		/// </summary>
		static System.Converter<object, MongoObjectId> _MongoObjectIdFromObject =
			(object v) => { return (v is MongoObjectId) ? (MongoObjectId)v : new MongoObjectId((string)v); };

		public static bool TryGetValueAsNullableMongoObjectId(this JSONPropertyBag Owner, string key, out MongoObjectId? ObjectId)
		{
			return Owner.TryGetValueAsNullable(key, _MongoObjectIdFromObject, out ObjectId);
		}

		public static MongoObjectId? GetValueAsNullableMongoObjectId(this JSONPropertyBag Owner, string key)
		{
			MongoObjectId? retVal;
			TryGetValueAsNullableMongoObjectId(Owner, key, out retVal);
			return retVal;
		}
		public static MongoObjectId?[] GetValueAsNullableMongoObjectIdArray(this JSONPropertyBag Owner, string key)
		{
			MongoObjectId?[] retVal;
			TryGetValueAsNullableMongoObjectIdArray(Owner, key, out retVal);
			return retVal;
		}

		public static bool TryGetValueAsNullableMongoObjectIdArray(this JSONPropertyBag Owner, string key, out MongoObjectId?[] value)
		{
			object objVal;
			// A present key whose value is not a list yields a null array and still returns true.
			if (Owner.TryGetValue(key, out objVal))
			{
				var objList = objVal as System.Collections.IList;
				if (objList == null)
				{
					value = null;
					return true;
				}

				value = new MongoObjectId?[objList.Count];
				for (int i = 0; i < objList.Count; ++i )
				{
					// Unlike the non-nullable array reader, null and unrecognized elements stay
					// null here instead of becoming default ids.
					if (objList[i] == null)
						value[i] = null;
					else if (objList[i] is string)
						value[i] = new MongoObjectId((string)objList[i]);
					else if (objList[i] is MongoObjectId)
						value[i] = (MongoObjectId)objList[i];
					else if (objList[i] is MongoObjectId?)
						value[i] = (MongoObjectId?)objList[i];
					else
						value[i] = null;
				}

				return true;
			}

			value = null;
			return false;
		}

		public static MongoObjectId GetValueAsMongoObjectId(this JSONPropertyBag Owner, string key)
		{
			MongoObjectId retVal;
			TryGetValueAsMongoObjectId(Owner, key, out retVal);
			return retVal;
		}

		
		public static bool TryGetValueAsMongoObjectId(this JSONPropertyBag Owner, string key,
		                                        	out MongoObjectId value)
		{
			object objVal;
			// Returns true whenever the key exists. A value of another type still yields a default
			// id, which reads as Empty.
			if(Owner.TryGetValue(key, out objVal))
			{
				if(objVal is string)
				{
					value = new MongoObjectId((string)objVal);
				}
				else if(objVal is MongoObjectId)
				{
					value = (MongoObjectId)objVal;
				}
				else
				{
					value = new MongoObjectId();
				}
				return true;
			}

			value = new MongoObjectId();
			return false;
		}

		public static MongoObjectId[] GetValueAsMongoObjectIdArray(this JSONPropertyBag Owner, string key)
		{
			MongoObjectId[] result;
			TryGetValueAsMongoObjectIdArray(Owner, key, out result);
			return result;
		}
		
		
		public static bool TryGetValueAsMongoObjectIdArray(this JSONPropertyBag Owner, string key,
		                                           out MongoObjectId[] value)
		{
			object objVal;
			if(Owner.TryGetValue(key, out objVal))
			{
				// A value that is not a list, or is null, gives a null array and true, so callers
				// must check for null even on success.
				var objList = objVal as System.Collections.IList;
				if(objList == null)
				{
					value = null;
					return true;
				}
				value = new MongoObjectId[objList.Count];
				for(int i = 0; i < objList.Count; i++)
				{
					if(objList[i] is string)
					{
						value[i] = new MongoObjectId((string)(objList[i]));
					}
					else if(objList[i] is MongoObjectId)
					{
						value[i] = (MongoObjectId)(objList[i]);
					}
					else 
					{
						value[i] = new MongoObjectId();
					}
				}
				return true;
			}
			
			value = null;
			return false;
		}
	}
}
