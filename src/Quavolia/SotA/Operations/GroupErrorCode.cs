/*
 * Result codes for group and guild requests. Zero is success, and each other value names one
 * failure, up to 14 for too many guild invitations.
 */
namespace Quavolia.SotA.Operations
{
  public enum GroupErrorCode
  {
    Ok = 0,
    NameNotFound = 1,
    PlayerIsNotOnline = 2,
    PlayerHasBlockedRequest = 3,
    InvalidOperation = 4,
    InternalServerError = 5,
    PriviledgedOperation = 6,
    PlayerIsBusy = 7,
    PlayerIsNotInThisInstance = 8,
    NameAlreadyExists = 9,
    NameNotAllowed = 10,
    PlayerNotInGuild = 11,
    PlayerAlreadyInGuild = 12,
    PlayerAlreadyInvited = 13,
    MaxGuildInvitationsExceeded = 14
  }
}
