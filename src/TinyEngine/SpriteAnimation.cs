using Microsoft.Xna.Framework;
using System;
using System.Text.RegularExpressions;

namespace TinyEngine
{
    /// <summary>
    /// Contains all the frames that make up an animation played by the sprite.
    /// </summary>
    public sealed class SpriteAnimation
    {
        /// <summary>
        /// Assign through CurrentFrame so the sprite's displayed image is refreshed.
        /// </summary>
        private AnimationFrame currentFrame;

        #region Fields

        /// <summary>
        /// Time remaining before the current frame changes.
        /// </summary>
        private int elapsedFrameTime;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The constructor is internal, so animations are created through AnimationCollection.Add,
        /// which binds them to that collection's sprite.
        /// </summary>
        internal SpriteAnimation(AnimatedSprite sprite, string name)
        {
            if (Regex.Matches(name, "[0-9a-zA-Z-_]").Count < name.Length)
            {
                throw new ArgumentException("The name of the animation is not valid. It must contain only [0-9, a-z, A-Z, _] characters.", nameof(name));
            }

            Sprite = sprite;
            Name = name;
            Frames = new AnimationFrameCollection(this);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// An explicit NextFrame that IsBetween accepts within 0..Count-1 takes priority over
        /// direction and looping. Otherwise, at the end in the current direction, a looped
        /// animation wraps around and a non-looped one completes while keeping its last frame.
        /// </summary>
        private void NextFrame()
        {
            //If a specific NextFrame is set, use it.
            if (CurrentFrame != null && GameHelper.IsBetween(CurrentFrame.NextFrame, 0, Frames.Count - 1))
            {
                GoTo(currentFrame.NextFrame);
                return;
            }

            //Forward
            if (Sprite.AnimationDirection == AnimationDirection.Forward)
            {
                //AtLastFrame
                if (AtLastFrame)
                {
                    if (Sprite.IsLoopingAnimation) GoTo(FramePosition.FirstFrame);
                    else IsCompleted = true;
                }
                else GoTo(FramePosition.NextFrame);
            }

            //Backward
            else
            {
                //AtFirstFrame
                if (AtFirstFrame)
                {
                    if (Sprite.IsLoopingAnimation) GoTo(FramePosition.LastFrame);
                    else IsCompleted = true;
                }
                else GoTo(FramePosition.PreviousFrame);
            }
        }

        /// <summary>
        /// Re-calculates the animation duration by adding the durations of all frames.
        /// </summary>
        internal void Invalidate()
        {
            // Example: frames of 100, 100 and 250 ms give a Duration of 450.
            Duration = 0;
            for (int i = 0; i < Frames.Count; i++) Duration += Frames[i].Duration;
        }

        /// <summary>
        /// Internally called from the sprite object.
        /// </summary>
        internal void Play(bool randomFrame)
        {
            // Cleared before GoTo so a completed animation can run again.
            IsCompleted = false;
            if (randomFrame) GoTo(FramePosition.RandomFrame);
            else GoTo(Sprite.AnimationDirection == AnimationDirection.Forward ? FramePosition.FirstFrame : FramePosition.LastFrame);
        }

        /// <summary>
        /// Internally called from the sprite object.
        /// </summary>
        internal void Stop()
        {
            IsCompleted = true;
        }

        /// <summary>
        /// Internally called from the sprite object.
        /// </summary>
        internal void Update(GameTime gameTime)
        {
            //If frames is empty or animation is not playing, exit.
            if (CurrentFrame == null || IsCompleted) return;

            // The speed factor scales elapsed time. A 16 ms update at 0.5 counts as 8 ms, so a 100
            // ms frame lasts about 200 ms. The cast truncates, so 16 × 0.3 = 4.8 counts as 4.
            if (Sprite.PlaySpeedFactor == 1) elapsedFrameTime -= gameTime.ElapsedGameTime.Milliseconds;
            else elapsedFrameTime -= (int)(gameTime.ElapsedGameTime.Milliseconds * Sprite.PlaySpeedFactor);

            // Time past zero is not carried over, because the next frame starts with its full
            // duration. A zero-duration frame advances on the next update. A single-frame
            // animation completes even when looped.
            if (elapsedFrameTime <= 0)
            {
                //If there is only one frame, the animation is completed.
                if (Frames.Count > 1) NextFrame();
                else IsCompleted = true;
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets a boolean value indicating whether the sprite's current animation frame is the first animation frame.
        /// </summary>
        public bool AtFirstFrame { get { return Frames.IndexOf(CurrentFrame) == 0; } }

        /// <summary>
        /// Gets a boolean value indicating whether the sprite's current animation frame is the last animation frame.
        /// </summary>
        public bool AtLastFrame { get { return CurrentFrame != null && CurrentFrame == Frames[Frames.Count - 1]; } }

        /// <summary>
        /// Gets the current frame of the animation.
        /// </summary>
        public AnimationFrame CurrentFrame
        {
            get { return currentFrame; }
            set
            {
                // Also refreshes when the same frame is set again but has no cached image yet, for
                // example once an atlas becomes available.
                if (value != currentFrame || currentFrame?.CachedImage == null)
                {
                    currentFrame = value;
                    Sprite.InvalidateInternalImage();
                }
            }
        }

        /// <summary>
        /// Gets the index of the current frame. Returns -1 if the frame cannot be found.
        /// </summary>
        public int CurrentFrameIndex { get { return Frames.IndexOf(CurrentFrame); } }

        /// <summary>
        /// Gets the sum of all frames duration.
        /// </summary>
        public int Duration { get; private set; }

        /// <summary>
        /// Gets a collection of animation frames.
        /// </summary>
        public AnimationFrameCollection Frames { get; private set; }

        /// <summary>
        /// Sets the specified frame as the current and starts to play it.
        /// </summary>
        public void GoTo(int frameIndex)
        {
            // An index outside Frames throws from the collection indexer.
            CurrentFrame = Frames[frameIndex];
            elapsedFrameTime = CurrentFrame == null ? 0 : CurrentFrame.Duration;
        }

        /// <summary>
        /// Sets the specifief frame as the current and starts to play it.
        /// </summary>
        public void GoTo(FramePosition framePosition)
        {
            // With no frames nothing changes, including the remaining frame time.
            if (Frames.Count == 0) return;

            switch (framePosition)
            {
                case FramePosition.RandomFrame:
                    CurrentFrame = Frames[GameHelper.RandomNext(0, Frames.Count - 1)];
                    break;

                case FramePosition.FirstFrame:
                    CurrentFrame = Frames[0];
                    break;

                case FramePosition.LastFrame:
                    CurrentFrame = Frames[Frames.Count - 1];
                    break;

                case FramePosition.NextFrame:
                    // At the last frame, NextFrame leaves the frame unchanged, but the countdown
                    // below still restarts. PreviousFrame behaves the same way at the first frame.
                    if (!AtLastFrame) CurrentFrame = Frames[Frames.IndexOf(CurrentFrame) + 1];
                    break;

                case FramePosition.PreviousFrame:
                    if (!AtFirstFrame) CurrentFrame = Frames[Frames.IndexOf(CurrentFrame) - 1];
                    break;
            }
            // Every jump restarts the countdown from the new frame's full duration.
            elapsedFrameTime = CurrentFrame == null ? 0 : CurrentFrame.Duration;
        }

        /// <summary>
        /// Gets a boolean value indicating whether this animation is played by the sprite.
        /// </summary>
        public bool IsActive { get { return Sprite.CurrentAnimation == this; } }

        /// <summary>
        /// Gets a boolean value indicating whether the animation is completed.
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// Gets the name of the sprite animation.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the owner Sprite of this animation.
        /// </summary>
        public AnimatedSprite Sprite { get; private set; }

        /// <summary>
        /// Returns the name of the sprite animation.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion Properties
    }
}
