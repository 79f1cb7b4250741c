using System;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents an attribute than can be applied to a class to mark it as an entity in the
	/// game world. Entity classes are used internally, but they can also be instantiated
	/// using scripting commands like 'room' or 'thing'. An entity class must be a subclass of
	/// <see cref="Entity"/> to be valid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class TinyEntityAttribute : Attribute
	{
	}
}
