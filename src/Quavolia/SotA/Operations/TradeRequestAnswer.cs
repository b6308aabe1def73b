namespace Quavolia.SotA.Operations
{
  /// <summary>
  /// Explicit values 0 to 3, despite the file name.
  /// </summary>
  public enum TradeRequestAnswer
  {
    Ok = 0,
    Declined = 1,
    InCombat = 2,
    AlreadyInATradeWithSomeoneElse = 3,
  }
}
