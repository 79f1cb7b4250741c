using System;

namespace SylaTo
{
    /// <summary>
    /// The PersistentPropertyAttribute can be applied on a property to specify that it
    /// should be serialized using an XML attribute. The value will be persisted in the
    /// current save file and loaded automatically when this file is resumed. Any type of
    /// property can have its value persisted this way, including references to other
    /// entities such as Actors, SceneryThings or Zones. The only condition is that the
    /// property is public and that it has both a getter and a setter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class PersistentPropertyAttribute : PersistentPropertyBaseAttribute
    {
        /// <summary>
        /// Initializes a new instance of the PersistentPropertyAttribute class.
        /// </summary>
        /// <param name="defaultValue">
        /// The default value of the property. Used when serializing.
        /// </param>
        /// <param name="storageName">
        /// The name of the XML attribute that represents the value. 
        /// If null, uses the name of the property.
        /// </param>
        /// <param name="preserve">
        /// True to preserve the value of the property if missing from the XML document.
        /// </param>
        public PersistentPropertyAttribute(object defaultValue = null, string storageName = null, bool preserve = false)
            : base(defaultValue, storageName, preserve)
        {
        }
    }
}
