/*
 * Bit flags for plot rights. Kindred is access plus modify, Trustee adds set permissions, and
 * Banned is left out of both.
 */
using System;

namespace ShroudDatabase
{
  [Flags]
  public enum PlotUserPermissions
  {
    None = 0,

    Banned = 1 << 0,
    Access = 1 << 1,
    ModifyContents = 1 << 2,
    SetPermissions = 1 << 3,

    Kindred = Access | ModifyContents,
    Trustee = Kindred | SetPermissions
  }
}
