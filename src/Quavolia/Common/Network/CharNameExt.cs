/*
 * Reads CharName values from a JSONPropertyBag, where each one is stored as a single
 * comma-separated string of id, first name and last name. Single values and array elements both
 * reach one parser, which returns false and a default CharName when the token count is wrong. The
 * Get forms discard that flag.
 */
using ShroudDatabase;

namespace Quavolia.Common.Network
{
	public static class CharNameExt
	{
		static System.Converter<object, CharName> _CharNameFromString =
			(object obj) => GetCharNameFromString((string)obj);

		public static bool TryGetValueAsCharName(this JSONPropertyBag Owner, string key,
		                                           out CharName value)
		{
			string strVal;
			if(!Owner.TryGetValueAsString(key, out strVal))
			{
				value = new CharName();
				return false;
			}

			return TryGetCharNameFromString(out value, strVal);
		}

		private static bool TryGetCharNameFromString(out CharName value, string val)
		{
			// Exactly three tokens are needed: "x,Ann,Lee" gives id x, first name Ann and last
			// name Lee, while a name containing a comma yields four tokens and fails.
			string[] tokens = val.Split(new char[] { ',' });
			if(tokens.Length != 3)
			{
				value = new CharName();
				return false;
			}
			value.CharacterId = new MongoObjectId(tokens[0]);
			value.FirstName = tokens[1];
			value.LastName = tokens[2];
			return true;
		}

		private static CharName GetCharNameFromString(string val)
		{
			CharName value;
			// The success flag is dropped here, so malformed text comes back as a default
			// CharName.
			TryGetCharNameFromString(out value, val);
			return value;
		}

		public static bool TryGetValueAsCharNameArray(this JSONPropertyBag Owner, string key,
		                                               out CharName[] value)
		{
			return Owner.TryGetValueAsArray<CharName>(key, _CharNameFromString, out value);
		}

		public static CharName[] GetValueAsCharNameArray(this JSONPropertyBag Owner, string key)
		{
			return Owner.GetValueAsArray<CharName>(key, _CharNameFromString);
		}

		public static CharName GetValueAsCharName(this JSONPropertyBag Owner, string key)
		{
			CharName value;
			TryGetValueAsCharName(Owner, key, out value);
			return value;
		}

	}
}
