/*
 * UI frame that draws one atlas image chosen by Size and exposes FrameArea, the rectangle matching
 * that frame; setting Size swaps the image and the area together.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.Environment
{
    /// <summary>
    /// Represents a UI frame.
    /// </summary>
    public sealed class UIFrame : GameObject
    {
        private readonly ImageSprite frameImage = new ImageSprite();

        private FrameSize size;

        protected override void OnDraw(GameTime gameTime)
        {
            frameImage.Draw(gameTime);
        }

        public RectangleF FrameArea { get; private set; }

        public FrameSize Size
        {
            get => size;
            set
            {
                // Skips the atlas lookup when the size is unchanged, so setting the initial
                // default value leaves FrameArea at its default rectangle.
                if (value == size) return;

                size = value;
                // The image name is "Frame" plus the enum name, for example Medium gives
                // FrameMedium; None clears the image.
                frameImage.Image = size == FrameSize.None ? null : NWGame.UIAtlas.GetImage("Frame" + size.ToString());
                switch (size)
                {
                    case FrameSize.Small:
                        FrameArea = new RectangleF(98, 49, 124, 82);
                        break;
                    case FrameSize.Medium:
                        FrameArea = new RectangleF(68, 49, 184, 82);
                        break;
                    case FrameSize.Large:
                        FrameArea = new RectangleF(42, 49, 236, 82);
                        break;
                    // None, and any other value, falls back to the full base screen area.
                    default:
                        FrameArea = new RectangleF(0, 0, GameConfig.BaseWidth, GameConfig.BaseHeight);
                        break;
                }
            }
        }
    }
}
