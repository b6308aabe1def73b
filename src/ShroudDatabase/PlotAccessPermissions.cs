namespace ShroudDatabase
{
  // Keep in sync with PlotState enums in the TeamOneServer/src/app/NetworkManager/NetworkProtocol.hpp
  
  /// <summary>
  /// Indicates who can enter the house 
  /// </summary> 
  public enum PlotAccessPermissions
  {
    /// <summary>
    /// Restricted and Private are implicitly 1 and 2; the server enum must use the same numbers.
    /// </summary>
    Public = 0,
    Restricted,
    Private,
  }
}
