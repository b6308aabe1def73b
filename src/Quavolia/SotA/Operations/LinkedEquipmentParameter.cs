/*
 * JSON keys for a linked equipment entry: its item id and its archetype asset name.
 */
namespace Quavolia.SotA.Operations
{
  internal static class LinkedEquipmentParameter
  {
    // Parameters: {"i":ItemId, "a":ArchetypeAssetName}
    public const string kItemIdKey = "i";
    public const string kArchetypeAssetNameKey = "a";
  }
}
