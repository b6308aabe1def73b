/*
 * Bit flags for guild rights. Officer combines invite and kick member, and Leader adds the other
 * two bits, which makes 15.
 */
using System;

namespace ShroudDatabase
{
  [Flags]
  public enum GuildUserPermissions
  {
    None = 0,

    Invite = 1 << 0,
    KickMember = 1 << 1,
    KickOfficer = 1 << 2,
    SetPermissions = 1 << 3,

    Officer = Invite | KickMember,
    Leader = Officer | KickOfficer | SetPermissions
  }
}
