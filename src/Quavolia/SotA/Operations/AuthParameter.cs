/*
 * Authentication parameter constant holding a fixed patch version string.
 */
namespace Quavolia.SotA.Operations
{
  internal static class AuthParameter
  {
    public const string PatchVersion = "disco-banana.1";
  }
}
