/*
 * Bit flags marking parts of a split message: begin, update and complete.
 */
using System;

namespace Quavolia.SotA.Operations
{
  [Flags]
  public enum MessageSubdivideState
  {
    Begin = 1 << 0,
    Update = 1 << 1,
    Complete = 1 << 2
  }
}
