/*
 * Short keys for a social list entry: user id, first and last name, status, online flag, guild,
 * acknowledgement status and presence.
 */
namespace Quavolia.SotA.Operations
{
  internal static class SocialListParameter
  {
    public const string UserId = "uid";
    public const string FirstName = "fn";
    public const string LastName = "ln";
    public const string Status = "st";
    public const string Online = "ol";
    public const string Guild = "gu";
    public const string AckStatus = "ack";
    public const string Presence = "pse";
  }
}
