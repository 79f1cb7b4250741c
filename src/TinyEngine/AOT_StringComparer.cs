using System.Collections.Generic;

namespace TinyEngine
{
	/// <summary>
	/// Ordinal string comparer, a concrete class so that no generic default comparer has to be
	/// created at run time (ahead-of-time compiled platforms).
	/// </summary>
	public sealed class AOT_StringComparer : IComparer<string>
	{
		public int Compare(string x, string y) => string.CompareOrdinal(x, y);
	}
}
