namespace Quavolia.SotA.Operations
{
  /// <summary>
  /// Explicit values 0 to 3.
  /// </summary>
  public enum TradeRequestAnswer
  {
    Ok = 0,
    Declined = 1,
    InCombat = 2,
    AlreadyInATradeWithSomeoneElse = 3,
  }
}
