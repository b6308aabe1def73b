using System;

namespace ShroudDatabase
{
  /// <summary>
  /// Uniquely identifies a scene in the game.
  /// </summary>
  public struct SceneId
  {
    /// <summary>
    /// Both fields are null here; Serialize turns this into "" and Parse("") returns it again.
    /// </summary>
    public static readonly SceneId Empty = new SceneId();

    /// <summary>
    /// Scene name of the scene.
    /// </summary>
    public string Name;

    /// <summary>
    /// Scenario of the scene. For Name='mountainpass' in Scenario '12345' it would be
    /// <c>mountainpass/12345</c>
    /// </summary>
    public string Scenario;

    /// <summary>
    /// Initializes a new instance of the structure with a Name, and no Scenario.
    /// </summary>
    public SceneId(string Name)

    {
      // A null Scenario marks a local scene, and Serialize then writes the Name with no slash.
      if(Name == null)
      {
        throw new ArgumentNullException("Name");
      }
      this.Name = Name;
      this.Scenario = null;   // Local scene
    }

    /// <summary>
    /// Initializes a new instance of the structure with a Name and Scenario.
    /// </summary>
    public SceneId(string Name, string Scenario)
    {
      if(Name == null)
      {
        throw new ArgumentNullException(nameof(Name));
      }
      // An empty Scenario is allowed and is distinct from null: ("a", "") serializes as "a/",
      // while ("a") serializes as "a", and the two are unequal.
      if(Scenario == null)
      {
        throw new ArgumentNullException(nameof(Scenario));
      }
      this.Name = Name;
      this.Scenario = Scenario;
    }

    // ------------------------------------------------------------------ //
    // Overrides
    // ------------------------------------------------------------------ //
    public override string ToString()
    {
      return
        Quavolia.Common.Network.SceneIdExt.Serialize(this);
    }

    public override int GetHashCode()
    {
      // A null Name hashes like "", but the Name is still compared as null; equal values still get
      // equal hashes.
      int nameHashCode = (Name != null) ? Name.GetHashCode() : string.Empty.GetHashCode();
      if(Scenario != null)
      {  
        nameHashCode = nameHashCode ^ Scenario.GetHashCode(); 
      }
      return nameHashCode;
    }

    private static bool EqualsInternal(SceneId lhs, SceneId rhs)
    {
      // string.Compare orders null before every string, so a null field never matches an empty
      // one.
      return
        string.Compare(lhs.Scenario, rhs.Scenario) ==0 &&
        string.Compare(lhs.Name, rhs.Name) == 0;
    }

    public override bool Equals(object obj)
    {
      // A boxed value of any other type, including null, is unequal.
      if(!(obj is SceneId))
      {
        return false;
      }
      var sceneId = (SceneId)obj;
      return EqualsInternal(this, sceneId);
    }

    // ------------------------------------------------------------------ //
    // Statics
    // ------------------------------------------------------------------ //
    public static SceneId Parse(string Value)
    {
      // Null or empty input returns Empty rather than throwing.
      return Quavolia.Common.Network.SceneIdExt.Parse(Value);
    }

    public static bool operator ==(SceneId lhs, SceneId rhs)
    {
      return EqualsInternal(lhs, rhs);
    }

    public static bool operator !=(SceneId lhs, SceneId rhs)
    {
      return !EqualsInternal(lhs, rhs);
    }
  }
}
