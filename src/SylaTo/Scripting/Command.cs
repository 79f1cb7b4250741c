namespace SylaTo.Scripting
{
	/// <summary>
	/// A statement that does something when the script machine reaches it.
	/// </summary>
	public abstract class Command : Statement
	{
		/// <summary>
		/// Flags not listed in supportedFlags are rejected when the line is compiled.
		/// </summary>
		protected Command(Script script, StatementType statementType, string source, StatementArgs args, int clauseCount, params string[] supportedFlags)
			: base(script, statementType, source, args, clauseCount, supportedFlags)
		{
		}

		/// <summary>
		/// Runs the command once.
		/// </summary>
		public void Execute()
		{
			OnExecute();
		}

		/// <summary>
		/// The script machine holds the script on this command, without executing it, while this
		/// returns false.
		/// </summary>
		internal virtual bool CanBeginExecution()
		{
			return true;
		}

		/// <summary>
		/// Does the command's work. Declarations do theirs when compiled and keep this empty.
		/// </summary>
		protected virtual void OnExecute()
		{
		}
	}
}
