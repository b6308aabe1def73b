namespace Quavolia.SotA.Operations
{
  /// <summary>
  /// Slots run 0 to 7. Indices 0 to 5 are visible, with 0 being the fixed main backpack; 6 is
  /// equipment and 7 is crafting. EquipmentSlot equals VisibleInventorySlots, so the visible slots
  /// are exactly those below it.
  /// </summary>
  internal static class PlayerInventoryParameter
  {
    // Constant defining total number of inventory slots in the player's total inventory
    public const int MaxInventorySlots = 8;

    // Inventory slot number to which the player's equipment is assigned
    public const int EquipmentSlot = 6;

    // Inventory slot number to which the player's crafting is assigned 
    public const int CraftingSlot = 7;

    // Constant defining the visible inventory slots shown in the backpack UI
    public const int VisibleInventorySlots = 6;

    // Constant defining the index of the main backpack item that cannot be moved.
    public const int MainBackpackSlot = 0;

  }
}
