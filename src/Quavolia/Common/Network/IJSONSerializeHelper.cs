namespace Quavolia.Common.Network
{
  /// <summary>
  /// The presence of this interface flags an entity as requiring some 
  /// special encoding when handled by Photon serialization.
  /// 
  /// Any entity with structure that needs to be sent over the network should 
  /// be flagged with IJSONSerializeHelper.
  /// </summary>
  public interface IJSONSerializeHelper
  {
    object CreateJSONSerializableObject();
  }
}
