using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;

namespace SylaTo.Scripting
{
	/// <summary>
	/// All scripts of a session, read from one plain text source file. A line "[Type args]" starts
	/// a script, "//" starts a comment line, every other non-blank line is a statement of the
	/// current script. Scripts compile in phases, so that every name a statement resolves exists
	/// by then: declarations (session scripts, then rooms and things), dynamic things, routines
	/// and room/thing events, outcomes.
	/// </summary>
	public sealed class ScriptLibrary
	{
		private const string CompoundKeyword = "with";

		/// <summary>
		/// The routine a new session awaits first.
		/// </summary>
		private const string EntryPointRoutine = "EntryPoint";

		private readonly GameSession session;
		private readonly string path;
		private readonly List<Script> scripts = new List<Script>();
		private readonly Dictionary<string, Script> scriptsByFullName = new Dictionary<string, Script>();
		private readonly Dictionary<(ScriptType, string), Script> scriptsByName = new Dictionary<(ScriptType, string), Script>();
		private readonly Dictionary<(string Target, string State, string Verb), Script> outcomes = new Dictionary<(string, string, string), Script>();
		private readonly Dictionary<(string Target, string Object), Script> compoundOutcomes = new Dictionary<(string, string), Script>();
		private readonly Dictionary<Script, string> headers = new Dictionary<Script, string>();
		private readonly Dictionary<Script, string> outcomeStates = new Dictionary<Script, string>();

		public ScriptLibrary(GameSession session, string path)
		{
			this.session = session ?? throw new ArgumentNullException(nameof(session));
			this.path = path ?? throw new ArgumentNullException(nameof(path));
			// A relative path is read beside the game, as the content is.
			using (var reader = new StreamReader(Path.IsPathRooted(path) ? File.OpenRead(path) : TitleContainer.OpenStream(path)))
			{
				Read(reader);
			}
		}

		public IEnumerable<Script> AllScripts => scripts;

		public CompilationPhase CompilationPhase { get; private set; }

		/// <summary>
		/// Compiles and runs the declarations, creates the dynamic things, then compiles the
		/// routines and outcomes. A routine named "EntryPoint" becomes the session's entry point.
		/// </summary>
		public void Compile()
		{
			CompilationPhase = CompilationPhase.Declarations;
			foreach (var script in Where(ScriptType.Session))
			{
				CompileAndRun(script);
			}

			// Every declared entity exists before any declaration compiles, so declarations can
			// name each other. Instantiable things are created per instance only.
			var declarations = scripts.Where(s => s.IsDeclaration && !s.IsInstantiable).Select(s => (Script: s, Entity: s.CreateEntity())).ToList();
			foreach (var (script, entity) in declarations)
			{
				CompileAndRun(script);
				if (script.IsTransient)
				{
					entity.MakeTransient();
				}
			}

			CompilationPhase = CompilationPhase.DynamicThings;
			foreach (var script in Where(ScriptType.DynamicThings))
			{
				CompileAndRun(script);
			}

			CompilationPhase = CompilationPhase.Routines;
			foreach (var script in scripts.Where(s => s.ScriptType == ScriptType.Routine || s.ScriptType == ScriptType.LoadThing
				|| s.ScriptType == ScriptType.EnterRoom || s.ScriptType == ScriptType.ExitRoom))
			{
				CompileChecked(script);
			}

			CompilationPhase = CompilationPhase.Outcomes;
			foreach (var script in Where(ScriptType.Outcome))
			{
				CompileOutcome(script);
			}

			CompilationPhase = CompilationPhase.None;
			if (GetRoutine(EntryPointRoutine) != null)
			{
				session.EntryPoint = EntryPointRoutine;
			}
		}

		/// <summary>
		/// Returns the outcome of the target with no state and no verb, or null.
		/// </summary>
		public Script GetOutcome(string entityName)
		{
			return GetOutcome(entityName, null, null);
		}

		public Script GetOutcome(string entityName, string state)
		{
			return GetOutcome(entityName, state, null);
		}

		/// <summary>
		/// Exact lookup: a null or empty state and a null verb select the outcomes written without
		/// them. Dynamic instance names are looked up by their base name. Callers do the fallbacks.
		/// </summary>
		public Script GetOutcome(string entityName, string state, string verb)
		{
			if (entityName == null)
			{
				return null;
			}

			return outcomes.TryGetValue((TinyScriptSyntax.GetBaseName(entityName), state ?? string.Empty, verb ?? string.Empty), out var script) ? script : null;
		}

		/// <summary>
		/// The outcome of using the object (or the character acting) on the target; a null object
		/// selects the outcome written for any object ("with null").
		/// </summary>
		public Script GetCompoundOutcome(string targetBaseName, string objectBaseName)
		{
			if (targetBaseName == null)
			{
				return null;
			}

			var key = (TinyScriptSyntax.GetBaseName(targetBaseName), objectBaseName == null ? null : TinyScriptSyntax.GetBaseName(objectBaseName));
			return compoundOutcomes.TryGetValue(key, out var script) ? script : null;
		}

