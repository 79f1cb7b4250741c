using Microsoft.Xna.Framework;
using System;

namespace TinyEngine
{
    /// <summary>
    /// Represents a single frame in an animation sequence.
    /// </summary>
    public sealed class AnimationFrame
    {
        #region Fields

        /// <summary>
        /// Write through ImageName so a name change drops the cached image.
        /// </summary>
        private string imageName;

        #endregion Fields

        /// <summary>
        /// Gets the index of the next animation frame to play. If out or range, the normal next frame is played.
        /// </summary>
        public int NextFrame { get; private set; } = -1;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AnimationFrame class.
        /// </summary>
        /// <param name="imageName">The name of the image on the atlas to use for this frame.</param>
        /// <param name="duration">The duration in milliseconds of this animation frame.</param>
        /// <param name="anchor">The relative anchor position of the image to use with rotation and offset.</param>
        /// <param name="nextFrame">The next frame to play instead of the default one. Use negative number to indicate the default behaviour (arbitrary next frame).</param>
        public AnimationFrame(string imageName, int duration, Vector2 anchor, int nextFrame)
        {
            // A duration of zero is allowed, and such a frame is left on the next update. Anchor
            // and nextFrame are not checked; a nextFrame outside the frame range falls back to the
            // normal order.
            if (duration < 0) throw new ArgumentOutOfRangeException(nameof(duration), "Duration must be equal or greater than zero.");

            ImageName = imageName;
            Duration = duration;
            Anchor = anchor;
            NextFrame = nextFrame;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the cached image to use for the frame. Used internally only to speed up the process and avoid multiple accesses to atlas.
        /// </summary>
        internal AtlasImage CachedImage { get; set; }

        /// <summary>
        /// Gets the anchor position relative to the image size.
        /// <para>(0, 0) is the top left, (0.5f, 0.5f) is the center, (1, 1) is the bottom right, and so on.</para>
        /// </summary>
        public Vector2 Anchor { get; private set; }

        /// <summary>
        /// Gets the duration of the frame in milliseconds.
        /// </summary>
        public int Duration { get; private set; }

        /// <summary>
        /// Gets the name of the image that should be displayed for this frame.
        /// </summary>
        public string ImageName
        {
            get { return imageName; }
            set
            {
                if (value != imageName)
                {
                    imageName = value;
                    // Cleared so the sprite looks up the image again under the new name. An
                    // unchanged name keeps the cache.
                    CachedImage = null;
                }
            }
        }

        #endregion Properties
    }
}
