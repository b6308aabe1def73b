namespace Quavolia.SotA.Operations
{
  public enum SendMessageOfTheDayResult
  {
    /// <summary>
    /// Same numbering as SendMessageResult for values 0 to 3.
    /// </summary>
    Ok = 0,
    InvalidArguments = 1, // For the admin, don't use spaces here.
    InternalServerError = 2,
    NotAuthorized = 3
  }
}
