using System;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents an attribute than can be applied to a class to mark it as a statement that
	/// can be used in scripts.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class TinyStatementAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TinyStatementAttribute"/> class.
		/// </summary>
		/// <param name="statementName">The name of the statement that will be used in game world scripts.</param>
		/// <param name="context">The coding context for the statement.</param>
		public TinyStatementAttribute(string statementName, CodingContext context)
		{
			// The name is validated here. TinyScript registers the statement under exactly this
			// name, and Inherited = false means subclasses need their own attribute to be
			// registered.
			if (string.IsNullOrWhiteSpace(statementName))
			{
				throw new ArgumentException("The statement name is null, empty or contain white spaces only.", nameof(statementName));
			}

			Context = context;
			StatementName = statementName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TinyStatementAttribute"/> class for the default
		/// context, <see cref="CodingContext.Any"/>.
		/// </summary>
		/// <param name="statementName">The name of the statement that will be used in game world scripts.</param>
		public TinyStatementAttribute(string statementName) : this(statementName, CodingContext.Any)
		{
		}

		/// <summary>
		/// Gets the statement coding context.
		/// </summary>
		public CodingContext Context { get; private set; }

		/// <summary>
		/// Gets the name of the statement.
		/// </summary>
		public string StatementName { get; private set; }
	}
}
