/*
 * Short property keys for a deck's fields, plus the identifier of the default deck.
 */
namespace Quavolia.SotA.Operations
{
  /// <summary>
  /// Each key must stay distinct within one deck object, or two fields would land on the same JSON
  /// property.
  /// </summary>
  internal static class DeckParameter
  {
    // Parameters: {PropertyName:DeckName}
    public const string kNamePropertyKey = "n";

    // Parameters: {PropertyName:DeckCards}
    public const string kCardsPropertyKey = "c";

    // Parameters: {PropertyName:DeckLockedCards}
    public const string kLockedCardsPropertyKey = "l";

    // Parameters: {PropertyName:DeckEquipment}
    public const string kEquipmentPropertyKey = "e";

    // Parameters: {PropertyName:DeckHandSize}
    public const string kHandSizePropertyKey = "h";

    // Parameters: {PropertyName:DrawSpeed}
    public const string kDrawSpeedPropertyKey = "dr";

    // Parameters: {PropertyName:DiscardSpeed}
    public const string kDiscardSpeedPropertyKey = "di";

    // Parameters: {PropertyName:UseOnlyLockedCardsOption}
    public const string kUseOnlyLockedCardsOptionPropertyKey = "o";

    // Parameters: {PropertyName:UseMaxHandSize}
    public const string kUseMaxHandSizePropertyKey = "m";
  }

  internal static class DefaultDeckIdentifier
  {
    /// <summary>
    /// The fixed id "def" identifies the default deck.
    /// </summary>
    public const string DefaultDeckId = "def";
  }
}
