/*
 * Enums for experience kinds and core stats, along with the short keys for character sheet fields,
 * including version keys for adventurer experience and skills.
 */
namespace Quavolia.SotA.Operations
{
	public enum CharacterExperienceType
	{
		Adventurer,
		Producer
	}

	public enum CharacterStatType
	{
		Strength,
		Dexterity,
		Intelligence,
	}

	internal static class CharacterSheetParameter
	{
		public const string AdventurerExperienceVersion = "AdvExpVer";
		public const string AdventurerSkillsVersion = "AdvSkillVer";
		public const string AdventurerExperience = "AdvExp";
		public const string ProducerExperience = "ProExp";
		public const string Strength = "Str";
		public const string Dexterity = "Dex";
		public const string Intelligence = "Int";
		public const string Gold = "Gold";
		public const string Skills = "Skills";

	}

}
