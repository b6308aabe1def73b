namespace ShroudDatabase
{
  /// <summary>
  /// Uniquely identifies a plot (aka house aka instance).
  /// </summary>
  public class PlotRef : Quavolia.Common.Network.IJSONSerializeHelper
  {
    /// <summary>
    /// Scene the plot is in.
    /// </summary>
    public readonly SceneId SceneId;

    /// <summary>
    /// Plot ID of the plot.
    /// </summary>
    public readonly PlotId PlotId;

    /// <summary>
    /// User that owns the plot.
    /// </summary>
    public readonly MongoObjectId UserId;

    /// <summary>
    /// Initializes a new instance of the data type with a plot's scene and plot ids.
    /// </summary>
    /// <param name="SceneId">The scene ID of the plot scene.</param>
    /// <param name="PlotId">The plot ID of the plot.</param>
    /// <param name="UserId">The user that owns the plot.</param>
    public PlotRef(SceneId SceneId, PlotId PlotId, MongoObjectId UserId)
    {
      // No null checks are made, and the fields are readonly, so a PlotRef never changes after
      // construction.
      this.SceneId = SceneId;
      this.PlotId = PlotId;
      this.UserId = UserId;
    }

    // ------------------------------------------------------------------ //
    // IJSONSerializeHelper
    // ------------------------------------------------------------------ //

    object Quavolia.Common.Network.IJSONSerializeHelper.CreateJSONSerializableObject()
    {
      // Photon serialization sends the JSON bag from PlotRefExt.ToJSON in place of this object.
      return Quavolia.Common.Network.PlotRefExt.ToJSON(this);
    }
    
    // ------------------------------------------------------------------ //
    // Overrides
    // ------------------------------------------------------------------ //

    public override string ToString()
    {
      // ToString yields the JSON text that PlotRefExt.Parse reads back, so the two must stay in
      // step.
      return Quavolia.Common.Network.PlotRefExt.Serialize(this);
    }

    public override bool Equals(object obj)
    {
      var plotRef = obj as PlotRef;
      return EqualsInternal(this, plotRef);
    }

    /// <summary>
    /// XOR of the three field hashes; refs that are equal by field give equal hashes, as Equals
    /// requires.
    /// </summary>
    public override int GetHashCode()
    {
      return
        SceneId.GetHashCode() ^
        PlotId.GetHashCode() ^
        UserId.GetHashCode();
    }

    // ------------------------------------------------------------------ //
    // Operators
    // ------------------------------------------------------------------ //

    private static bool EqualsInternal(PlotRef lhs, PlotRef rhs)
    {
      // Reference check first, so null == null is true and a ref always equals itself.
      if(object.ReferenceEquals(lhs, rhs))
      {
        return true;
      }

      // Exactly one null side is unequal; this also keeps the field reads below from dereferencing
      // null.
      if(object.ReferenceEquals(lhs, null) || object.ReferenceEquals(rhs, null))
      {
        return false;
      }

      return
        lhs.SceneId == rhs.SceneId &&
        lhs.PlotId == rhs.PlotId &&
        lhs.UserId == rhs.UserId;
    }

    /// <summary>
    /// Goes through ReferenceEquals inside EqualsInternal; writing lhs == null there would recurse
    /// into this operator.
    /// </summary>
    public static bool operator ==(PlotRef lhs, PlotRef rhs)
    {
      return EqualsInternal(lhs, rhs);
    }

    public static bool operator !=(PlotRef lhs, PlotRef rhs)
    {
      return !EqualsInternal(lhs, rhs);
    }
  }
}
