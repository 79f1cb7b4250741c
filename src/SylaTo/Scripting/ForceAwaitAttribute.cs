using System;

namespace SylaTo.Scripting
{
    /// <summary>
    /// Determines whether the Command requires the await keyword.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class ForceAwaitAttribute : Attribute
    {
        /// <summary>
        /// This is a marker only. Its presence on a class is the whole signal, and subclasses
        /// inherit it.
        /// </summary>
        public ForceAwaitAttribute()
        {

        }
    }
}
