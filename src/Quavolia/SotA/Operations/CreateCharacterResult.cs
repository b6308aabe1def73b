/*
 * Character creation outcome: negative values are server or authorization failures, zero is
 * success, positive values are name problems.
 */
namespace Quavolia.SotA.Operations
{
  public enum CreateCharacterResult
  {
      InternalServerError = -2,
      NotAuthorized = -1,
      Ok = 0,
      NameNotAllowed = 1,
      NameAlreadyInUseByOther = 2,
      NameAlreadyInUseBySelf = 3
  }
}
