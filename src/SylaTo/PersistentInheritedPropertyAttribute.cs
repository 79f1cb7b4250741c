using System;

namespace SylaTo
{
    /// <summary>
    /// The PesistentInheritedPropertyAttribute can be applied on a class to specified
    /// base classes to set and serialize the value of a property that is not native
    /// to the class, but owned by another class in the hierarchy. This is useful when
    /// you want to persist a property value for a class with a base class that does
    /// not declare the property, because it should not be publicly available in that
    /// base class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class PersistentInheritedPropertyAttribute : PersistentPropertyBaseAttribute
    {
        /// <summary>
        /// Initializes a new instance of the PersistentInheritedPropertyAttribute class.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property to serialize.
        /// </param>
        /// <param name="defaultValue">
        /// The value of the property to persist, not inherited value. Used when deserializing.
        /// </param>
        /// <param name="storageName">
        /// The name of the XML attribute that represents the value.
        /// If null, uses 'propertyName'.
        /// </param>
        /// <exception cref="ArgumentException">
        /// The value for 'propertyName' is an empty string or when it only contains whitespaces.
        /// </exception>
        public PersistentInheritedPropertyAttribute(string propertyName, object defaultValue = null, string storageName = null)
            : base(defaultValue, storageName, false)
        {
            // A null name is also rejected here, with ArgumentException rather than
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentException("The name of the property cannot be null, empty or whitespaces only.", "propertyName");
            }

            // Preserve is always false for this attribute. On load, a missing XML attribute
            // therefore resets the property to its type default instead of keeping the current
            // value.
            this.PropertyName = propertyName;
        }

        /// <summary>
        /// Gets the name of the property to serialize.
        /// </summary>
        public string PropertyName
        {
            get;
            private set;
        }
    }
}
