/*
 * Trails small particles from the center of a moving emitter, using hell images when SoulKind is
 * Evil and astral images otherwise. SoulKind is read per particle, so changing it while running
 * affects only particles created afterward. The nested particle effect bursts 5 particles every
 * 100, holds at most 100 particles, and only bursts while the emitter is moving, so the trail
 * pauses when the emitter stops.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class AstralDustEffect : VisualEffect
    {
        private sealed class Particles : ParticleEffect
        {
            private readonly AstralDustEffect owner = null;

            internal Particles(AstralDustEffect owner)
            {
                this.owner = owner;

                ParticlesPerBurst = 5;
                BurstInterval = 100;
                // -1 here, where the one-shot effects give a positive count; bursts are then
                // governed by CanBurst and MaximumParticles.
                MaximumBursts = -1;
                MaximumParticles = 100;
            }

            /// <summary>
            /// Emitter movement is checked on every burst, so particles already alive keep
            /// animating when the emitter stops, but no new ones appear.
            /// </summary>
            public override bool CanBurst => owner.Emitter.IsMoving && base.CanBurst;

            protected override void InitializeParticle(Particle particle)
            {
                if (owner.SoulKind == SoulKind.Evil)
                    particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.HellParticles);
                else
                    particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.AstralParticles);

                particle.Age = GameHelper.RandomNext(1000, 1500);
                // Starts at white with 50 to 70 percent opacity and goes transparent over a third
                // of the lifetime; e.g. Age 1200 fades over 400.
                particle.SetColorBehavior(Color.White * GameHelper.RandomNext(0.5f, 0.7f), Color.Transparent, particle.Age / 3);

                particle.Position = owner.Emitter.BoundingBox.Center;

                // Random radius up to 3 times cosine and sine scatters the spawn point within
                // about 3 px of the center on each axis.
                float horizontalDeviation = (float)(GameHelper.RandomNext(3) * Math.Cos(GameHelper.RandomNext(360)));
                float verticalDeviation = (float)(GameHelper.RandomNext(3) * Math.Sin(GameHelper.RandomNext(360)));

                particle.Position += new Vector2(horizontalDeviation, verticalDeviation);

                particle.Velocity = new Vector2(GameHelper.RandomNext(-10, 10), GameHelper.RandomNext(-5, 5));
                // Both acceleration components are positive, so particles bend right and downward
                // whatever their starting velocity.
                particle.Acceleration = new Vector2(GameHelper.RandomNext(1, 3), GameHelper.RandomNext(1, 2));
                particle.SetScaleBehavior(0.1f, 0.8f, 0.8f, 0.6f);
            }
        }

        public Thing25D Emitter { get; private set; } = null;
        public SoulKind SoulKind { get; set; } = 0;

        private readonly ParticleEffect particles = null;

        public AstralDustEffect()
        {
            particles = new Particles(this);
            RegisterParticles(particles);
        }

        public void Start(Thing25D emitter)
        {
            Emitter = emitter ?? throw new ArgumentNullException(nameof(emitter));

            Start();
        }
    }
}
