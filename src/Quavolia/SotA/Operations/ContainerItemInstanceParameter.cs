/*
 * Holds short key strings for container item instance parameters as public static fields, which
 * stay assignable at runtime because none is readonly.
 */
namespace Quavolia.SotA.Operations
{
	internal static class ContainerItemInstanceParameter
	{
		public static string InventoryItemInstance = "in";
		public static string PlacedItem = "pi";
		public static string X = "X";
		public static string Y = "Y";
		public static string Depth = "Z";
		public static string Slot = "S";
		public static string AutoArrange = "aa";
	}
}
