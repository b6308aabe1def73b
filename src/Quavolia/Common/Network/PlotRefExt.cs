/*
 * Converts a PlotRef to and from a three-key JSON object holding its scene, plot and user ids.
 * ToJSON and FromJSON do the mapping, and Serialize and Parse add the string form on top of them.
 * The bag readers accept a stored PlotRef, a nested bag or a JSON string.
 */
using ShroudDatabase;

namespace Quavolia.Common.Network
{
  /// <summary>
  /// Extension methods on the data type PlotRef.
  /// </summary>
  public static class PlotRefExt
  {
    /// <summary>
    /// ToJSON and FromJSON share these keys, so changing one changes both the JSON written and the
    /// JSON expected.
    /// </summary>
    private const string kSceneIdKey = "sc";
    private const string kPlotIdKey  = "pl";
    private const string kUserIdKey  = "us";

    public static PlotRef GetValueAsPlotRef(this JSONPropertyBag Owner, string key)
    {
      PlotRef plotRef;
      TryGetValueAsPlotRef(Owner, key, out plotRef);

      return plotRef;
    }

    public static bool TryGetValueAsPlotRef(this JSONPropertyBag Owner, string key, out PlotRef value)
    {
      if(Owner.TryGetValue(key, out var asObject))
      {
        if(asObject is string)
        {
          value = Parse((string)asObject);
        }
        else if(asObject is PlotRef)
        {
           value = (PlotRef)asObject;
        }
        else if(asObject is JSONPropertyBag)
        {
          value = FromJSON((JSONPropertyBag)asObject);
        } else {
          // A present value of an unrecognized type gives null but still returns true.
          value = null;
        }

        return true;
      } else {
        value = null;
        return false;
      }
    }

    public static JSONPropertyBag ToJSON(PlotRef plotRef)
    {
      return new JSONPropertyBag(3)
      {
        { kSceneIdKey, plotRef.SceneId },
        { kPlotIdKey, plotRef.PlotId },
        { kUserIdKey, plotRef.UserId }
      };
    }

    public static PlotRef FromJSON(JSONPropertyBag Bag)
    {
      // Missing keys fall back to whatever the Get helpers return for an absent key, for example a
      // default SceneId or PlotId.
      return new PlotRef(
        Bag.GetValueAsSceneId(kSceneIdKey),
        Bag.GetValueAsPlotId(kPlotIdKey),
        Bag.GetValueAsMongoObjectId(kUserIdKey)
        );
    }

    public static PlotRef Parse(string Value)
    {
      // Null or empty text yields a null PlotRef instead of an exception.
      if(string.IsNullOrEmpty(Value))
      {
        return null;
      } else {
        return FromJSON(new JSONPropertyBag(Value));
      }
    }

    public static string Serialize(PlotRef plotRef)
    {
      return ToJSON(plotRef).ToString();
    }
  }
}
