namespace ShroudDatabase
{
	using StringComparison = System.StringComparison;

	/// <summary>
	/// Raw name struct.
	/// </summary>
	public struct FullName
	{
		/// <summary>
		/// The name.
		/// </summary>
		public string FirstName;
		/// <summary>
		/// The name.
		/// </summary>
		public string LastName;

		/// <summary>
		/// Construct using FirstName LastName
		/// </summary>
		/// <param name="Name">Name.</param>
		public FullName(string Name)
		{
			if(Name == null)
			{
				FirstName = LastName = null;
			}
			else
			{
				Name = Name.Trim();

				// Split up
				var separator = Name.IndexOf(' ');
				if(separator < 0)
				{
					// No Last Name provided
					FirstName = Name;
					LastName = string.Empty;
				}
				else
				{
					FirstName = Name.Substring(0, separator);
					++separator;

					for(; separator < Name.Length && Name[separator] == ' '; ++separator) { }

					LastName = Name.Substring(separator);
				}
			}
		}

		/// <summary>
		/// Construct using FirstName, LastName
		/// </summary>
		/// <param name="FirstName">FirstName.</param>
		/// <param name="LastName">LastName.</param>
		public FullName(string FirstName, string LastName)
		{
			// Copy from null reference is not propagated
			if(FirstName == null && LastName == null)
			{
				this.FirstName = this.LastName = null;
			}
			else
			{
				this.FirstName = FirstName ?? string.Empty;
				this.LastName = LastName ?? string.Empty;
			}
		}


		/// <summary>
		/// Convert to string.
		/// </summary>
		public override string ToString()
		{
			string ret = FirstName ?? string.Empty;
			
			if(!string.IsNullOrEmpty(LastName))
			{
				ret += " " + LastName;
			}
			
			return ret;
		}

		/// <summary>
		/// Equals
		/// </summary>
		/// <param name="obj">Object.</param>
		public override bool Equals(object obj)
		{
			if (!(obj is FullName))
				return false;
			return ((FullName)obj) == this;
		}

		/// <summary>
		/// Gets the hash code.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			if(FirstName != null && LastName != null)
				return FirstName.GetHashCode() ^ LastName.GetHashCode();

			if(FirstName != null)
				return FirstName.GetHashCode();

			if(LastName != null)
				return LastName.GetHashCode();

			return base.GetHashCode();
		}

		/// <summary>
		/// Returns whether this caseinsensitive both names are equal in a caseinsensitive manner
		/// </summary>
		public bool IsEqualCaseInsensitive(FullName other)
		{
			return string.Compare(FirstName, other.FirstName, StringComparison.InvariantCultureIgnoreCase) == 0 &&
					string.Compare(LastName, other.LastName, StringComparison.InvariantCultureIgnoreCase) == 0;
		}

		/// <summary>
		/// Returns whether this caseinsensitive both names are equal in a caseinsensitive manner
		/// </summary>
		public bool IsEqualCaseInsensitive(string other)
		{
			return IsEqualCaseInsensitive(new FullName(other));
		}
		
		public static bool operator ==(FullName a, FullName b)
		{
			return a.FirstName == b.FirstName && a.LastName == b.LastName;
		}

		public static bool operator ==(FullName a, string b)
		{
			return a == new FullName(b);
		}

		public static bool operator ==(string a, FullName b)
		{
			return b == a;
		}
		
		public static bool operator !=(FullName a, FullName b)
		{
			return !(a == b);
		}

		public static bool operator !=(FullName a, string b)
		{
			return !(a == b);
		}

		public static bool operator !=(string a, FullName b)
		{
			return b != a;
		}
	}
}
