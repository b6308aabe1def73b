using ShroudDatabase;

namespace Quavolia.Common.Network
{
  /// <summary>
  /// Utility methods for serializing SceneId structs.
  /// </summary>
  public static class SceneIdExt
  {
    private const string kNameKey = "n";
    private const string kScenarioKey = "s";
    private const string kParentPlotKey = "p";

    // ------------------------------------------------------------------ //
    // JSONPropertyBag extensions
    // ------------------------------------------------------------------ //


    /// <summary>
    /// Gets the property specified by <c>key</c> and tries to convert it to a SceneId.
    /// </summary>
    /// <param name="Owner">The JSON bag containing the property.</param>
    /// <param name="key">The name of the property to get.</param>
    /// <param name="sceneId">Output value.</param>
    public static bool TryGetValueAsNullableSceneId(this JSONPropertyBag Owner, string key, out SceneId? sceneId)
    {
      // A SceneId passes through and a string is parsed; any other type yields a SceneId with null
      // fields instead of failing.
      return Owner.TryGetValueAsNullable<SceneId>(key,
        (object v) =>
        {
          if (v is SceneId)
          {
            return (SceneId)v;
          }
          else if (v is string)
          {
            return SceneId.Parse((string)v);
          }
          else
          {
            return new SceneId();
          }
        },
        out sceneId);
    }

    public static SceneId? GetValueAsNullableSceneId(this JSONPropertyBag Owner, string key)
    {
      SceneId? sceneId;
      TryGetValueAsNullableSceneId(Owner, key, out sceneId);

      return sceneId;
    }

    public static SceneId GetValueAsSceneId(this JSONPropertyBag Owner, string key)
    {
      SceneId sceneId;
      TryGetValueAsSceneId(Owner, key, out sceneId);

      return sceneId;
    }

    /// <summary>
    /// Returns true whenever the key exists, whatever the stored type; an unrecognised type gives
    /// default(SceneId).
    /// </summary>
    public static bool TryGetValueAsSceneId(this JSONPropertyBag Owner, string key, out SceneId value)
    {
      if(Owner.TryGetValue(key, out var asObject))
      {
        if(asObject is string)
        {
          value = SceneId.Parse((string)asObject);
        }
        else if(asObject is SceneId)
        {
          value = (SceneId)asObject;
        }
        else
        {
          value = new SceneId();
        }

        return true;
      }
      value = new SceneId();
      return false;
    }

    // ------------------------------------------------------------------ //
    // Implementation
    // ------------------------------------------------------------------ //

    /// <summary>
    /// Parses a string into the structure.
    /// </summary>
    /// <param name="value">The string to parse.</param>
    /// <returns>The value or SceneId.Empty if input 'value' is null or empty</returns>
    public static SceneId Parse(string value)
    {
      // Null and empty are not distinguished; both return Empty.
      if(string.IsNullOrEmpty(value))
      {
        return SceneId.Empty;
      }

      // Look for the first sub scenario delimiter
      int indexOfSubScenario = value.IndexOf('/');

      // No scenario?  Return a new instance on the full string as the name,
      // and no scenario.
      if(indexOfSubScenario < 0)
      {
        // "mountainpass" gives Name "mountainpass" and a null Scenario, which is a local scene.
        return new SceneId(value);
      }
      else if(indexOfSubScenario == (value.Length - 1))
      {
        // "mountainpass/" gives Scenario "" rather than null, so it serializes back to
        // "mountainpass/". Input "/" gives Name "" and Scenario "".
        return new SceneId(value.TrimEnd('/'), string.Empty);
      } else {
        // Splits at the first slash only: "mountainpass/12345/x" gives Name "mountainpass" and
        // Scenario "12345/x"; "/12345" gives Name "".
        return new SceneId(value.Substring(0, indexOfSubScenario), value.Substring(indexOfSubScenario + 1, value.Length - (indexOfSubScenario + 1)));
      }
    }

    /// <summary>
    /// Inverse of Parse, except that a Name containing '/' is split differently on the way back,
    /// and a null Name with a Scenario comes back as "".
    /// </summary>
    public static string Serialize(this SceneId SceneId)
    {
      if(SceneId.Scenario == null)
      {
        return SceneId.Name ?? string.Empty;
      }

      return (SceneId.Name ?? string.Empty) + "/" + SceneId.Scenario;
    }

  }
}
