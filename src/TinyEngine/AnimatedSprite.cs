using Microsoft.Xna.Framework;

namespace TinyEngine
{
    /// <summary>
    /// Base class for sprites with animations.
    /// </summary>
    public class AnimatedSprite : Sprite
    {
        /// <summary>
        /// Set the atlas through the Atlas property so every frame's cached image is refreshed.
        /// Writing this field directly would leave the caches on the old atlas.
        /// </summary>
        private Atlas atlas;
        /// <summary>
        /// Starts empty rather than null so GetImage can concatenate ImagePath without a null
        /// check.
        /// </summary>
        private string imagePath = string.Empty;

        #region Fields

        /// <summary>
        /// Gets or sets the factor used to calculate the animation speed. The default value is 1. If it is ie 1.3f the speed is increased by 30%, if < 1f the speed is slower.
        /// <para>For example if PlaySpeedFactor is 1f (no change) and a frame has a Duration of 100, the frame will change every 100ms. If PlaySpeedFactor is 0.5 the same frame will change every 200ms.</para>
        /// </summary>
        public float PlaySpeedFactor { get; protected set; } = 1f;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The collection keeps a back-reference to this sprite. Adding the first animation through
        /// it starts that animation at once, looped and forward.
        /// </summary>
        public AnimatedSprite()
        {
            Animations = new AnimationCollection(this);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Gets the image with the specified name from the Atlas, relative to ImagePath.
        /// </summary>
        protected AtlasImage GetImage(string imageName)
        {
            // This is plain concatenation with no separator added: ImagePath "hero/" and "run-001"
            // look up "hero/run-001". Returns null while no Atlas is set.
            return Atlas?.GetImage(ImagePath + imageName);
        }

        protected virtual void OnAtlasChanged() { }

        protected virtual void OnCurrentAnimationChanged() { }

        protected virtual void OnInvalidateFrames() { }

        /// <summary>
        /// The current animation only advances while it is playing, that is, while it is not
        /// completed.
        /// </summary>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            if (IsPlayingAnimation) CurrentAnimation?.Update(gameTime);
        }

