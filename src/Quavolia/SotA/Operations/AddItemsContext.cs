/*
 * Records where an item grant came from, plus the extra-parameter key that carries a quest id.
 */
namespace Quavolia.SotA.Operations
{
  public enum AddItemsContext
  {
    None,
    DevConsole,
    QuestReward,
    Test,
    WorldItem
  }

  internal static class AddItemsExtraContextParameter
  {
    // Parameters: { QuestId = #id# }
    public const string QuestId = "qid";
  }
}
