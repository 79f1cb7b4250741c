/*
 * Raises dark particles from the bottom edge of a given bounds rectangle. Start stores the bounds
 * before starting, because the nested VanishParticles class reads them through its owner. OnStart
 * sets 15 particles per burst and at most 5 bursts spaced 100 apart, up to 75 particles in all.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    internal sealed class CreatureVanishEffect : VisualEffect
    {
        RectangleF bounds;
        readonly VanishParticles particles;

        internal CreatureVanishEffect()
        {
            this.particles = new VanishParticles(this);
            this.RegisterParticles(particles);
        }
        sealed class VanishParticles : ParticleEffect
        {
            readonly CreatureVanishEffect owner;

            internal VanishParticles(CreatureVanishEffect owner)
            {
                this.owner = owner;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.DarkParticles);
                particle.Age = GameHelper.RandomNext(800, 2000);
                // The fade lasts the age divided by a random integer. For example, an age of 1200
                // divided by 2 fades out over 600.
                particle.SetColorBehavior(ColorPalette.Vanish * GameHelper.RandomNext(0.8f, 1f), Color.Transparent, particle.Age / GameHelper.RandomNext(1, 3));
                // Particles spawn anywhere across the width, 2 to 8 units above the bottom edge.
                particle.Position = new Vector2(GameHelper.RandomNext(this.owner.bounds.Left, this.owner.bounds.Right), this.owner.bounds.Bottom - GameHelper.RandomNext(2, 8));
                // Negative Y velocity and acceleration make the particles rise faster and faster.
                particle.Velocity = new Vector2(0, GameHelper.RandomNext(-20, -10));
                particle.Acceleration = new Vector2(0, GameHelper.RandomNext(-40, -20));
                particle.SetScaleBehavior(GameHelper.RandomNext(0.2f, 1.6f), 1, 0.3f, 2);
            }
        }


        protected override void OnStart()
        {
            base.OnStart();
            this.particles.ParticlesPerBurst = 15;
            this.particles.MaximumBursts = 5;
            this.particles.BurstInterval = 100;
        }
        public void Start(RectangleF bounds)
        {
            this.bounds = bounds;
            this.Start();
        }
    }
}
