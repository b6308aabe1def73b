/*
 * Reads MerchantShelfItem values from a JSONPropertyBag, where each item is stored as the
 * five-field comma string that MerchantShelfItem writes when serialized. A single value is fetched
 * as a string and handed to the shared parser. Arrays go through the bag's generic array readers
 * with a converter that calls the same parser. The Get forms ignore the success flag.
 */
using System;
using Quavolia.SotA.Operations;

namespace Quavolia.Common.Network
{
	public static class MerchantShelfItemExt
	{
		static System.Converter<object, MerchantShelfItem> _MerchantShelfItemFromString =
			(object obj) => { return GetMerchantShelfItemFromString((string)obj); };

		public static bool TryGetValueAsMerchantShelfItem(this JSONPropertyBag Owner, string key,
		                                           out MerchantShelfItem value)
		{
			string strVal;
			if(!Owner.TryGetValueAsString(key, out strVal))
			{
				value = new MerchantShelfItem();
				return false;
			}

			return TryGetMerchantShelfItemFromString(out value, strVal);
		}

		private static bool TryGetMerchantShelfItemFromString(out MerchantShelfItem value, string val)
		{
			string[] tokens = val.Split(new char[] { ',' });
			// Fields are, in order, archetype, purchase price, refund price, quantity and hit
			// points. For example, "Sword,100,40,2,75" fills all five, while an archetype
			// containing a comma gives six tokens and fails.
			if(tokens.Length != 5)
			{
				value = new MerchantShelfItem();
				return false;
			}
			value.Archetype = tokens[0];
			// Every numeric failure resets the whole value, so a half-filled item with the
			// archetype already set never reaches the caller.
			if(!Int32.TryParse(tokens[1], out value.PurchasePrice))
			{
				value = new MerchantShelfItem();
				return false;
			}
			if(!Int32.TryParse(tokens[2], out value.RefundPrice))
			{
				value = new MerchantShelfItem();
				return false;
			}
			if(!Int32.TryParse(tokens[3], out value.Quantity))
			{
				value = new MerchantShelfItem();
				return false;
			}
			if(!Int32.TryParse(tokens[4], out value.HitPoints))
			{
				value = new MerchantShelfItem();
				return false;
			}
			return true;
		}

		private static MerchantShelfItem GetMerchantShelfItemFromString(string val)
		{
			MerchantShelfItem value;
			TryGetMerchantShelfItemFromString(out value, val);
			return value;
		}

		public static bool TryGetValueAsMerchantShelfItemArray(this JSONPropertyBag Owner, string key,
		                                               out MerchantShelfItem[] value)
		{
			return Owner.TryGetValueAsArray<MerchantShelfItem>(key, 
			                                                _MerchantShelfItemFromString, out value);
		}

		public static MerchantShelfItem[] GetValueAsMerchantShelfItemArray(this JSONPropertyBag Owner, string key)
		{
			return Owner.GetValueAsArray<MerchantShelfItem>(key, _MerchantShelfItemFromString);
		}

		public static MerchantShelfItem GetValueAsMerchantShelfItem(this JSONPropertyBag Owner, string key)
		{
			MerchantShelfItem value;
			TryGetValueAsMerchantShelfItem(Owner, key, out value);
			return value;
		}

	}
}
