using System;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents the base class for all the members that can be used inside a script.
	/// </summary>
	public abstract class TinyMember
	{
		/// <summary>
		/// Ges and sets the valid coding context for the member.
		/// </summary>
		public CodingContext Context { get; private set; }

		/// <summary>
		/// Gets the name of the member.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="TinyMember"/> class.
		/// </summary>
		protected TinyMember(string name, CodingContext context)
		{
			// A null name throws here. Empty or blank names are rejected only by subclasses that
			// check for them.
			Name = name ?? throw new ArgumentNullException(nameof(name));
			Context = context;
		}

		/// <summary>
		/// Returns a <see cref="String"/> that represents this instance.
		/// </summary>
		public override string ToString()
		{
			// Members print as their script names.
			return Name;
		}
	}
}
