/*
 * Extension readers that pull InventoryId values (single, nullable or array) out of a
 * JSONPropertyBag. Stored entries may be raw id strings or already-built InventoryId values, and
 * both are accepted. Any other type becomes a default InventoryId. Each Get form calls its Try
 * form and discards the flag, so a missing key gives a default id, or null for arrays.
 */
using Quavolia.SotA.Operations;


namespace Quavolia.Common.Network
{
	public static class InventoryIdExt
	{
		/// <summary>
		/// Only the nullable readers use this converter, and a value that is neither an InventoryId
		/// nor a string fails the string cast.
		/// </summary>
		static System.Converter<object, InventoryId> _InventoryIdFromObject =
			(object v) => { return (v is InventoryId) ? (InventoryId)v : new InventoryId((string)v); };

		public static bool TryGetValueAsNullableInventoryId(this JSONPropertyBag Owner, string key, out InventoryId? ObjectId)
		{
			return Owner.TryGetValueAsNullable(key, _InventoryIdFromObject, out ObjectId);
		}

		public static InventoryId? GetValueAsNullableInventoryId(this JSONPropertyBag Owner, string key)
		{
			InventoryId? retVal;
			TryGetValueAsNullableInventoryId(Owner, key, out retVal);
			return retVal;
		}

		public static InventoryId GetValueAsInventoryId(this JSONPropertyBag Owner, string key)
		{
			InventoryId retVal;
			TryGetValueAsInventoryId(Owner, key, out retVal);
			return retVal;
		}

		public static bool TryGetValueAsInventoryId(this JSONPropertyBag Owner, string key,
		                                        	out InventoryId value)
		{
			object objVal;
			// A present key returns true even when its value has an unexpected type; only a
			// missing key returns false.
			if(Owner.TryGetValue(key, out objVal))
			{
				if(objVal is string)
				{
					value = new InventoryId((string)objVal);
				}
				else if(objVal is InventoryId)
				{
					value = (InventoryId)objVal;
				}
				else
				{
					value = new InventoryId();
				}
				return true;
			}

			value = new InventoryId();
			return false;
		}

		public static InventoryId[] GetValueAsInventoryIdArray(this JSONPropertyBag Owner, string key)
		{
			InventoryId[] result;
			TryGetValueAsInventoryIdArray(Owner, key, out result);
			return result;
		}


		public static bool TryGetValueAsInventoryIdArray(this JSONPropertyBag Owner, string key,
		                                           out InventoryId[] value)
		{
			object objVal;
			if(Owner.TryGetValue(key, out objVal))
			{
				// A present key whose value is not a list, including a null value, gives a null
				// array but still returns true, so callers must null-check even on success.
				System.Collections.IList objList = objVal as System.Collections.IList;
				if(objList == null)
				{
					value = null;
					return true;
				}
				value = new InventoryId[objList.Count];
				for(int i = 0; i < objList.Count; i++)
				{
					if(objList[i] is string)
					{
						value[i] = new InventoryId((string)(objList[i]));
					}
					else if(objList[i] is InventoryId)
					{
						value[i] = (InventoryId)(objList[i]);
					}
					else
					{
						value[i] = new InventoryId();
					}
				}
				return true;
			}

			value = null;
			return false;
		}

	}
}
