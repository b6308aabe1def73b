/*
 * Bit flags for social relations: friend, ignore and block, which can be combined.
 */
using System;

namespace ShroudDatabase
{
  [Flags]
  public enum SocialStatus
  {
    None = 0,
    Friend = 1 << 0,
    Ignore = 1 << 1,
    Block = 1 << 2,
  }
}
