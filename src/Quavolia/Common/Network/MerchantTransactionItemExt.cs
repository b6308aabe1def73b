/*
 * Reads MerchantTransactionItem values from a JSONPropertyBag, where each one is stored as the
 * six-field comma string that MerchantTransactionItem writes. Single values and array elements
 * both pass through one parser. The parser returns a default item and false on a wrong token count
 * or an unparsable number, and the Get forms drop that flag.
 */
using System;
using ShroudDatabase;
using Quavolia.SotA.Operations;

namespace Quavolia.Common.Network
{
	public static class MerchantTransactionItemExt
	{
		static System.Converter<object, MerchantTransactionItem> _MerchantTransactionItemFromString =
			(object obj) => { return GetMerchantTransactionItemFromString((string)obj); };

		public static bool TryGetValueAsMerchantTransactionItem(this JSONPropertyBag Owner, string key,
		                                           out MerchantTransactionItem value)
		{
			string strVal;
			if(!Owner.TryGetValueAsString(key, out strVal))
			{
				value = new MerchantTransactionItem();
				return false;
			}

			return TryGetMerchantTransactionItemFromString(out value, strVal);
		}

		private static bool TryGetMerchantTransactionItemFromString(out MerchantTransactionItem value, string val)
		{
			string[] tokens = val.Split(new char[] { ',' });
			// The order is item id, price, quantity, source bag id, transaction type and destroy
			// flag. For example, "abc,10,2,,1,true" gives no source bag and a set destroy flag.
			if(tokens.Length != 6)
			{
				value = new MerchantTransactionItem();
				return false;
			}
			value.ItemId = new InventoryId(tokens[0]);
			if(!Int32.TryParse(tokens[1], out value.Price))
			{
				value = new MerchantTransactionItem();
				return false;
			}
			if(!Int32.TryParse(tokens[2], out value.Quantity))
			{
				value = new MerchantTransactionItem();
				return false;
			}
			// An empty token maps to MongoObjectId.Empty, which matches how the writer emits Empty
			// as an empty field.
			value.SourceBagId = !string.IsNullOrEmpty(tokens[3]) ? new MongoObjectId(tokens[3]) : MongoObjectId.Empty;
			int type = 0;
			if(!Int32.TryParse(tokens[4], out type))
			{
				value = new MerchantTransactionItem();
				return false;
			}
			// The integer is cast as is, without checking that it names a defined
			// MerchantTransactionType member.
			value.TransactionType = (MerchantTransactionType)type;
			// Empty text means false. Any other text goes to Boolean.Parse, which throws
			// FormatException for anything but true or false (ignoring case) rather than making
			// this Try method return false.
			value.DestroyRefundedItem = !string.IsNullOrEmpty(tokens[5]) ? Boolean.Parse(tokens[5]) : false;
			return true;
		}

		private static MerchantTransactionItem GetMerchantTransactionItemFromString(string val)
		{
			MerchantTransactionItem value;
			TryGetMerchantTransactionItemFromString(out value, val);
			return value;
		}

		public static bool TryGetValueAsMerchantTransactionItemArray(this JSONPropertyBag Owner, string key,
		                                               out MerchantTransactionItem[] value)
		{
			return Owner.TryGetValueAsArray<MerchantTransactionItem>(key, _MerchantTransactionItemFromString, out value);
		}

		public static MerchantTransactionItem[] GetValueAsMerchantTransactionItemArray(this JSONPropertyBag Owner, string key)
		{
			return Owner.GetValueAsArray<MerchantTransactionItem>(key, _MerchantTransactionItemFromString);
		}

		public static MerchantTransactionItem GetValueAsMerchantTransactionItem(this JSONPropertyBag Owner, string key)
		{
			MerchantTransactionItem value;
			TryGetValueAsMerchantTransactionItem(Owner, key, out value);
			return value;
		}

	}
}
