/*
 * Kicks up dust from the floor under a given bounds rectangle, in a color chosen by the caller.
 * Start stores the bounds and color before starting, because the nested Particles class reads both
 * through its owner. Each particle starts near the bottom edge, and its horizontal position
 * decides its motion. OnStart sets 30 particles per burst and at most 5 bursts spaced 100 apart.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    internal sealed class FloorImpactEffect : VisualEffect
    {
        RectangleF bounds;
        Color dustColor;
        readonly Particles particles;

        internal FloorImpactEffect()
        {
            this.particles = new Particles(this);
            this.RegisterParticles(particles);
        }
        sealed class Particles : ParticleEffect
        {
            readonly FloorImpactEffect owner;

            internal Particles(FloorImpactEffect owner)
            {
                this.owner = owner;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.FloorDustParticles);
                particle.Age = GameHelper.RandomNext(500, 1500);
                // The dust color is dimmed to 20–40% opacity and fades over the particle's age or
                // a fraction of it.
                particle.SetColorBehavior(owner.dustColor * GameHelper.RandomNext(0.2f, 0.4f), Color.Transparent, particle.Age / GameHelper.RandomNext(1, 3));
                particle.Position = new Vector2(GameHelper.RandomNext(this.owner.bounds.Left, this.owner.bounds.Right), this.owner.bounds.Bottom - GameHelper.RandomNext(2, 8));
                // The outer 30% on each side throw particles outward. With Left 100 and Width 50,
                // the left zone is 100–115 and the right zone is 135–150.
                if (GameHelper.IsBetween(particle.Position.X, this.owner.bounds.Left, this.owner.bounds.Left + this.owner.bounds.Width * 0.3f))
                {
                    particle.Velocity = new Vector2(GameHelper.RandomNext(-80, -30), GameHelper.RandomNext(-20, -10));
                    particle.Acceleration = new Vector2(particle.Velocity.X * 0.2f, GameHelper.RandomNext(-40, -20));
                }
                else if (GameHelper.IsBetween(particle.Position.X, this.owner.bounds.Right - this.owner.bounds.Width * 0.3f, this.owner.bounds.Right))
                {
                    // The right zone throws particles rightward with a negative Y velocity, like
                    // the left zone does leftward.
                    particle.Velocity = new Vector2(GameHelper.RandomNext(30, 80), GameHelper.RandomNext(-20, -10));
                    particle.Acceleration = new Vector2(particle.Velocity.X * -0.2f, GameHelper.RandomNext(-40, -20));
                }
                else
                {
                    // Middle particles drift sideways by at most 20 and start with a positive Y
                    // velocity, unlike the outer zones.
                    particle.Velocity = new Vector2(GameHelper.RandomNext(-20, 20), GameHelper.RandomNext(40, 80));
                    particle.Acceleration = new Vector2(particle.Velocity.X * -0.2f, GameHelper.RandomNext(-20, -10));
                }
                particle.SetScaleBehavior(GameHelper.RandomNext(0.2f, 1.6f), 1, 0.3f, 4);
            }
        }


        protected override void OnStart()
        {
            base.OnStart();
            this.particles.ParticlesPerBurst = 30;
            this.particles.MaximumBursts = 5;
            this.particles.BurstInterval = 100;
        }
        public void Start(RectangleF bounds, Color dustColor)
        {
            this.bounds = bounds;
            this.dustColor = dustColor;
            this.Start();
        }
    }
}
