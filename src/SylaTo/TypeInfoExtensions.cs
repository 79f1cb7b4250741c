using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SylaTo
{
    /// <summary>
    /// Reflection helpers.
    /// </summary>
    public static class TypeInfoExtensions
    {
        /// <summary>
        /// Gets the attributes of type <typeparamref name="T"/> declared on the type or inherited
        /// from its bases; none for a null type.
        /// </summary>
        public static IEnumerable<T> GetCustomAttributesSafely<T>(this TypeInfo typeInfo)
        {
            if (typeInfo == null)
                return Enumerable.Empty<T>();
            return typeInfo.GetCustomAttributes(typeof(T), true).OfType<T>();
        }
    }
}
