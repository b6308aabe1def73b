/*
 * Names of game room properties: capacity, visibility, open state, player count, lobby-listed
 * properties, cache cleanup, and scene identity such as scene id, parent plot, owner, checksum and
 * tag.
 */
namespace Quavolia.SotA.Operations
{
  internal static class GameParameter
  {
    public const string MaxPlayers = "MaxPlayers";
    public const string IsVisible = "IsVisible";
    public const string IsOpen = "IsOpen";
    public const string PlayerCount = "PlayerCount";
    public const string Removed = "Removed";
    public const string PropsListedInLobby = "PropsListedInLobby";
    public const string CleanupCacheOnLeave = "CleanupCacheOnLeave";
    public const string SceneId = "SceneId";
    public const string ParentPlot = "ParentPlot";
    public const string Owner = "Owner";
    public const string Loading = "Loading";
    public const string SceneChecksum = "ChkSum";
    /// <summary>
    /// RoomName maps to the key "GameId".
    /// </summary>
    public const string RoomName = "GameId";
    public const string SceneTag = "Tag";
  }
}
