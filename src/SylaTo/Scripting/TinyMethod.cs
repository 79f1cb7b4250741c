using System;
using System.Reflection;

namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents a method and its argument descriptions.
	/// </summary>
	public sealed class TinyMethod : TinyMember
	{
		private readonly MethodInfo methodInfo;

		internal TinyMethod(string name, MethodInfo methodInfo, CodingContext context)
			: base(name, context)
		{
			this.methodInfo = methodInfo ?? throw new ArgumentNullException(nameof(methodInfo));
		}

		/// <summary>
		/// Invokes the method that this object represents.
		/// </summary>
		/// <param name="instance">The object to invoke the method upon.</param>
		public void Invoke(object instance)
		{
			// No arguments are passed, so only parameterless methods can be invoked. Any return
			// value is discarded.
			_ = methodInfo.Invoke(instance, null);
		}
	}
}
