/*
 * Possible replies to a duel request: accepted, declined, or already dueling someone else.
 */
namespace Quavolia.SotA.Operations
{
  public enum DuelRequestAnswer
  {
    Ok,
    Declined,
    AlreadyInADuelWithSomeoneElse
  }
}