		/// <summary>
		/// The thing declaration of the base name, else the room declaration, or null.
		/// </summary>
		public Script GetDeclarationScript(string baseName)
		{
			return GetScript(ScriptType.Thing, baseName) ?? GetScript(ScriptType.Room, baseName);
		}

		public Script GetRoutine(string name)
		{
			return GetScript(ScriptType.Routine, name);
		}

		/// <summary>
		/// Finds a script by its full name, the name saves store.
		/// </summary>
		public Script GetScript(string fullName)
		{
			return fullName != null && scriptsByFullName.TryGetValue(fullName, out var script) ? script : null;
		}

		/// <summary>
		/// Finds a routine by name, or a room, thing, load-thing, enter-room or exit-room script by
		/// the name of its entity. Outcomes are found with GetOutcome.
		/// </summary>
		public Script GetScript(ScriptType scriptType, string name)
		{
			return name != null && scriptsByName.TryGetValue((scriptType, name), out var script) ? script : null;
		}

		private void Add(Script script, string header)
		{
			if (scriptsByFullName.ContainsKey(script.FullName))
			{
				Fail(script, header, "The script '" + script.FullName + "' is already declared.");
			}

			scripts.Add(script);
			scriptsByFullName.Add(script.FullName, script);
			headers.Add(script, header);
		}

		/// <summary>
		/// Compiles the script and checks that its if, else and endif lines pair up.
		/// </summary>
		private void CompileChecked(Script script)
		{
			script.Compile();
			var depth = 0;
			foreach (var statement in script.Statements)
			{
				if (statement.StatementType == StatementType.If)
				{
					depth++;
				}
				else if ((statement.StatementType == StatementType.Else || statement.StatementType == StatementType.Endif) && depth == 0)
				{
					ScriptExceptionBuilder.ThrowParseError(statement, "'" + statement.Name + "' has no matching 'if'.");
				}
				else if (statement.StatementType == StatementType.Endif)
				{
					depth--;
				}
			}

			if (depth > 0)
			{
				Fail(script, headers[script], "An 'if' has no matching 'endif'.");
			}
		}

		private void CompileAndRun(Script script)
		{
			CompileChecked(script);
			session.ScriptMachine.DoScript(script);
		}

		/// <summary>
		/// A state must be declared on the target. An outcome for a base name that only dynamic
		/// instances carry compiles against its first instance.
		/// </summary>
		private void CompileOutcome(Script script)
		{
			var target = session.GetEntity(script.EntityName);
			if (target == null && script.CanSetTargetEntity)
			{
				target = session.AllEntities.FirstOrDefault(e => e.BaseName == script.EntityName);
				if (target != null)
				{
					script.SetTargetEntity(target.Name);
				}
			}

			if (outcomeStates.TryGetValue(script, out var state) && target is Thing thing && !thing.IsStateDeclared(state))
			{
				Fail(script, headers[script], "The state '" + state + "' is not declared.");
			}

			CompileChecked(script);
		}

		/// <summary>
		/// Builds the script a header declares and files it for lookup.
		/// </summary>
		private Script CreateScript(string header, int lineNumber)
		{
			var args = header.Substring(1, header.Length - 2).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (args.Length == 0 || !Enum.TryParse<ScriptType>(args[0], false, out var scriptType))
			{
				throw LineError(header, lineNumber, "'" + (args.Length > 0 ? args[0] : header) + "' is not a valid script type.");
			}

			var arguments = args.Skip(1).ToArray();
			Script script;
			switch (scriptType)
			{
				case ScriptType.Session:
				case ScriptType.DynamicThings:
					// Several session or dynamic-things scripts may exist; they run in file order.
					CheckArgumentCount(header, lineNumber, arguments, 0, 0);
					script = new Script(scriptType, scriptType + "-" + lineNumber.ToString(System.Globalization.CultureInfo.InvariantCulture), path);
					Add(script, header);
					return script;

				case ScriptType.Room:
				case ScriptType.Thing:
					{
						// [Room Name [Class]], [Thing Name [Class] [Instantiable] [Transient]]
						var keywords = arguments.Skip(1).Where(a => a == "Instantiable" || a == "Transient").ToList();
						var names = arguments.Where(a => !keywords.Contains(a)).ToArray();
						CheckArgumentCount(header, lineNumber, names, 1, 2);
						if (keywords.Count > 0 && scriptType == ScriptType.Room)
						{
							throw LineError(header, lineNumber, "'" + keywords[0] + "' is not a valid keyword.");
						}

						CheckName(header, lineNumber, names[0]);
						script = new Script(scriptType, names[0], path, entityClassName: names.Length > 1 ? names[1] : null);
						script.IsInstantiable = keywords.Contains("Instantiable");
						script.IsTransient = keywords.Contains("Transient");
						if (!session.TinyScript.IsEntityClassRegistered(script.EntityClassName))
						{
							throw LineError(header, lineNumber, "The entity class '" + script.EntityClassName + "' is not declared.");
						}

						break;
					}

				case ScriptType.Outcome:
					return CreateOutcome(header, lineNumber, arguments);

				default:
					// [Routine Name], [LoadThing Name], [EnterRoom Name], [ExitRoom Name]
					CheckArgumentCount(header, lineNumber, arguments, 1, 1);
					CheckName(header, lineNumber, arguments[0]);
					script = new Script(scriptType, arguments[0], path);
					break;
			}

			Add(script, header);
			scriptsByName.Add((scriptType, script.Name), script);
			return script;
		}

