/*
 * Wraps a plot identifier string, with value equality on that string; Empty holds null. Parse
 * folds null and empty text into Empty, whereas new PlotId("") keeps "" and so does not equal
 * Empty. ToString shows a null Id as an empty string, while serialization returns the raw Id,
 * which may be null.
 */
using Quavolia.Common.Network;

namespace ShroudDatabase
{
	/// <summary>
	/// Unique identifier struct for plots. Wraps a string.
	/// </summary>
	public struct PlotId : IJSONSerializeHelper
	{
		public string Id;
		
		public PlotId(string Id)
		{
			this.Id = Id;
		}	
		
		public static readonly PlotId Empty = new PlotId(null);
		
		object IJSONSerializeHelper.CreateJSONSerializableObject()
		{
			return Id;
		}
		
		public override string ToString()
		{
			return Id ?? string.Empty;
		}
		
		public override int GetHashCode()
		{
			return Id != null ? Id.GetHashCode() : base.GetHashCode();
		}
		
		public override bool Equals(object obj)
		{
			if (!(obj is PlotId))
				return false;
			PlotId rhs = (PlotId)obj;
			return this.Id == rhs.Id;
		}
		
		public static PlotId Parse(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return Empty;
			}
			else
			{
				return new PlotId(value);
			}
		}
		
		public static bool operator ==(PlotId lhs, PlotId rhs)
		{
			return lhs.Id == rhs.Id;
		}
		
		public static bool operator !=(PlotId lhs, PlotId rhs)
		{
			return lhs.Id != rhs.Id;
		}
	}
}
