namespace SylaTo.Scripting
{
	/// <summary>
	/// A condition written as three clauses: left operand, comparison operator, right operand.
	/// </summary>
	public abstract class ConditionalStatement : SelectionStatement
	{
		protected ConditionalStatement(Script script, StatementType statementType, string source, StatementArgs args)
			: base(script, statementType, source, args, 3)
		{
		}
	}
}
