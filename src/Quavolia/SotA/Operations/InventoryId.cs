/*
 * Wraps a string identifier and can mint new 24-character lowercase hex ids. The static
 * constructor builds Empty, seeds the counter randomly, derives a machine value and writes it into
 * a shared template. GenerateNewId copies that template and adds the current Unix time and the
 * next counter value. Equality, hashing and string conversion all go through Id, which treats a
 * default instance as Empty.
 */
namespace Quavolia.SotA.Operations
{
	using System;
	using System.Net.NetworkInformation;
	using System.Text;
	using System.Threading;

	public struct InventoryId
	{
		private readonly static DateTime _UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private readonly static StringBuilder _Builder;
		private readonly static uint _MachineId;
		private static int _Counter;

		public static InventoryId Empty;

		private string _Id;

		#region Constructor

		public InventoryId(string Id)
		{
			_Id = Id;
		}

		/// <summary>
		/// Order matters here: CreateBuilder reads _MachineId, so _MachineId must be computed
		/// first.
		/// </summary>
		static InventoryId()
		{
			var builder = new StringBuilder(24);
			builder.Append('0', 24);
			Empty = new InventoryId(builder.ToString());

			_Counter = new Random().Next();
			_MachineId = GetMachineId();
			_Builder = CreateBuilder();
		}

		#endregion

		#region Helpers

		private static uint DateTimeToUnixTimestamp(DateTime dateTime)
		{
			return (uint)(dateTime - _UnixEpoch).TotalSeconds;
		}

		private static uint GetMachineId()
		{
			try
			{
				foreach(var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
				{
					if(networkInterface.OperationalStatus == OperationalStatus.Up)
					{
						// Hashes the text of the first up interface's physical address.
						// Exceptions, or finding no interface that is up, fall through to hashing
						// an empty string.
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
		/// Writes one byte as two lowercase hex chars at index and index+1; for example, 0xA7
		/// becomes 'a' then '7'.
		/// </summary>
		private static void InsertByteToBuffer(StringBuilder builder, int index, byte b)
		{
			int hi = b >> 4;
			int lo = b & 0xF;

			char hiC = (char)(hi > 9 ? 'a' + (hi - 10) : '0' + hi);
			char loC = (char)(lo > 9 ? 'a' + (lo - 10) : '0' + lo);

			builder[index] = hiC;
			builder[index + 1] = loC;
		}

		private static StringBuilder CreateBuilder()
		{
			var builder = new StringBuilder(24);
			// Setting Length pads the builder with '\0'. Positions 0-7 and 16-23 stay unset here
			// and are filled on each call.
			builder.Length = 24;
			
			InsertByteToBuffer(builder, 8, (byte)(_MachineId >> 24));
			InsertByteToBuffer(builder, 10, (byte)(_MachineId >> 16));
			InsertByteToBuffer(builder, 12, (byte)(_MachineId >> 8));
			InsertByteToBuffer(builder, 14, (byte)(_MachineId));
			
			return builder;
		}
		
		public static InventoryId GenerateNewId()
		{
			// Concurrent callers never share a buffer, because the shared _Builder is only read
			// here.
			var id = new StringBuilder(_Builder.ToString());
			uint unixTime = DateTimeToUnixTimestamp(DateTime.UtcNow);
			
			// Pack binary data to this call's own copy of the builder
			InsertByteToBuffer(id, 0, (byte)(unixTime >> 24));
			InsertByteToBuffer(id, 2, (byte)(unixTime >> 16));
			InsertByteToBuffer(id, 4, (byte)(unixTime >> 8));
			InsertByteToBuffer(id, 6, (byte)(unixTime));
			
			// Interlocked keeps increments unique across threads. Past int.MaxValue the counter
			// wraps, and the uint cast keeps the bits, so the hex field simply rolls over.
			uint counter = (uint)Interlocked.Increment(ref _Counter);
			InsertByteToBuffer(id, 16, (byte)(counter >> 24));
			InsertByteToBuffer(id, 18, (byte)(counter >> 16));
			InsertByteToBuffer(id, 20, (byte)(counter >> 8));
			InsertByteToBuffer(id, 22, (byte)(counter));
			
			return new InventoryId(id.ToString());
		}


		#endregion

		public string Id
		{
			// A default-constructed struct has a null _Id, so it reads and compares as Empty.
			get { return _Id ?? Empty._Id; }
		}

		public override string ToString()
		{
			return Id;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is InventoryId))
				return false;
			var rhs = (InventoryId)obj;
			return Id == rhs.Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		#region Operators

		public static implicit operator string(InventoryId lhs)
		{
			return lhs.Id;
		}

        public static bool operator ==(InventoryId lhs, InventoryId rhs)
        {
            return lhs.Id == rhs.Id;
        }
        
        public static bool operator !=(InventoryId lhs, InventoryId rhs)
        {
            return lhs.Id != rhs.Id;
        }
        
		#endregion
	}
}
