/*
 * Outcome of sending a message: zero is success, and 4 means NotOnline.
 */
namespace Quavolia.SotA.Operations
{
  public enum SendMessageResult
  {
    Ok = 0,
    InvalidArguments = 1,
    InternalServerError = 2,
    NotAuthorized = 3,
    NotOnline = 4
  }

}
