using System;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents an attribute to mark a method that can be invoked
	/// from scripts inside the game world.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class TinyMethodAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TinyMethodAttribute"/> class.
		/// </summary>
		/// <param name="context">The coding context for this method.</param>
		public TinyMethodAttribute(CodingContext context)
		{
			// TinyScript copies this context into the TinyMethod it builds for each marked session
			// method.
			Context = context;
		}

		/// <summary>
		/// Gets the method coding context.
		/// </summary>
		public CodingContext Context { get; private set; }
	}
}
