/*
 * Bit flags for items; NoValue is bit zero, and None means no flags are set.
 */
using System;

namespace Quavolia.SotA.Operations
{
  [Flags]
  public enum ItemFlags
  {
    None = 0,
    NoValue = 1 << 0,
  }
}
