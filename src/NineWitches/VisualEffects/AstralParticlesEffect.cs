/*
 * Streams astral particles from a source rectangle toward a target sprite. Start stores both
 * before starting the effect, because the nested Particles class reads them through its owner. It
 * reads them when creating each particle and on every update, steering the particle at the
 * target's bounding-box center. OnStart configures bursts of 6 particles, at most 10 bursts,
 * spaced 100 apart.
 */
using System;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    internal sealed class AstralParticlesEffect : VisualEffect
    {
        readonly Particles particles;

        internal AstralParticlesEffect()
        {
            this.particles = new Particles(this);
            this.RegisterParticles(particles);
        }
        sealed class Particles : ParticleEffect
        {
            readonly AstralParticlesEffect owner;

            internal Particles(AstralParticlesEffect owner)
            {
                this.owner = owner;
            }
            Vector2 GetVelocity(Particle particle)
            {
                var diff = this.owner.Target.BoundingBox.Center - particle.Position;
                // A particle already at the center gets zero velocity, which avoids normalizing a
                // zero vector. Otherwise its speed is 30 toward the center.
                return diff == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(diff) * 30;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.AstralParticles);
                particle.Age = GameHelper.RandomNext(500, 1500);
                particle.Position = this.owner.Source.Center;
                // The offset around the source center reaches up to 8 horizontally and 2
                // vertically, giving a flat spread.
                var x = (float)(GameHelper.RandomNext(8) * Math.Cos(GameHelper.RandomNext(360)));
                var y = (float)(GameHelper.RandomNext(2) * Math.Sin(GameHelper.RandomNext(360)));
                particle.Position += new Vector2(x, y);
                // Farther particles live longer: a particle 50 units from the target gains 600 to
                // its age.
                particle.Age += (int)(Vector2.Distance(particle.Position, this.owner.Target.BoundingBox.Center) * 12);
                particle.SetColorBehavior(Color.White * 0.8f * GameHelper.RandomNext(0.2f, 0.4f), Color.Transparent, particle.Age);
                particle.Velocity = this.GetVelocity(particle);
                particle.SetScaleBehavior(GameHelper.RandomNext(0.2f, 1f), 0.5f, 0.3f, 1);
            }
            protected override void UpdateParticle(Particle particle)
            {
                // Re-aimed on each update so particles follow a moving target.
                particle.Velocity = this.GetVelocity(particle);
            }
        }


        protected override void OnStart()
        {
            base.OnStart();
            this.particles.ParticlesPerBurst = 6;
            this.particles.MaximumBursts = 10;
            this.particles.BurstInterval = 100;
        }
        public RectangleF Source { get; private set; }
        public void Start(RectangleF source, Sprite target)
        {
            this.Source = source;
            this.Target = target;
            this.Start();
        }
        public Sprite Target { get; private set; }
    }
}
