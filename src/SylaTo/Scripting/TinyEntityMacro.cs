using System;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents an entity macro and its value.
	/// </summary>
	public sealed class TinyEntityMacro : TinyMember
	{
		private readonly Func<Entity> getValue;

		/// <summary>
		/// Macros are always given the Execution context, whatever their type.
		/// </summary>
		internal TinyEntityMacro(string name, Type entityMacroType, Func<Entity> getValue)
			: base(name, CodingContext.Execution)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentException("The supplied name is null, empty or contains whitespaces only.", nameof(name));
			}

			// Macro names must begin with '$', which is how scripts tell them apart from other
			// names.
			if (!name.StartsWith("$", StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("The name of an entity macro must start with the '$' prefix.", nameof(name));
			}

			EntityMacroType = entityMacroType ?? throw new ArgumentNullException(nameof(entityMacroType));
			this.getValue = getValue ?? throw new ArgumentNullException(nameof(getValue));
		}

		internal Type EntityMacroType { get; private set; }

		/// <summary>
		/// During initialization the getter is not called. The first entity of EntityMacroType is
		/// returned instead. In every other session state the getter supplies the value.
		/// </summary>
		internal Entity GetEntity()
		{
			// Are we playing the game?
			if (GameSession.Current.State != GameSessionState.Initializing)
			{
				// Return the value
				return getValue();
			}
			else
			{
				// The macro is being used in a script: return the first entity of
				// the instance
				return GameSession.Current.GetFirstEntity(EntityMacroType);
			}
		}
	}
}
