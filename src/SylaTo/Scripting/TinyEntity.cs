/*
 * Uses reflection to build a catalog of an Entity type's script-visible members. The constructor
 * collects properties marked with TinyProperty, properties named by TinyPropertyInherited
 * attributes on the type, and methods marked with TinyMethod. It then checks that each
 * PersistentInheritedProperty name exists on the type. Lookups use exact names and return null
 * when nothing matches. CreateInstance builds an entity through a constructor that takes the
 * entity name.
 */
namespace SylaTo.Scripting
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using TinyEngine;

    #endregion

    internal class TinyEntity
    {
        private readonly Dictionary<string, TinyMethod> methods = new Dictionary<string, TinyMethod>();
        private readonly Dictionary<string, TinyProperty> properties = new Dictionary<string, TinyProperty>();

        internal TinyEntity(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            // Only Entity types or their subclasses are accepted, so CreateInstance can cast its
            // result to Entity.
            if (!typeof(Entity).IsAssignableFrom(type))
                throw new ArgumentException("The supplied type is not an entity.", nameof(type));

            Type = type;
            
            foreach (PropertyInfo pi in type.GetRuntimeProperties())
            {
                TinyPropertyAttribute attrib = pi.GetCustomAttribute<TinyPropertyAttribute>();
                if (attrib != null)
                {
                    var prog = new TinyProperty(pi.Name, pi, attrib.Context);
                    // Keyed by name, so a later property with the same name overwrites an earlier
                    // entry.
                    properties[pi.Name] = prog;
                }
            }

            // Adds properties that the type's attributes name but that are not marked directly. A
            // name already registered from a marked property throws InvalidOperationException.
            foreach(TinyPropertyInheritedAttribute attrib in type.GetTypeInfo().GetCustomAttributesSafely<TinyPropertyInheritedAttribute>())
            {
                PropertyInfo pi = type.GetProperty(attrib.PropertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                var prog = new TinyProperty(pi.Name, pi, attrib.Context);
                if (properties.ContainsKey(pi.Name))
                    throw new InvalidOperationException();

                properties[pi.Name] = prog;
	        }

            foreach (MethodInfo mi in type.GetRuntimeMethods())
            {
                TinyMethodAttribute attrib = mi.GetCustomAttribute<TinyMethodAttribute>();
                if (attrib != null)
                {
                    var prog = new TinyMethod(mi.Name, mi, attrib.Context);
                    // Methods are keyed by name only, so among overloads carrying the attribute,
                    // the last one enumerated is kept.
                    methods[prog.Name] = prog;
                }
            }

            // validate properties
            var pinfos = type.GetTypeInfo().GetCustomAttributesSafely<PersistentInheritedPropertyAttribute>();
            foreach (PersistentInheritedPropertyAttribute pinfo in pinfos)
            {
                // Construction fails with the property and type names when a declared persistent
                // property is not found.
                if (type.GetRuntimeProperty(pinfo.PropertyName) == null)
                    throw new InvalidOperationException(string.Concat("The property '", pinfo.PropertyName, "' does not exist in the type '", type.FullName, "'."));
            }
        }

        internal Entity CreateInstance(string entityName)
        {
            // The type needs a constructor with one string parameter; otherwise Activator throws
            // MissingMethodException.
            return Activator.CreateInstance(Type, new object[] { entityName }) as Entity;
        }

        internal TinyMethod GetMethod(string name)
        {
            TinyMethod value;
            // The dictionaries use the default comparer, so lookups are case-sensitive.
            if (methods.TryGetValue(name, out value))
                return value;
        
            return null;
        }

        internal TinyProperty GetProperty(string name)
        {
            TinyProperty value;
            if (properties.TryGetValue(name, out value))
                return value;

            return null;
        }

        internal Type Type
        {
            get;
            private set;
        }
    }
}
