/*
 * Reply to a guild invitation: Ok is zero and Declined is one.
 */
namespace Quavolia.SotA.Operations
{   public enum GuildInvitationAnswer
    {
        Ok,
        Declined
    }
}
