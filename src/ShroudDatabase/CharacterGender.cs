/*
 * Character gender values: Male is zero and Female is one.
 */
namespace ShroudDatabase
{
  public enum CharacterGender
  {
    Male,
    Female
  }
}
