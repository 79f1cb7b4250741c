using System;
using System.Collections.ObjectModel;

namespace TinyEngine
{
    /// <summary>
    /// Contains all the animations a animated sprite can play.
    /// </summary>
    public sealed class AnimationCollection : Collection<SpriteAnimation>
    {
        #region Constructors

        /// <summary>
        /// Internal, so each sprite creates its own collection, and every animation added here is
        /// bound to that sprite.
        /// </summary>
        internal AnimationCollection(AnimatedSprite sprite)
        {
            Sprite = sprite;
        }

        #endregion Constructors

        #region Methods

        private void CheckItem(SpriteAnimation item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            // Names are compared with ==, so they are case-sensitive.
            if (Contains(item.Name)) throw new ArgumentException("An animation with the same already exist.", nameof(item));
        }

        /// <summary>
        /// Inserts an animation into the collection at the specified index.
        /// </summary>
        protected override void InsertItem(int index, SpriteAnimation item)
        {
            CheckItem(item);
            base.InsertItem(index, item);
            // The first animation added starts playing at once, looped and forward.
            if (Count == 1) Sprite.PlayAnimation(item.Name, true, AnimationDirection.Forward);
        }

        /// <summary>
        /// Removes an animation from the specified index.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            // Clears the sprite's current animation before removal, so it never refers to an
            // animation outside the collection. The displayed image is not refreshed here.
            if (Sprite.CurrentAnimation == Items[index]) Sprite.CurrentAnimation = null;
            base.RemoveItem(index);
        }

        /// <summary>
        /// Replaces the animation at the specified index.
        /// </summary>
        protected override void SetItem(int index, SpriteAnimation item)
        {
            if (item == null || this[index].Name != item.Name) CheckItem(item);
            base.SetItem(index, item);
        }

        /// <summary>
        /// Adds a new empty animation with the specified name to the collection.
        /// </summary>
        /// <returns>The new added animation with the corresponding name.</returns>
        public SpriteAnimation Add(string name)
        {
            return Add(name, null);
        }

        /// <summary>
        /// Adds a new animation frame with the specified name and corresponding image name to the collection.
        /// </summary>
        /// <param name="name">The name of the animation.</param>
        /// <param name="imageName">The name of an image where frames should reside. If empty, the animation contains no frames.</param>
        /// <returns>The Added animation with the corresponding names.</returns>
        public SpriteAnimation Add(string name, string imageName)
        {
            // Rejected here so a null name fails with ArgumentNullException instead of inside
            // SpriteAnimation's constructor.
            if (name == null) throw new ArgumentNullException(nameof(name));

            var a = new SpriteAnimation(Sprite, name);
            // Added before its frame, so a first animation starts playing with no frames. Adding
            // the frame then makes that frame current.
            Add(a);
            // The single frame lasts 1000 ms. A blank imageName leaves the animation without
            // frames.
            if (!string.IsNullOrWhiteSpace(imageName)) a.Frames.Add(imageName, 1000);
            return a;
        }

        /// <summary>
        /// Determines whether an animations with the specified name exist in the collection.
        /// </summary>
        public bool Contains(string name)
        {
            return GetAnimation(name) != null;
        }

        /// <summary>
        /// Gets an animation with the specified name.
        /// </summary>
        /// <param name="name">The name of the animation</param>
        /// <returns>The found animation or null.</returns>
        public SpriteAnimation GetAnimation(string name)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Items[i].Name == name) return Items[i];
            }
            return null;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the owner sprite of the animations.
        /// </summary>
        public AnimatedSprite Sprite { get; private set; }

        #endregion Properties
    }
}
