namespace Quavolia.SotA.Operations
{
  internal static class PlotStateParameter
  {
    public const string HouseName = "hn";   // House being updated
    public const string OwningCharacterName = "ocn";  // Owner if house has been claimed
    /// <summary>
    /// Carries a PlotAccessPermissions value: Public 0, Restricted 1, Private 2.
    /// </summary>
    public const string AccessPermissions = "ap";   // Who can enter the house, see NetworkManager.PlotState::PlotAccessPermissions or ShroudDatabase::PlotAccessPermissions
    /// <summary>
    /// Bits combine; for example, an item that glows and respawns is 0x01 | 0x04 = 0x05. Bits 0x01
    /// to 0x08 apply to items, and 0x10 applies to doors.
    /// </summary>
    public const string Options = "op";     /* 
                                * 0x01 - Item - glows when collectible
                                * 0x02 - Item - permanently invisible when collected 
                                * 0x04 - Item - respawns when collected
                                * 0x08 - Item - is touchable
                                * 0x10 - Door - is locked
                              */
  }
}
