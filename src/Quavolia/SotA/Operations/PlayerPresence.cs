/*
 * Prefixes for single-player and private room owners, plus the room-properties key for presence
 * data.
 */
namespace Quavolia.SotA.Operations
{
  internal static class RoomOwnerPrefix
  {
    public const string kSinglePlayerOnline = "SPO:";
    public const string kPrivate = "Private:";
  }

  internal static class PresenceParameter
  {
    public const string RoomProperties = "rprp";
  }
}