        /// <summary>
        /// Shows nothing when there is no atlas or no current frame. Otherwise the frame's cache is
        /// filled lazily, so the atlas lookup happens once until the cache is cleared.
        /// </summary>
        internal void InvalidateInternalImage()
        {
            if (Atlas == null || CurrentAnimation?.CurrentFrame == null)
            {
                InternalImage = null;
                return;
            }

            if (CurrentAnimation.CurrentFrame.CachedImage == null) CurrentAnimation.CurrentFrame.CachedImage = GetImage(CurrentAnimation.CurrentFrame.ImageName);
            InternalImage = CurrentAnimation.CurrentFrame.CachedImage;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets a AnimationCollection object representing all the animations of the sprite.
        /// </summary>
        public AnimationCollection Animations { get; private set; }

        /// <summary>
        /// Gets or sets the Atlas used to search images by their names.
        /// </summary>
        public Atlas Atlas
        {
            get { return atlas; }
            set
            {
                // Assigning the same atlas again does nothing, so the cache refresh runs only on a
                // real change.
                if (value != atlas)
                {
                    atlas = value;
                    // Caches are refreshed before OnAtlasChanged, so overrides already see images
                    // from the new atlas.
                    InvalidateFrames();
                    OnAtlasChanged();
                }
            }
        }

        /// <summary>
        /// Gets the current SpriteAnimaton or null if no animation is playing.
        /// </summary>
        public SpriteAnimation CurrentAnimation { get; internal set; }

        /// <summary>
        /// Gets the direction for the current animation or Forward if no animation is playing.
        /// </summary>
        public AnimationDirection AnimationDirection { get; private set; }

        /// <summary>
        /// Gets or sets the path (relative to the Atlas object) where the library can found the animation's images. The path can be empty if the images are in the root path of the Atlas. Never pass full path for this object.
        /// </summary>
        public virtual string ImagePath
        {
            get { return imagePath; }
            set
            {
                // The comparison happens before null is replaced. Assigning null while the path is
                // already empty still refreshes the frames.
                if (value != imagePath)
                {
                    if (value == null) value = string.Empty;
                    imagePath = value;

                    // Every cached image depends on the path, so all frames are looked up again.
                    InvalidateFrames();
                }
            }
        }

        /// <summary>
        /// Refreshes the cached images of all the animation frames from the Atlas.
        /// </summary>
        public void InvalidateFrames()
        {
            // Every frame of every animation is looked up, not just the current one. Frames whose
            // image is not found get a null cache.
            for (int i = 0; i < Animations.Count; i++)
            {
                for (int j = 0; j < Animations[i].Frames.Count; j++)
                {
                    Animations[i].Frames[j].CachedImage = GetImage(Animations[i].Frames[j].ImageName);
                }
            }

            InvalidateInternalImage();
            OnInvalidateFrames();
        }

        /// <summary>
        /// Gets a boolean value indicating whether the sprite is playing an animation.
        /// </summary>
        public bool IsPlayingAnimation { get { return CurrentAnimation != null && !CurrentAnimation.IsCompleted; } }

        /// <summary>
        /// Gets the looping value for the current animation.
        /// </summary>
        public bool IsLoopingAnimation { get; private set; }

        /// <summary>
        /// Sets and starts the playing of the specified animation.
        /// <para>The animation will start from the first frame.</para>
        /// </summary>
        /// <param name="animationName">The name of the animation to start. If not found, nothing changes.</param>
        /// <returns>The found animation or null if the animation is not found.</returns>
        public SpriteAnimation PlayAnimation(string animationName)
        {
            return PlayAnimation(animationName, true);
        }

        /// <summary>
        /// Sets and starts the playing of the specified animation.
        /// <para>The animation will start from the first frame.</para>
        /// </summary>
        /// <param name="animationName">The name of the animation to start. If not found, nothing changes.</param>
        /// <param name="isLooped">A value indicating whether the animation should be played again when it is completed.</param>
        /// <returns>The found animation or null if the animation is not found.</returns>
        public SpriteAnimation PlayAnimation(string animationName, bool isLooped)
        {
            return PlayAnimation(animationName, isLooped, AnimationDirection.Forward);
        }

        /// <summary>
        /// Sets and starts the playing of the specified animation.
        /// <para>The animation will start from the first frame.</para>
        /// </summary>
        /// <param name="animationName">The name of the animation to start. If not found, nothing changes.</param>
        /// <param name="direction">The direction of the animation (forward, backward).</param>
        /// <returns>The found animation or null if the animation is not found.</returns>
        public SpriteAnimation PlayAnimation(string animationName, AnimationDirection direction)
        {
            return PlayAnimation(animationName, true, direction);
        }

        /// <summary>
        /// Sets and starts the playing of the specified animation.
        /// <para>The animation will start from the first frame.</para>
        /// </summary>
        /// <param name="animationName">The name of the animation to start. If not found, nothing changes.</param>
        /// <param name="isLooped">A value indicating whether the animation should be played again when it is completed.</param>
        /// <param name="direction">The direction of the animation (forward, backward).</param>
        /// <returns>The found animation or null if the animation is not found.</returns>
        public SpriteAnimation PlayAnimation(string animationName, bool isLooped, AnimationDirection direction)
        {
            return PlayAnimation(animationName, isLooped, direction, false);
        }

        /// <summary>
        /// Sets and starts the playing of the specified animation.
        /// <para>The animation will start from the first frame.</para>
        /// </summary>
        /// <param name="animationName">The name of the animation to start. If not found, nothing changes.</param>
        /// <param name="isLooped">A value indicating whether the animation should be played again when it is completed.</param>
        /// <param name="direction">The direction of the animation (forward, backward).</param>
        /// <param name="randomFrame">A value indicating whether the animation should start from a random frame.</param>
        /// <returns>The found animation or null if the animation is not found.</returns>
        public SpriteAnimation PlayAnimation(string animationName, bool isLooped, AnimationDirection direction, bool randomFrame)
        {
            var animation = Animations.GetAnimation(animationName);
            if (animation != null)
            {
                // The loop flag and direction are stored before Play, because Play picks the first
                // or last frame from AnimationDirection and NextFrame reads IsLoopingAnimation. An
                // unknown name leaves everything untouched. Playing the current animation again
                // restarts it.
                CurrentAnimation = animation;
                IsLoopingAnimation = isLooped;
                AnimationDirection = direction;
                CurrentAnimation.Play(randomFrame);
                // Needed when Play keeps the same current frame with a cached image, because the
                // CurrentFrame setter skips its own refresh in that case.
                InvalidateInternalImage();
                OnCurrentAnimationChanged();
            }
            return animation;
        }

        /// <summary>
        /// Stop the current animation from playing.
        /// </summary>
        public void StopAnimation()
        {
            // Only marks the animation completed. CurrentAnimation and its frame stay displayed.
            // Does nothing when there is no current animation.
            CurrentAnimation?.Stop();
        }

        #endregion Properties
    }
}
