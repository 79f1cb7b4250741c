using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// The UFO.
    /// </summary>
    [TinyEntity]
    public sealed class UFO : Vehicle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UFO"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public UFO(string name) : base(name)
        {
            this.AllowFastSpeed = true;
            this.Atlas = NWGame.PropsAtlas;
            this.CollisionArea = new Rectangle(10, 60, 83, 10);
            this.HitArea = new Rectangle(16, 32, 69, 20);
            this.Size = BodySize.Large;
            this.Speed = 70;
            this.FastSpeed = 120;

            // Correct the animation
            SpriteAnimation animation = this.Animations.GetAnimation(AnimationNames.Stand);
            animation.Frames.Clear();
            animation.Frames.AddSequence(AnimationNames.Stand, 500, 1, 2, "00");
        }

        /// <summary>
        /// Gets the position of the light.
        /// </summary>
        /// <returns>The position of the light source emitted by the thing.</returns>
        protected override Vector2 GetLightPosition()
        {
            // Returns the zero vector rather than a point relative to the UFO.
            return Vector2.Zero;
        }
    }
}
