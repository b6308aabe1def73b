/*
 * String keys naming actor properties: access flags, devoicing, server connection states and
 * framerate status.
 */
namespace Quavolia.SotA.Operations
{
  internal static class ActorParameter
  {
	public const string AccessFlags = "AccessFlags";
	public const string Devoiced = "Devoiced";
	public const string ConnectedToGroupServer = "isconntogs";
	public const string ConnectedToSceneServer = "isconntoss";
	public const string HasAcceptableFramerate = "haf";
  }
}
