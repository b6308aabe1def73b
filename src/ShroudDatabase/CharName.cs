namespace ShroudDatabase
{
	/// <summary>
	/// A character's id with its name.
	/// </summary>
	public struct CharName
	{
		public MongoObjectId CharacterId;
		public string FirstName;
		public string LastName;
	}
}
