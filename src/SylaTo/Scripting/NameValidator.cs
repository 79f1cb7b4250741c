using System;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Rules for the names of entities, routines, tags, sound cues and areas: a letter or '_'
	/// first, then letters, digits, '-' or '_'. The keywords null, this and await are reserved.
	/// Dynamic names ("Coin*3__") and macros ("$Room") are therefore not valid names.
	/// </summary>
	public static class NameValidator
	{
		private static readonly string[] reservedWords = { "null", "this", "await" };

		/// <summary>
		/// Throws an ArgumentException when the name is not valid.
		/// </summary>
		public static void CheckName(string name)
		{
			var error = Validate(name);
			if (error != NameValidationError.None)
			{
				throw new ArgumentException("'" + name + "' is not a valid name. " + GetErrorMessage(error), nameof(name));
			}
		}

		public static string GetErrorMessage(NameValidationError error)
		{
			return error switch
			{
				NameValidationError.None => string.Empty,
				NameValidationError.Null => "The name cannot be null.",
				NameValidationError.Empty => "The name cannot be empty.",
				NameValidationError.InvalidCharacters => "Names must start with a letter or '_' and contain only letters, digits, '-' and '_'.",
				NameValidationError.ReservedWord => "The name is a reserved word.",
				_ => throw new ArgumentOutOfRangeException(nameof(error))
			};
		}

		public static NameValidationError Validate(string name)
		{
			if (name == null)
			{
				return NameValidationError.Null;
			}

			if (name.Length == 0)
			{
				return NameValidationError.Empty;
			}

			if (!IsLetter(name[0]) && name[0] != '_')
			{
				return NameValidationError.InvalidCharacters;
			}

			foreach (var c in name)
			{
				if (!IsLetter(c) && !(c >= '0' && c <= '9') && c != '-' && c != '_')
				{
					return NameValidationError.InvalidCharacters;
				}
			}

			return Array.IndexOf(reservedWords, name) >= 0 ? NameValidationError.ReservedWord : NameValidationError.None;
		}

		private static bool IsLetter(char c)
		{
			return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
		}
	}
}
