/*
 * A translucent bird-seed prop that cannot be interacted with. It idles on one frame until Vanish
 * plays its vanish animation and starts a countdown, which OnUpdate consumes before detaching the
 * seed.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    [TinyEntity]
    public sealed class BirdSeed : InteractiveThing
    {
        /// <summary>
        /// Milliseconds left before Unparent. Zero or less means no vanish is pending.
        /// </summary>
        int vanishingDuration;

        public BirdSeed(string name) : base(name)
        {
            this.AllowInteraction = false;
            this.Atlas = NWGame.EnvironmentAtlas;
            this.Color = Color.White * 0.5f;
            this.IgnoreWalkArea = false;
            this.IgnoreObstacles = false;
            this.LayerName = NWSession.BackgroundMergedLayer.Name;
            var idleAnimation = this.Animations.Add("");
            idleAnimation.Frames.Add("BirdSeed01", 1000);
            var vanishAnimation = this.Animations.Add("Vanish");
            vanishAnimation.Frames.AddSequence("BirdSeed", 200, 1, 4, "00");
        }

        protected override void OnParentChanged()
        {
            base.OnParentChanged();
            // Restarts the idle animation whenever the seed gets a new parent.
            this.PlayAnimation("");
        }
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            if (this.vanishingDuration > 0)
            {
                // With 800 ms left and a 16 ms frame, 784 remain. The seed detaches on the update
                // that brings the count to zero or below.
                this.vanishingDuration -= gameTime.ElapsedGameTime.Milliseconds;
                if (this.vanishingDuration <= 0)
                {
                    this.Unparent();
                }
            }
        }
        public void Vanish()
        {
            this.PlayAnimation("Vanish", false);
            // This is read after PlayAnimation so that CurrentAnimation is the vanish animation.
            this.vanishingDuration = this.CurrentAnimation.Duration;
        }
    }
}
