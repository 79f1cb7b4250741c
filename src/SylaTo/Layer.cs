using System;
using System.Collections.Generic;

namespace SylaTo
{
    /// <summary>
    /// Defines an object that represents the drawing layer of an object. A layer is
    /// also used to determine if the object visible within a zone.
    /// </summary>
    public sealed class Layer
    {
        /// <summary>
        /// Process-wide registry that only RegisterLayer fills. Lookups scan it in order, and
        /// nothing here ever removes a layer.
        /// </summary>
        private static readonly List<Layer> layers = new List<Layer>();

        /// <summary>
        /// Initializes a new instance of the Layer class.
        /// </summary>
        /// <param name="name">
        /// A string that represents the name of the layer. Must be unique.
        /// </param>
        /// <param name="allowParallax">
        /// True to allow parallax scrolling, false to disable it for this layer.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The name is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// A Layer instance with the same name already exist.
        /// </exception>
        public Layer(string name, bool allowParallax)
        {
            Name = name ?? throw new ArgumentNullException("name");
            AllowParallax = allowParallax;

            // This only finds layers already added by RegisterLayer. A Layer built with the
            // constructor alone is never added, so it does not reserve its name.
            if (GetLayer(name) != null)
            {
                throw new ArgumentException("Layer names must be unique.", "name");
            }
        }

        /// <summary>
        /// Gets a value indicating whether parallax scrolling is allowed for this Layer.
        /// </summary>
        public bool AllowParallax
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a Layer instance by name.
        /// </summary>
        /// <param name="name">
        /// A string that represents the name of the layer to retrieve.
        /// </param>
        /// <returns>
        /// A Layer instance or null, if it cannot be found.
        /// </returns>
        public static Layer GetLayer(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // Names are compared with case-sensitive string equality, so "Back" and "back" count
            // as different layers.
            for (int i = 0; i < layers.Count; i++)
            {
                if (layers[i].Name == name)
                {
                    return layers[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the name of the Layer.
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Registers a new layer.
        /// </summary>
        /// <param name="name">
        /// A string that represents the name of the layer to register.
        /// </param>
        /// <param name="useParallax">
        /// True to support parallaxing, false otherwise.
        /// </param>
        /// <returns>
        /// The registered Layer instance.
        /// </returns>
        public static Layer RegisterLayer(string name, bool useParallax)
        {
            // The constructor throws on a duplicate name before the Add, so a failed call leaves
            // the registry unchanged.
            Layer layer = new Layer(name, useParallax);
            layers.Add(layer);

            return layer;
        }
    }
}
