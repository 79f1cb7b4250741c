namespace SylaTo.Scripting
{
	/// <summary>
	/// Naming rules of the script language.
	/// </summary>
	public static class TinyScriptSyntax
	{
		/// <summary>
		/// Separates a dynamic instance name from its base name, as in "Coin*3__".
		/// </summary>
		private const char DynamicNameSeparator = '*';

		/// <summary>
		/// Returns the part before the first '*', or the whole name when it is not dynamic.
		/// </summary>
		public static string GetBaseName(string name)
		{
			var index = name.IndexOf(DynamicNameSeparator);
			return index < 0 ? name : name.Substring(0, index);
		}

		public static bool IsDynamicName(string name)
		{
			return name != null && name.IndexOf(DynamicNameSeparator) >= 0;
		}

		/// <summary>
		/// An entity macro is a '$' followed by a name, as in "$Avatar".
		/// </summary>
		public static bool IsEntityMacroName(string name)
		{
			return name != null && name.Length > 1 && name[0] == '$';
		}

		/// <summary>
		/// True for "owner.Property" with exactly one dot, where owner is an entity name, an entity
		/// macro or "Session". Numbers ("1.5") and quoted text are not property expressions.
		/// </summary>
		public static bool IsPropertyExpression(string expression)
		{
			if (string.IsNullOrEmpty(expression))
			{
				return false;
			}

			var parts = expression.Split('.');
			if (parts.Length != 2 || parts[0].Length == 0 || parts[1].Length == 0)
			{
				return false;
			}

			return (char.IsLetter(parts[0][0]) || parts[0][0] == '_' || IsEntityMacroName(parts[0]))
				&& (char.IsLetter(parts[1][0]) || parts[1][0] == '_');
		}
	}
}
