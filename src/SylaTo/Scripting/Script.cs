using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace SylaTo.Scripting
{
	// API for ScriptLibrary and ScriptMachine:
	// - new Script(scriptType, name, sourceFile[, fullName, entityName, entityClassName, verb]);
	//   fullName defaults to "{ScriptType}:{name}" and must be unique (saves store it and
	//   ScriptLibrary.GetScript(string) finds a script by it); entityName defaults to name for
	//   Room, Thing, LoadThing, EnterRoom, ExitRoom and Outcome scripts (the target's base name)
	//   and to null otherwise; entityClassName (the [TinyEntity] class CreateEntity makes)
	//   defaults to name. IsInstantiable and IsTransient are set by the library after creation.
	// - AddLine(source, tokens) appends one statement line: tokens[0] is the statement name, the
	//   rest its clauses, flags and "await" as StatementArgs reads them.
	// - Compile() (re)creates Statements from the lines through TinyScript.CreateStatement.
	//   Statement constructors resolve names at once, so every Script object must exist (routines)
	//   and a declaration's entity must be created (CreateEntity) before its script compiles.
	//   Work done in OnExecute (song, soundcue, "=>" property sets) happens only when the script
	//   runs, so session scripts must run before scripts naming their songs or cues compile, and a
	//   declaration runs after CreateEntity + Compile.
	// - Statements is the compiled list in line order; the machine sets IsCompleted to false when
	//   it starts the script and to true when the script ends.
	// - Commands: Command.CanBeginExecution() (wait before executing), Execute(); for an
	//   AwaitableCommand, MustAwait (await keyword or [ForceAwait]), then Update(gameTime) each frame
	//   while IsAwaiting, then CompleteExecution(). SelectionStatement.Evaluate() for conditions;
	//   StatementType tells If/Restart/Return/commands apart.

	/// <summary>
	/// A compiled script: a session or dynamic-things script, a room or thing declaration, or an
	/// outcome, a routine or a room/thing event.
	/// </summary>
	public sealed class Script
	{
		private readonly List<(string Source, string[] Tokens)> lines = new List<(string, string[])>();
		private readonly List<Statement> statements = new List<Statement>();

		internal Script(ScriptType scriptType, string name, string sourceFile, string fullName = null,
			string entityName = null, string entityClassName = null, string verb = null)
		{
			ScriptType = scriptType;
			Name = name ?? throw new ArgumentNullException(nameof(name));
			SourceFile = sourceFile;
			FullName = fullName ?? scriptType + ":" + name;
			EntityClassName = entityClassName ?? name;
			Verb = verb;
			EntityName = entityName ?? (scriptType switch
			{
				ScriptType.Room or ScriptType.Thing or ScriptType.LoadThing or ScriptType.EnterRoom
					or ScriptType.ExitRoom or ScriptType.Outcome => name,
				_ => null
			});
		}

		/// <summary>
		/// Outcomes can run for the instance the player acts on, and instantiable thing
		/// declarations for each new instance.
		/// </summary>
		public bool CanSetTargetEntity => HasEntityContext
			&& (ScriptType == ScriptType.Outcome || (ScriptType == ScriptType.Thing && IsInstantiable));

		/// <summary>
		/// Gets the simple name of the entity class a declaration creates.
		/// </summary>
		public string EntityClassName { get; }

		/// <summary>
		/// Gets the name of the entity "this" stands for, or null.
		/// </summary>
		public string EntityName { get; private set; }

		public string FullName { get; }

		public bool HasEntityContext => EntityName != null;

		public bool IsCompleted { get; internal set; }

		/// <summary>
		/// Room and thing scripts declare the entity they are named after.
		/// </summary>
		public bool IsDeclaration => ScriptType == ScriptType.Room || ScriptType == ScriptType.Thing;

		/// <summary>
		/// Gets whether dynamic instances can be made from this thing declaration.
		/// </summary>
		public bool IsInstantiable { get; internal set; }

		/// <summary>
		/// Gets whether the instances of this thing declaration are never saved.
		/// </summary>
		public bool IsTransient { get; internal set; }

		public string Name { get; }

		public ScriptType ScriptType { get; }

		public string SourceFile { get; }

		public IReadOnlyList<Statement> Statements => statements;

		/// <summary>
		/// Gets the verb of an outcome, or null.
		/// </summary>
		public string Verb { get; }

		internal void AddLine(string source, string[] tokens)
		{
			if (tokens == null || tokens.Length == 0)
			{
				throw new ArgumentException("A statement line needs at least one token.", nameof(tokens));
			}

			lines.Add((source, tokens));
		}

		/// <summary>
		/// Creates the statements again from the source lines. Errors name the source file, the
		/// script and the line.
		/// </summary>
		public void Compile()
		{
			statements.Clear();
			foreach (var (source, tokens) in lines)
			{
				Statement statement = null;
				try
				{
					statement = GameSession.Current.TinyScript.CreateStatement(tokens[0], this, source, new StatementArgs(tokens));
				}
				catch (TargetInvocationException e) when (e.InnerException != null)
				{
					// The statement constructor failed. ScriptExceptionBuilder messages name the line
					// already; others (a property out of its coding context) get it here.
					var inner = e.InnerException;
					if ((inner is ArgumentException || inner is InvalidOperationException) && !inner.Message.StartsWith("Source File: ", StringComparison.Ordinal))
					{
						ScriptExceptionBuilder.ThrowParseError(this, source, inner.Message);
					}

					ExceptionDispatchInfo.Capture(inner).Throw();
				}
				catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
				{
					// Unknown statement name or a statement out of its coding context.
					ScriptExceptionBuilder.ThrowParseError(this, source, e.Message);
				}

				statements.Add(statement);
			}
		}

		/// <summary>
		/// Creates and registers the entity a declaration script declares.
		/// </summary>
		public Entity CreateEntity()
		{
			if (!IsDeclaration)
			{
				throw new InvalidOperationException("The script '" + FullName + "' does not declare an entity.");
			}

			var session = GameSession.Current;
			var entity = session.TinyScript.CreateEntity(EntityClassName, EntityName);
			if (entity == null)
			{
				throw new InvalidOperationException("The entity class '" + EntityClassName + "' is not registered.");
			}

			if (session.GetEntity(entity.Name) != entity)
			{
				session.RegisterEntity(entity);
			}

			return entity;
		}

		/// <summary>
		/// Makes "this" and the bare property names of the script refer to the named entity.
		/// </summary>
		public void SetTargetEntity(string entityName)
		{
			if (!CanSetTargetEntity)
			{
				throw new InvalidOperationException("The script '" + FullName + "' cannot change its target entity.");
			}

			EntityName = entityName ?? throw new ArgumentNullException(nameof(entityName));
		}
	}
}
