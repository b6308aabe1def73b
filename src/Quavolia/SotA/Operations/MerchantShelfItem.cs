/*
 * Holds one merchant shelf entry and serializes it as a comma-joined string of its five fields, in
 * the same order MerchantShelfItemExt parses them back.
 */
using System;
using Quavolia.Common.Network;


namespace Quavolia.SotA.Operations
{
	public struct MerchantShelfItem : IJSONSerializeHelper
	{
		public string Archetype;
		public int PurchasePrice;
		public int RefundPrice;

		public int Quantity;
		public int HitPoints;

		object IJSONSerializeHelper.CreateJSONSerializableObject()
		{
			return String.Format("{0},{1},{2},{3},{4}", Archetype, PurchasePrice, RefundPrice, Quantity, HitPoints);
		}
	}
}
