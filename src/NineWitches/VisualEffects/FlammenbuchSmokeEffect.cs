/*
 * Sends up a short plume of black smoke from a point relative to an emitter: ten bursts of 15
 * particles, 200 apart, 150 particles in all. It uses the cigarette smoke images, but without a
 * CanBurst override it also emits while the emitter moves. Each particle reads the emitter and its
 * relative point from the owner when it is created.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using SylaTo;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class FlammenbuchSmokeEffect : VisualEffect
    {
        private sealed class SmokeParticles : ParticleEffect
        {
            private readonly FlammenbuchSmokeEffect owner = null;

            internal SmokeParticles(FlammenbuchSmokeEffect owner)
            {
                this.owner = owner;

                MaximumBursts = 10;
                ParticlesPerBurst = 15;
                BurstInterval = 200;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.CigaretteSmokeParticles);
                particle.Age = GameHelper.RandomNext(1500, 2500);
                // The fade runs over half the lifetime; e.g. Age 2000 reaches transparent after
                // 1000.
                particle.SetColorBehavior(ColorPalette.BlackSmoke, Color.Transparent, particle.Age / 2);

                // Offsets of 0 to 2 px shift the spawn point right and up.
                float horizontalDeviation = GameHelper.RandomNext(2);
                float verticalDeviation = GameHelper.RandomNext(2);

                particle.Position = owner.Emitter.GetRelativePoint
                (
                    owner.EmitterRelativePosition.X + horizontalDeviation,
                    owner.EmitterRelativePosition.Y - verticalDeviation
                );

                // Rises at 15 to 30, slowed by positive Y acceleration of 3 to 7, with a small
                // random sideways drift.
                particle.Velocity = new Vector2(GameHelper.RandomNext(-5, 5), GameHelper.RandomNext(-30, -15));
                particle.Acceleration = new Vector2(GameHelper.RandomNext(-3, 3), GameHelper.RandomNext(3, 7));
                particle.SetScaleBehavior(0.2f, 0.7f, 0.5f, 3);
            }
        }

        public Thing Emitter { get; private set; } = null;
        /// <summary>
        /// Publicly settable and read per particle, so changing it moves where later bursts start.
        /// </summary>
        public Vector2 EmitterRelativePosition { get; set; } = Vector2.Zero;

        private readonly SmokeParticles particles = null;

        public FlammenbuchSmokeEffect()
        {
            particles = new SmokeParticles(this);
            RegisterParticles(particles);
        }

        public void Start(Thing emitter, Vector2 emitterRelativePosition)
        {
            Emitter = emitter ?? throw new ArgumentNullException(nameof(emitter));
            EmitterRelativePosition = emitterRelativePosition;

            Start();
        }
    }
}
