using System;

namespace SylaTo
{
    /// <summary>
    /// Provides a base class for the attributes that define that a class or
    /// a class property should be serialized and deserialized.
    /// </summary>
    public abstract class PersistentPropertyBaseAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the PersistentPropertyBaseAttribute class.
        /// </summary>
        /// <param name="defaultValue">
        /// The default value for the property.
        /// </param>
        /// <param name="storageName">
        /// The name of the XML attribute that represents the value.
        /// If null, uses the name of the property.
        /// </param>
        /// <param name="preserve">
        /// True to preserve the value of the property if missing from the XML document.
        /// </param>
        protected PersistentPropertyBaseAttribute(object defaultValue = null, string storageName = null, bool preserve = false)
        {
            // PropertySerializer reads DefaultValue only for bool properties. Other types use
            // fixed defaults such as 0, Vector2.Zero or Sprite.DefaultColor.
            DefaultValue = defaultValue;
            // When this is null, the serializer uses the property name as the XML attribute name.
            StorageName = storageName;
            // Preserve is consulted only when the XML attribute is absent on load. A present
            // attribute always overwrites the value.
            Preserve = preserve;
        }

        /// <summary>
        /// Gets the default value for the property.
        /// </summary>
        public object DefaultValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating if the old value of the property must be
        /// preserved if a new value is not present in the XML document.
        /// </summary>
        public bool Preserve
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the XML attribute that represents the value of the
        /// property in an XML document.
        /// </summary>
        public string StorageName
        {
            get;
            private set;
        }
    }
}
