/*
 * Holds the registry that scripts resolve names against: statements, entity classes, entity
 * macros, constants, tags, verbs and the session's own scripted properties and methods. The
 * constructor reflects over the session's runtime type to collect members marked with the tiny
 * property and method attributes. RegisterAssembly then scans an assembly for statement and entity
 * classes, and both it and RegisterEntityMacro throw once the session is initialized. A macro can
 * be registered only for an entity class whose simple name is already registered, so the assembly
 * holding that class must be registered first. CreateStatement checks the statement's coding
 * context against the script type before it builds the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SylaTo.Scripting
{
	internal class TinyScript
	{
		private readonly GameSession gameSession;
		private readonly Dictionary<string, string> constants = new();
		/// <summary>
		/// Keyed by Type, but CreateEntity and IsEntityClassRegistered match on Type.Name only,
		/// without the namespace.
		/// </summary>
		private readonly Dictionary<Type, TinyEntity> entityClasses = new();
		private readonly Dictionary<string, TinyEntityMacro> entityMacros = new();
		private readonly Dictionary<string, TinyMethod> sessionMethods = new();
		private readonly Dictionary<string, TinyProperty> sessionProperties = new();
		private readonly Dictionary<string, TinyStatement> statements = new();
		private readonly Dictionary<string, Tag> tags = new();
		private readonly HashSet<string> verbs = new();

		internal TinyScript(GameSession gameSession)
		{
			this.gameSession = gameSession;

			// Inspect the members of the session
			var properties = gameSession.GetType().GetRuntimeProperties();

			foreach (var propertyInfo in properties)
			{
				var propertyAttribute = propertyInfo.GetCustomAttribute<TinyPropertyAttribute>();

				if (propertyAttribute != null)
				{
					// Create a TinyProperty instance and save it for later access
					var property = new TinyProperty(propertyInfo.Name, propertyInfo, propertyAttribute.Context);
					// The indexer replaces any earlier property of the same name instead of
					// throwing.
					sessionProperties[propertyInfo.Name] = property;
				}
			}

			var methods = gameSession.GetType().GetRuntimeMethods();

			foreach (var methodInfo in methods)
			{
				var methodAttribute = methodInfo.GetCustomAttribute<TinyMethodAttribute>();

				if (methodAttribute != null)
				{
					// Create a TinyMethod instance and save it for later access
					var method = new TinyMethod(methodInfo.Name, methodInfo, methodAttribute.Context);
					// Methods sharing a name, such as overloads, keep only the last one
					// enumerated.
					sessionMethods[method.Name] = method;
				}
			}
		}

		internal static void CheckCodingContext(string memberName, CodingContext context, ScriptType scriptType)
		{
			// Any is valid in every script type, so it skips all further checks.
			if (context == CodingContext.Any)
			{
				return;
			}

			// For example, context Execution with a Room script falls to the default arm,
			// IsValidContext returns false and the exception below is thrown.
			var result = context switch
			{
				CodingContext.Session => IsValidContext(CodingContext.Session, scriptType),
				CodingContext.SessionOrExecution => IsValidContext(CodingContext.Session, scriptType) || IsValidContext(CodingContext.Execution, scriptType),
				CodingContext.DynamicThings => IsValidContext(CodingContext.DynamicThings, scriptType),
				_ => IsValidContext(context, scriptType)
			};

			if (!result)
			{
				throw new InvalidOperationException($"Coding context out of scope. The valid context for '{memberName}' is '{context}'");
			}
		}

		private static bool IsValidContext(CodingContext context, ScriptType scriptType)
		{
			// Execution covers five script types. Any and SessionOrExecution fall to the false arm
			// here, so callers must split them first, as CheckCodingContext does.
			return context switch
			{
				CodingContext.Session => scriptType == ScriptType.Session,
				CodingContext.EntityDeclaration => scriptType == ScriptType.Room || scriptType == ScriptType.Thing,
				CodingContext.RoomDeclaration => scriptType == ScriptType.Room,
				CodingContext.ThingDeclaration => scriptType == ScriptType.Thing,
				CodingContext.DynamicThings => scriptType == ScriptType.DynamicThings,
				CodingContext.Execution => (scriptType == ScriptType.EnterRoom || scriptType == ScriptType.ExitRoom
					|| scriptType == ScriptType.Outcome || scriptType == ScriptType.Routine || scriptType == ScriptType.LoadThing),
				_ => false
			};
		}

		private void RegisterEntityClass(Type type)
		{
			if (!typeof(Entity).IsAssignableFrom(type))
			{
				throw new ArgumentException("The supplied type is not an entity.", nameof(type));
			}

			// Registering the same type twice keeps the first TinyEntity.
			if (!entityClasses.ContainsKey(type))
			{
				entityClasses.Add(type, new TinyEntity(type));
			}
		}

		private void RegisterStatement(string name, Type statementType, CodingContext codingContext)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}

			// A later statement with the same name replaces the earlier one, even across
			// assemblies.
			statements[name] = new TinyStatement(name, statementType, codingContext);
		}

		internal Entity CreateEntity(string typeName, string entityName)
		{
			// The first class in dictionary enumeration order whose simple name matches wins, and
			// null comes back when none matches.
			foreach (var entityClass in entityClasses)
			{
				if (entityClass.Key.Name == typeName)
				{
					return entityClass.Value.CreateInstance(entityName);
				}
			}

			return null;
		}

		internal Statement CreateStatement(string name, Script script, string source, StatementArgs args)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}

			if (!statements.ContainsKey(name))
			{
				throw new ArgumentException("Unrecognized command '" + name + "'.");
			}

			var statement = statements[name];

			// Throws before any statement instance is constructed if the script type is outside
			// the statement's context.
			CheckCodingContext(statement.Name, statement.Context, script.ScriptType);

			return statement.CreateInstance(script, source, args);
		}

		internal void DeclareConstant(string name, string value)
		{
			NameValidator.Validate(name);

			// Add throws ArgumentException when the name is already declared.
			constants.Add(name, value);
		}

		internal void DeclareTag(string name, bool value)
		{
			if (tags.ContainsKey(name))
			{
				throw new InvalidOperationException("The tag '" + name + "' is already declared.");
			}

			tags.Add(name, new Tag(name, value));
		}

		internal string GetConstantValue(string name)
		{
			// Throws KeyNotFoundException for an undeclared name, so check IsConstantDefined
			// first.
			return constants[name];
		}

		internal Entity GetEntityFromMacro(string name)
		{
			// Throws KeyNotFoundException for an unregistered macro, whereas GetEntityMacro
			// returns null.
			return entityMacros[name].GetEntity();
		}

		internal TinyEntityMacro GetEntityMacro(string name)
		{
			return entityMacros.TryGetValue(name, out var macro) ? macro : null;
		}

		internal TinyMethod GetMethod(Type type, string name)
		{
			// The type must equal the session's runtime type exactly. Any other type is looked up
			// among the entity classes.
			if (type == gameSession.GetType())
			{
				return GetSessionMethod(name);
			}

			if (!entityClasses.TryGetValue(type, out var entityClass))
			{
				return null;
			}

			return entityClass.GetMethod(name);
		}

		internal TinyProperty GetProperty(Type type, string name)
		{
			if (type == gameSession.GetType())
			{
				return GetSessionProperty(name);
			}

			if (!entityClasses.TryGetValue(type, out var entityClass))
			{
				return null;
			}

			return entityClass.GetProperty(name);
		}

		internal TinyMethod GetSessionMethod(string name)
		{
			return sessionMethods.TryGetValue(name, out var method) ? method : null;
		}

		internal TinyProperty GetSessionProperty(string name)
		{
			return sessionProperties.TryGetValue(name, out var property) ? property : null;
		}

		internal Tag GetTag(string name)
		{
			return tags.TryGetValue(name, out var tag) ? tag : null;
		}

		internal Tag[] GetTags()
		{
			// Returns a snapshot array in dictionary order, so changing it leaves the registered
			// tags untouched.
			var values = new Tag[tags.Count];
			tags.Values.CopyTo(values, 0);

			return values;
		}

		internal Type GetTypeFromEntityMacro(string name)
		{
			return entityMacros[name].EntityMacroType;
		}

		internal static bool IsConstant(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}

			// A constant reference is any value with a leading '%', for example "%gold".
			return value.StartsWith("%", StringComparison.OrdinalIgnoreCase);
		}

		internal bool IsConstantDefined(string name)
		{
			return constants.ContainsKey(name);
		}

		internal bool IsEntityClassRegistered(string name)
		{
			foreach (var entityClass in entityClasses)
			{
				if (entityClass.Key.Name == name)
				{
					return true;
				}
			}

			return false;
		}

		internal static bool IsMembershipOp(string value)
		{
			// Only these two exact, case-sensitive spellings count.
			return value == "in" || value == "not-in";
		}

		internal bool IsRegisteredEntityMacro(string value)
		{
			return entityMacros.ContainsKey(value);
		}

		internal bool IsRegisteredVerb(string verb)
		{
			return verbs.Contains(verb);
		}

		internal static bool IsReservedWord(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}

			// Enum.IsDefined compares against ScriptType member names case-sensitively, so "Room"
			// is reserved but "room" is not.
			return Enum.IsDefined(typeof(ScriptType), value);
		}

		internal bool IsTagDefined(string name)
		{
			return tags.ContainsKey(name);
		}

		internal void RegisterAssembly(Assembly assembly)
		{
			if (gameSession.IsInitialized)
			{
				throw new InvalidOperationException("This operation cannot be performed once the session is started.");
			}

			foreach (var type in assembly.GetTypes())
			{
				// A type carrying both attributes is registered both as a statement and as an
				// entity class.
				var scriptStatementAttribute = type.GetTypeInfo().GetCustomAttribute<TinyStatementAttribute>();

				if (scriptStatementAttribute != null)
				{
					RegisterStatement(scriptStatementAttribute.StatementName, type,
						scriptStatementAttribute.Context);
				}

				var scriptEntityAttribute = type.GetTypeInfo().GetCustomAttribute<TinyEntityAttribute>();

				if (scriptEntityAttribute != null)
				{
					// Throws if a marked type doesn't derive from Entity, which stops the scan.
					// Anything registered earlier in the loop stays registered.
					RegisterEntityClass(type);
				}
			}
		}

		internal void RegisterEntityMacro(string name, Type entityType, Func<Entity> getValue)
		{
			if (gameSession.IsInitialized)
			{
				throw new InvalidOperationException("This operation is allowed during session initialization.");
			}

			if (!IsEntityClassRegistered(entityType.Name))
			{
				throw new InvalidOperationException("The type of the entity is not registered.");
			}

			if (entityMacros.ContainsKey(name))
			{
				throw new ArgumentException("An entity class with the same name already exists.");
			}

			// The TinyEntityMacro constructor also requires the name to start with '$'.
			entityMacros.Add(name, new TinyEntityMacro(name, entityType, getValue));
		}

		internal void RegisterVerb(string verb)
		{
			if (string.IsNullOrWhiteSpace(verb))
			{
				throw new ArgumentException("Value is null, empty or contains whitespaces only.", nameof(verb));
			}

			// HashSet.Add ignores duplicates, and verbs are compared case-sensitively.
			verbs.Add(verb);
		}
	}
}
