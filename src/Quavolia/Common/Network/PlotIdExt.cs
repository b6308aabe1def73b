/*
 * Reads PlotId values out of a JSONPropertyBag by key, accepting either a stored PlotId or its
 * string form. Each Get method calls the matching TryGet and drops its bool, so a missing key
 * gives a default PlotId, a null nullable or a null array. A key that is present but holds an
 * unrecognized type still counts as found and yields a default PlotId.
 */
using ShroudDatabase;

namespace Quavolia.Common.Network
{
  /// <summary>
  /// Extension methods for the PlotId class.
  /// </summary>
  public static class PlotIdExt
  {
    public static PlotId GetValueAsPlotId(this JSONPropertyBag Owner, string key)
    {
      PlotId plotId;
      // The bool result is ignored; on a missing key plotId keeps the default PlotId assigned by
      // TryGetValueAsPlotId.
      TryGetValueAsPlotId(Owner, key, out plotId);

      return plotId;
    }

    public static bool TryGetValueAsNullablePlotId(this JSONPropertyBag Owner, string key, out PlotId? plotId)
    {
      return Owner.TryGetValueAsNullable<PlotId>(key,
        (object v) =>
        {
          // Anything that is not a boxed PlotId is cast to string and handed to PlotId.Parse.
          if (v is PlotId)
          {
            return (PlotId)v;
          }

          return PlotId.Parse((string)v);
        }, out plotId);
    }

    public static PlotId? GetValueAsNullablePlotId(this JSONPropertyBag Owner, string key)
    {
      PlotId? plotId;
      TryGetValueAsNullablePlotId(Owner, key, out plotId);

      return plotId;
    }

    public static bool TryGetValueAsPlotId(this JSONPropertyBag Owner, string key, out PlotId value)
    {
      if(Owner.TryGetValue(key, out var asObject))
      {
        // A string goes through the PlotId string constructor here, while the nullable and array
        // readers use PlotId.Parse.
        if(asObject is string)
        {
          value = new PlotId((string)asObject);
        }
        else if(asObject is PlotId)
        {
          value = (PlotId)asObject;
        }
        else
        {
          value = new PlotId();
        }

        return true;
      }
      value = new PlotId();
      return false;
    }

    public static PlotId[] GetValueAsPlotIdArray(this JSONPropertyBag Owner, string key)
    {
      PlotId[] value;
      TryGetValueAsPlotIdArray(Owner, key, out value);

      return value;
    }

    public static bool TryGetValueAsPlotIdArray(this JSONPropertyBag Owner, string key, out PlotId[] value)
    {
      if(Owner.TryGetValue(key, out var asObject))
      {
        // The explicit cast turns a stored null into a null array with a true result, and throws
        // InvalidCastException for a value that is not a list.
        var asList = (System.Collections.IList)asObject;
        if(asList == null)
        {
          value = null;
        }
        else
        {
          // The result length always matches the list count, because an unrecognized element
          // becomes a default PlotId instead of being skipped.
          value = new PlotId[asList.Count];
          for(int i = 0; i < asList.Count; i++)
          {
            if(asList[i] is string)
            {
              value[i] = PlotId.Parse((string)asList[i]);
            }
            else if(asList[i] is PlotId)
            {
              value[i] = (PlotId)asList[i];
            }
            else
            {
              value[i] = new PlotId();
            }
          }
        }

        return true;
      }
      value = null;
      return false;
    }
  }
}
