using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TinyEngine
{
    /// <summary>
    /// A sprite showing a whole texture of its own, read from an image stream (PNG, JPEG or BMP).
    /// </summary>
    public sealed class TextureSprite : Sprite, IImage
    {
        public TextureSprite(GraphicsDevice graphicsDevice, Stream stream)
        {
            Texture = Texture2D.FromStream(graphicsDevice, stream);
            InternalImage = this;
        }

        /// <summary>Gets the texture.</summary>
        public Texture2D Texture { get; }

        /// <summary>Empty: the whole texture is drawn.</summary>
        Rectangle IImage.SourceRect => Rectangle.Empty;
    }
}
