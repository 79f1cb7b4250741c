using System.Globalization;
using System.Text;
using TinyEngine;

namespace SylaTo.Scripting
{
	/// <summary>
	/// A command that shows text to the player. The text is the quoted clause at TextClauseIndex,
	/// or, when GameSession.LocalizableCommandSource is TextRepository and the line has a
	/// localization id, the current language package's value under the key EncodeTextKey makes.
	/// </summary>
	public abstract class LocalizableCommand : AwaitableCommand
	{
		protected LocalizableCommand(Script script, string source, StatementArgs args, int clauseCount, params string[] supportedFlags)
			: base(script, source, args, clauseCount, supportedFlags)
		{
		}

		/// <summary>
		/// Gets the index of the quoted text clause.
		/// </summary>
		protected abstract int TextClauseIndex { get; }

		/// <summary>
		/// Builds the text repository key of the line, or returns null when the text is literal
		/// (the literal flag) or has no localization id. The key is
		/// "Scripts.{script full name}[.{emitter}].{localization id}", where every run of characters
		/// other than ASCII letters and digits in the script name and the emitter becomes a dot, so
		/// the id 12 of a say by Akiro in the routine "Routine:Intro-Bar" gives
		/// "Scripts.Routine.Intro.Bar.Akiro.12".
		/// </summary>
		public string EncodeTextKey()
		{
			if (HasFlag(LiteralFlag) || !HasFlag(LocalizationIdFlag))
			{
				return null;
			}

			var id = Parser.ParseInt32Flag(this, LocalizationIdFlag);
			var key = new StringBuilder("Scripts");
			AppendKeyPart(key, Script.FullName);
			AppendKeyPart(key, GetTextEmitter());
			key.Append('.').Append(id.ToString(CultureInfo.InvariantCulture));
			return key.ToString();
		}

		/// <summary>
		/// Returns the text to show. A key missing from the language package falls back to the
		/// script text.
		/// </summary>
		protected string GetDisplayText()
		{
			if (GameSession.LocalizableCommandSource == LocalizableCommandSource.TextRepository)
			{
				var key = EncodeTextKey();
				var value = key != null ? TextRepository.GetValue(key) : null;
				if (value != null)
				{
					return value;
				}
			}

			return Parser.ParseQuotedString(this, TextClauseIndex);
		}

		/// <summary>
		/// Gets who says the text, as part of its key; null when nobody does.
		/// </summary>
		internal virtual string GetTextEmitter()
		{
			return null;
		}

		private static void AppendKeyPart(StringBuilder key, string text)
		{
			if (text == null)
			{
				return;
			}

			var separate = true;
			foreach (var c in text)
			{
				if (c < 128 && char.IsLetterOrDigit(c))
				{
					if (separate)
					{
						key.Append('.');
						separate = false;
					}

					key.Append(c);
				}
				else
				{
					separate = true;
				}
			}
		}
	}
}
