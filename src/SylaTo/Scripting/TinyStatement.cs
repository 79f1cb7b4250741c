using System;
using System.Reflection;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents a statement and its argument descriptions.
	/// </summary>
	public sealed class TinyStatement : TinyMember
	{
		private readonly ConstructorInfo constructorInfo;

		internal TinyStatement(string name, Type statementType, CodingContext context) : base(name, context)
		{
			StatementType = statementType ?? throw new ArgumentNullException(nameof(statementType));

			// Runs after the null check, so a missing type reports ArgumentNullException rather
			// than this error.
			if (!typeof(Statement).IsAssignableFrom(statementType))
			{
				throw new ArgumentException("The supplied type is not a statement.", nameof(statementType));
			}

			// Takes the first constructor reflection returns. Statement types should therefore
			// declare a single constructor taking (Script, string, StatementArgs), which
			// CreateInstance relies on.
			constructorInfo = statementType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)[0];
		}

		/// <summary>
		/// Creates an instance of the statement from the supplied script.
		/// </summary>
		public Statement CreateInstance(Script script, string source, StatementArgs args)
		{
			// Any exception thrown by the statement's constructor surfaces wrapped in
			// TargetInvocationException.
			return constructorInfo.Invoke(new object[] { script, source, args }) as Statement;
		}

		/// <summary>
		/// Gets the type of this statement.
		/// </summary>
		public Type StatementType { get; private set; }
	}
}
