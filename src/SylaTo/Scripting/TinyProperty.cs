using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents a property that scripts can read and set, as in "=> Door.IsLocked = true".
	/// </summary>
	public sealed class TinyProperty : TinyMember
	{
		private readonly PropertyInfo propertyInfo;

		internal TinyProperty(string name, PropertyInfo propertyInfo, CodingContext context)
			: base(name, context)
		{
			this.propertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
		}

		/// <summary>
		/// Gets the type of the property.
		/// </summary>
		public Type PropertyType => propertyInfo.PropertyType;

		public object GetValue(object entity)
		{
			return propertyInfo.GetValue(entity);
		}

		/// <summary>
		/// Parses the script text as a value of the property type and assigns it. With a null
		/// entity the text is only checked, so bad values are reported when the script compiles.
		/// Errors are reported against the caller.
		/// </summary>
		public void SetValue(Statement caller, object entity, string value)
		{
			if (caller == null)
			{
				throw new ArgumentNullException(nameof(caller));
			}

			if (!propertyInfo.CanWrite)
			{
				ScriptExceptionBuilder.ThrowInvalidOperationError(caller, "The '" + Name + "' property is read-only.");
			}

			var result = ParseValue(caller, entity, value);
			if (entity != null)
			{
				propertyInfo.SetValue(entity, result);
			}
		}

		/// <summary>
		/// Uses the Parser syntax of each type. Strings may be quoted ("null" is null); entities,
		/// routines and sound cues are given by name; atlases by their name in the room's or the
		/// session's content library; enums by member name. In a Vector2, "x" or "y" keeps that
		/// component of the current value.
		/// </summary>
		internal object ParseValue(Statement caller, object entity, string value)
		{
			var type = PropertyType;
			if (type == typeof(string))
			{
				if (value == "null")
				{
					return null;
				}

				return value.StartsWith("\"", StringComparison.Ordinal) ? Parser.ParseQuotedString(caller, value) : value;
			}

			if (type == typeof(bool))
			{
				return Parser.ParseBoolean(caller, value);
			}

			if (type == typeof(int))
			{
				return Parser.ParseInt32(caller, value);
			}

			if (type == typeof(long))
			{
				return Parser.ParseInt64(caller, value);
			}

			if (type == typeof(float))
			{
				return Parser.ParseFloat(caller, value);
			}

			if (type == typeof(Vector2))
			{
				var current = entity != null && propertyInfo.CanRead ? (Vector2)GetValue(entity) : Vector2.Zero;
				return Parser.ParsePosition(caller, value, current);
			}

			if (type == typeof(Vector2[]))
			{
				return Parser.ParseVector2Array(caller, value);
			}

			if (type == typeof(Color))
			{
				return Parser.ParseColor(caller, value);
			}

			if (type == typeof(Rectangle))
			{
				return Parser.ParseRectangle(caller, value);
			}

			if (type == typeof(RectangleF))
			{
				return Parser.ParseRectangleF(caller, value);
			}

			if (type == typeof(Polygon))
			{
				return Parser.ParsePolygon(caller, value);
			}

			if (type == typeof(Int32Range))
			{
				return Parser.ParseInt32Range(caller, value);
			}

			if (type == typeof(DiceRoll))
			{
				return Parser.ParseDiceRoll(caller, value);
			}

			if (type == typeof(int[]))
			{
				return Parser.ParseInt32Array(caller, value);
			}

			if (type == typeof(float[]))
			{
				return Parser.ParseFloatArray(caller, value);
			}

			if (type == typeof(Script))
			{
				return Parser.ParseRoutine(caller, value);
			}

			if (type == typeof(SoundCue))
			{
				return Parser.ParseSoundCue(caller, value);
			}

			if (type == typeof(Atlas))
			{
				return ParseAtlas(caller, value);
			}

			if (type.IsEnum)
			{
				if (!Enum.TryParse(type, value, out var result))
				{
					ScriptExceptionBuilder.ThrowValueParseError(caller, value, type);
				}

				return result;
			}

			if (typeof(Entity).IsAssignableFrom(type))
			{
				var result = Parser.ParseEntity<Entity>(caller, value);
				if (result != null && !type.IsInstanceOfType(result))
				{
					ScriptExceptionBuilder.ThrowUnrecognizedEntityError(caller, type, value);
				}

				return result;
			}

			ScriptExceptionBuilder.ThrowInvalidOperationError(caller, "The '" + Name + "' property of type '" + type.Name + "' cannot be set by scripts.");
			return null;
		}

		private static Atlas ParseAtlas(Statement caller, string value)
		{
			if (value == "null")
			{
				return null;
			}

			var atlas = GameSession.Current.Room?.ContentLibrary?.GetAtlas(value) ?? GameSession.Current.ContentLibrary.GetAtlas(value);
			if (atlas == null)
			{
				ScriptExceptionBuilder.ThrowAssetNotFoundError(caller, value);
			}

			return atlas;
		}
	}
}
