using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
    /// <summary>
    /// Represents a collection of frames in an animation.
    /// </summary>
    public sealed class AnimationFrameCollection : Collection<AnimationFrame>
    {
        #region Constructors

        /// <summary>
        /// Internal, so each SpriteAnimation owns exactly one frame collection.
        /// </summary>
        internal AnimationFrameCollection(SpriteAnimation animation)
        {
            Animation = animation;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Inserts an animation frame into the collection at the specified index.
        /// </summary>
        protected override void InsertItem(int index, AnimationFrame item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            base.InsertItem(index, item);
            // The first frame inserted becomes current with its countdown started.
            if (Count == 1) Animation.GoTo(FramePosition.FirstFrame);
            // Duration is recomputed after every insert, removal or replacement.
            Animation.Invalidate();
        }

        /// <summary>
        /// Removes an AnimationFrame from the specifed index.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            bool wasCurrent = Animation.CurrentFrame == Items[index];
            base.RemoveItem(index);
            if (wasCurrent) Animation.GoTo(FramePosition.FirstFrame);
            Animation.Invalidate();
        }

        /// <summary>
        /// Sets the AnimationFrame at the specifed index.
        /// </summary>
        protected override void SetItem(int index, AnimationFrame item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            base.SetItem(index, item);
            Animation.Invalidate();
        }

        /// <summary>
        /// Adds a new frame with the corresponding image name and duration and no offset or specifics next frame.
        /// </summary>
        public AnimationFrame Add(string imageName, int duration)
        {
            // A nextFrame of -1 means no explicit next frame, so playback follows direction and
            // looping.
            return Add(imageName, duration, Vector2.Zero, -1);
        }

        /// <summary>
        /// Adds a new frame with the corresponding parameters.
        /// </summary>
        /// <param name="imageName">The name of the image to use for this frame.</param>
        /// <param name="duration">The duration in milliseconds of this animation frame.</param>
        /// <param name="anchor">The relative anchor position of the image to use with rotation and offset.</param>
        /// <param name="nextFrame">The specific next animation frame to play after this one is finished. Negative number is the default behaviour (depends on current direction).</param>
        public AnimationFrame Add(string imageName, int duration, Vector2 anchor, int nextFrame)
        {
            var frame = new AnimationFrame(imageName, duration, anchor, nextFrame);
            Add(frame);
            return frame;
        }

        /// <summary>
        /// Adds a sequence of frames with the corresponding settings.
        /// <para>For example if imageName is 'image-', start = 1, end = 3 and format= '000' the frames added are 'image-001', 'image-002', 'image-003'.</para>
        /// </summary>
        /// <param name="imageName">The sequence name of the image to use for this frames.</param>
        /// <param name="duration">The duration in milliseconds for each frame.</param>
        /// <param name="start">The starting index for file name sequence.</param>
        /// <param name="end">The last index for file name sequence.</param>
        /// <param name="format">The format of numeric part of the frames filename. Supported formatting are the same for int.ToString(format).</param>
        /// <returns>The added AnimationFrames.</returns>
        public AnimationFrame[] AddSequence(string imageName, int duration, int start, int end, string format)
        {
            // When start equals end, one frame is added. Start 3 and end 7 add five frames.
            if (start > end) throw new ArgumentOutOfRangeException(nameof(start));

            var frames = new AnimationFrame[end - start + 1];
            for (int i = 0; i < frames.Length; i++)
            {
                // The invariant culture keeps the numeric part independent of regional settings. A
                // negative duration throws on the first frame, before anything is added.
                frames[i] = Add(imageName + (start + i).ToString(format, CultureInfo.InvariantCulture), duration);
            }
            return frames;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the animation that owns this collection.
        /// </summary>
        public SpriteAnimation Animation { get; private set; }

        #endregion Properties
    }
}