		/// <summary>
		/// [Outcome Target [State] [Verb]] or [Outcome Target with Object|null]. A registered verb
		/// as the last word is the verb; a word before it is the state.
		/// </summary>
		private Script CreateOutcome(string header, int lineNumber, string[] arguments)
		{
			CheckArgumentCount(header, lineNumber, arguments, 1, 3);
			var target = arguments[0];
			CheckName(header, lineNumber, target);
			var fullName = ScriptType.Outcome + ":" + string.Join(" ", arguments);
			Script script;
			if (arguments.Length == 3 && arguments[1] == CompoundKeyword)
			{
				var obj = arguments[2] == "null" ? null : arguments[2];
				if (obj != null)
				{
					CheckName(header, lineNumber, obj);
				}

				script = new Script(ScriptType.Outcome, target, path, fullName);
				Add(script, header);
				compoundOutcomes.Add((target, obj), script);
				return script;
			}

			string state = null;
			string verb = null;
			if (arguments.Length > 1 && session.TinyScript.IsRegisteredVerb(arguments[arguments.Length - 1]))
			{
				verb = arguments[arguments.Length - 1];
			}
			else if (arguments.Length == 3)
			{
				throw LineError(header, lineNumber, "'" + arguments[2] + "' is not a registered verb.");
			}

			if (arguments.Length == (verb == null ? 2 : 3))
			{
				state = arguments[1];
				CheckName(header, lineNumber, state);
			}

			script = new Script(ScriptType.Outcome, target, path, fullName, verb: verb);
			Add(script, header);
			outcomes.Add((target, state ?? string.Empty, verb ?? string.Empty), script);
			if (state != null)
			{
				outcomeStates.Add(script, state);
			}

			return script;
		}

		private void Read(TextReader reader)
		{
			Script script = null;
			var lineNumber = 0;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				lineNumber++;
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal))
				{
					continue;
				}

				// "[+] option" and "[-] option" are statements, not headers.
				if (line.Length > 2 && line[0] == '[' && char.IsLetter(line[1]) && line[line.Length - 1] == ']')
				{
					script = CreateScript(line, lineNumber);
					continue;
				}

				if (script == null)
				{
					throw LineError(line, lineNumber, "A statement must follow a script header such as [Routine Name].");
				}

				script.AddLine(line, Tokenize(script, line));
			}
		}

		/// <summary>
		/// Splits a line at spaces and tabs outside double quotes; a quoted text stays one token
		/// with its quotes.
		/// </summary>
		private static string[] Tokenize(Script script, string line)
		{
			var tokens = new List<string>();
			var token = new StringBuilder();
			var quoted = false;
			foreach (var c in line)
			{
				if (c == '"')
				{
					quoted = !quoted;
				}

				if (!quoted && (c == ' ' || c == '\t'))
				{
					if (token.Length > 0)
					{
						tokens.Add(token.ToString());
						token.Clear();
					}
				}
				else
				{
					token.Append(c);
				}
			}

			if (quoted)
			{
				ScriptExceptionBuilder.ThrowUnrecognizedTokenError(script, line, token.ToString());
			}

			tokens.Add(token.ToString());
			return tokens.ToArray();
		}

		private IEnumerable<Script> Where(ScriptType scriptType)
		{
			return scripts.Where(s => s.ScriptType == scriptType).ToList();
		}

		private void CheckArgumentCount(string header, int lineNumber, string[] arguments, int min, int max)
		{
			if (arguments.Length < min || arguments.Length > max)
			{
				throw LineError(header, lineNumber, "Wrong number of words in the script header.");
			}
		}

		private void CheckName(string header, int lineNumber, string name)
		{
			var error = NameValidator.Validate(name);
			if (error != NameValidationError.None)
			{
				throw LineError(header, lineNumber, "'" + name + "': " + NameValidator.GetErrorMessage(error));
			}
		}

		private void Fail(Script script, string header, string message)
		{
			ScriptExceptionBuilder.ThrowParseError(script, header, message);
		}

		/// <summary>
		/// Reports a header or a line outside any script, in the format of ScriptExceptionBuilder.
		/// </summary>
		private InvalidOperationException LineError(string line, int lineNumber, string message)
		{
			return new InvalidOperationException("Source File: " + path + " (line " + lineNumber.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")"
				+ "\nScript: \nSource Line: " + line + "\nError: " + message);
		}
	}
}
