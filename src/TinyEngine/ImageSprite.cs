using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TinyEngine
{
    /// <summary>
    /// Provides a sprite from an atlas image.
    /// </summary>
    public class ImageSprite : Sprite
    {
        private AtlasImage image;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageSprite"/> class.
        /// </summary>
        public ImageSprite()
            : this (null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageSprite"/> class.
        /// </summary>
        /// <param name="image">The image.</param>
        public ImageSprite(AtlasImage image)
        {
            Image = image;
        }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        public AtlasImage Image
        {
            get => image;
            set
            {
                // InternalImage is assigned only when the image actually changes. The
                // parameterless constructor passes null, so no image is a valid state.
                if (value != image)
                {
                    image = value;
                    InternalImage = value;
                }
            }
        }
    }
}
