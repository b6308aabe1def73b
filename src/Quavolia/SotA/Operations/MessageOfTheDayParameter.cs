/*
 * Short keys for the message-of-the-day list, each message's text, and its login flag.
 */
namespace Quavolia.SotA.Operations
{
  internal static class MessageOfTheDayParameter
  {
    public const string kMessagesPropertyKey = "m";
    public const string kTextPropertyKey = "t";
    public const string kForLoginPropertyKey = "l";
  }
}
