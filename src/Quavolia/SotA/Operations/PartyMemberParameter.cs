/*
 * Keys for a party member's room properties, name, online state, user id, health and focus values,
 * effects, kick status and overworld map location.
 */
namespace Quavolia.SotA.Operations
{
	internal static class PartyMemberParameter
	{
		/// <summary>
		/// This is the same "rprp" string as PresenceParameter.RoomProperties.
		/// </summary>
		public const string RoomProperties = "rprp";
		public const string PlayerName = "PlayerName";
		public const string Online = "ol";
		public const string UserId = "uid";
		public const string MaxHealth = "maxh";
		public const string CurrentHealth = "curh";
		public const string MaxFocus = "maxf";
		public const string CurrentFocus = "curf";
		public const string CharacterEffects = "efct";
		public const string Kicked = "kick";
		public const string OverworldMapLocation = "ovco";
	}
}
