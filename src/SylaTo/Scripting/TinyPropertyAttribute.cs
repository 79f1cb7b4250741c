using System;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents an attribute to mark a property that can be read and
	/// eventually written from scripts inside the game world.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class TinyPropertyAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TinyPropertyAttribute"/> class.
		/// </summary>
		/// <param name="context">The coding context for this property.</param>
		public TinyPropertyAttribute(CodingContext context)
		{
			// TinyScript copies this context into the TinyProperty it builds for each marked
			// session property.
			Context = context;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TinyPropertyAttribute"/> class for the default
		/// context, <see cref="CodingContext.Any"/>.
		/// </summary>
		public TinyPropertyAttribute() : this(CodingContext.Any)
		{
		}

		/// <summary>
		/// Gets the property coding context.
		/// </summary>
		public CodingContext Context { get; private set; }
	}
}
