using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TinyEngine
{
    /// <summary>
    /// Represents an image inside an atlas.
    /// </summary>
    public sealed class AtlasImage : IImage
    {
        #region Constructors

        /// <summary>
        /// Internal use only.
        /// </summary>
        internal AtlasImage(Atlas atlas, string name, Rectangle sourceRect)
        {
            // SourceRect locates this image's pixels inside the shared atlas texture. Texture is
            // read from the atlas on every access, so it follows whatever texture the atlas holds.
            Atlas = atlas;
            Name = name;
            SourceRect = sourceRect;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the atlas that contains the image.
        /// </summary>
        public Atlas Atlas { get; private set; }

        /// <summary>
        /// Gets the name of the image in the atlas.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the source rectangle in the atlas' texture that contains the image pixels.
        /// </summary>
        public Rectangle SourceRect { get; private set; }

        /// <summary>
        /// Gets the texture of the atlas.
        /// </summary>
        public Texture2D Texture { get { return Atlas.Texture; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the name of the image.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion Methods
    }
}
