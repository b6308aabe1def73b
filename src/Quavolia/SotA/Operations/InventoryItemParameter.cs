/*
 * Short JSON keys for an inventory item's hit points, quantity, archetype, bag, crafter, flags and
 * instance effects.
 */
namespace Quavolia.SotA.Operations
{
  internal static class InventoryItemParameter
  {
    public const string HitPoints = "hp";
    public const string Quantity = "qn";
    public const string ArchetypeName = "an";
    public const string BagId = "bag";
    public const string CraftedBy = "cb";
	public const string ItemFlags = "f";
    public const string ItemInstanceEffects = "if";
  }
}
