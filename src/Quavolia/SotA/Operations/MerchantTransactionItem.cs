/*
 * Holds one merchant transaction line and serializes it to the six-field comma string that
 * MerchantTransactionItemExt parses. An Empty source bag is written as an empty field, the type as
 * its integer, and the flag as "true" or empty.
 */
using System;
using ShroudDatabase;
using Quavolia.Common.Network;

namespace Quavolia.SotA.Operations
{
	public struct MerchantTransactionItem : IJSONSerializeHelper
	{
		public InventoryId ItemId;
		public int Price;
		public int Quantity;

		public MongoObjectId SourceBagId;
		public MerchantTransactionType TransactionType;
		public bool DestroyRefundedItem;

		object IJSONSerializeHelper.CreateJSONSerializableObject()
		{
			return String.Format("{0},{1},{2},{3},{4},{5}", 
			                     ItemId, Price, Quantity,
			                     (SourceBagId != MongoObjectId.Empty) ? SourceBagId.ToString() : String.Empty,
			                     (int)TransactionType, DestroyRefundedItem ? "true" : String.Empty);
		}
	}
}
