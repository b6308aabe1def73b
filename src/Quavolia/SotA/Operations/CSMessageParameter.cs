/*
 * Short JSON keys for a message's format text, its arguments and its creation time.
 */
namespace Quavolia.SotA.Operations
{
  internal static class CSMessageParameter
  {
    public const string kFormatTextKey = "ft";
    public const string kArgumentsKey = "ar";
    public const string kCreationTimeKey = "ct";
  }
}
