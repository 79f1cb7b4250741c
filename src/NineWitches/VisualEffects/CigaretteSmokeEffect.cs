/*
 * Releases wisps of smoke from a point relative to an emitter, in bursts of 8 separated by random
 * gaps. The interval starts at 2500, and OnBurst picks a new one between 2500 and 5000 each time
 * it runs, so puffs come irregularly. The nested particles read the emitter and its relative point
 * per particle, and CanBurst holds bursts back while the emitter moves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using SylaTo;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class CigaretteSmokeEffect : VisualEffect
    {
        private sealed class SmokeParticles : ParticleEffect
        {
            private readonly CigaretteSmokeEffect owner = null;

            internal SmokeParticles(CigaretteSmokeEffect owner)
            {
                this.owner = owner;

                // -1 here, where one-shot effects give a positive count; emission is left to
                // CanBurst.
                MaximumBursts = -1;
                ParticlesPerBurst = 8;
                BurstInterval = 2500;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.CigaretteSmokeParticles);
                particle.Age = GameHelper.RandomNext(1500, 2500);
                particle.SetColorBehavior(ColorPalette.Smoke, Color.Transparent, particle.Age);

                // Offsets of 0 to 2 px shift the spawn point right and up.
                float horizontalDeviation = GameHelper.RandomNext(2);
                float verticalDeviation = GameHelper.RandomNext(2);

                particle.Position = owner.Emitter.GetRelativePoint
                (
                    owner.EmitterRelativePosition.X + horizontalDeviation,
                    owner.EmitterRelativePosition.Y - verticalDeviation
                );

                // Smoke rises at 10 to 14 while positive Y acceleration of 1 to 3 slows the climb
                // and X acceleration of -2 to 3 adds a drift.
                particle.Velocity = new Vector2(0, GameHelper.RandomNext(-14, -10));
                particle.Acceleration = new Vector2(GameHelper.RandomNext(-2, 3), GameHelper.RandomNext(1, 3));
                particle.SetScaleBehavior(0f, 0.7f, 0.5f, 3);
            }

            /// <summary>
            /// Each burst redraws the gap before the next one.
            /// </summary>
            protected override void OnBurst() => BurstInterval = GameHelper.RandomNext(2500, 5000);

            public override bool CanBurst => base.CanBurst && !owner.Emitter.IsMoving;
        }

        public Thing Emitter { get; private set; } = null;
        /// <summary>
        /// Publicly settable and read per particle, so moving it during the effect moves where new
        /// smoke appears.
        /// </summary>
        public Vector2 EmitterRelativePosition { get; set; } = Vector2.Zero;

        private readonly SmokeParticles particles = null;

        public CigaretteSmokeEffect()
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
