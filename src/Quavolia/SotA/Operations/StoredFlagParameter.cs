/*
 * Short keys for a stored flag record: NPC name, flag, value, time and journal-entry marker.
 */
namespace Quavolia.SotA.Operations
{
  internal static class StoredFlagParameter
  {
    public const string kNPCNameKey = "n";
    public const string kFlagKey = "f";
    public const string kFlagValKey = "v";
    public const string kTimeKey = "t";
    public const string kIsJournalEntryKey = "i";
  }
}
