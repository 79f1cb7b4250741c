using System;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents an attribute to mark a property of an inherited type that can be read and
	/// eventually written from scripts inside the game world.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class TinyPropertyInheritedAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TinyPropertyInheritedAttribute"/> class.
		/// </summary>
		/// <param name="propertyName">The name of the property to mark.</param>
		/// <param name="context">The coding context for the property.</param>
		public TinyPropertyInheritedAttribute(string propertyName, CodingContext context)
		{
			// A blank name throws when reflection constructs the attribute, not at compile time.
			if (string.IsNullOrWhiteSpace(propertyName))
			{
				throw new ArgumentException("Not a valid property name.", nameof(propertyName));
			}

			// AllowMultiple lets one class expose several inherited properties, with one attribute
			// per property, each carrying its own context.
			PropertyName = propertyName;
			Context = context;
		}

		/// <summary>
		/// Gets the property coding context.
		/// </summary>
		public CodingContext Context { get; private set; }

		/// <summary>
		/// Gets the name of the property.
		/// </summary>
		public string PropertyName { get; private set; }
	}
}
