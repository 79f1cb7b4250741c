/*
 * Streams astral particles from the source character's brain point toward the brain point of the
 * session's suggested character. Particles get less visible the closer they come. The constructor
 * takes the source, and OnStart sets bursts of 2 every 100 with MaximumBursts of -1. CanBurst
 * allows bursts only while this effect's source is the session's suggestion emitter and a
 * suggested character exists. Every update re-aims each particle at the target at a constant speed
 * of 60, so they follow a moving target. When no suggested character is set, particles keep their
 * last velocity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using SylaTo;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    internal sealed class SuggestionParticlesEffect : VisualEffect
    {
        private sealed class Particles : ParticleEffect
        {
            private readonly SuggestionParticlesEffect owner = null;

            internal Particles(SuggestionParticlesEffect owner) => this.owner = owner;

            /// <summary>
            /// Sets the particle's color as a side effect, so both initialization and every update
            /// refresh its fade along with its heading.
            /// </summary>
            private Vector2 GetVelocity(Particle particle)
            {
                Vector2 particlePosition = NWGame.Session.SuggestedCharacter.GetRelativePoint(NWGame.Session.SuggestedCharacter.BrainPosition);
                float distanceToParticlePosition = Vector2.Distance(particlePosition, particle.Position);
                float distanceBetweenSoulAndSuggestedThing = Vector2.Distance(NWGame.Session.SuggestedCharacter.Position, NWGame.Session.Soul.Position);

                // The lerp amount is 1 minus particle-to-target distance over soul-to-target
                // distance; e.g. with 100 between soul and target, a particle 100 away gets 0 and
                // full color, and one 25 away gets 0.75, mostly transparent.
                particle.Color = Color.Lerp(ColorPalette.SuggestionParticle, Color.Transparent, 1 - (distanceToParticlePosition / distanceBetweenSoulAndSuggestedThing));

                Vector2 moveDirection = particlePosition - particle.Position;

                // A particle sitting on the target has a zero direction, which Normalize cannot
                // turn into a unit vector, so it stops instead.
                if (moveDirection != Vector2.Zero)
                    return Vector2.Normalize(moveDirection) * 60;

                return Vector2.Zero;
            }

            /// <summary>
            /// Checked each burst, so emission stops as soon as another character becomes the
            /// suggestion emitter or the suggested character is cleared.
            /// </summary>
            public override bool CanBurst => base.CanBurst && NWGame.Session.SuggestionEmitter == owner.Source && NWGame.Session.SuggestedCharacter != null;

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.AstralParticles);
                particle.Age = GameHelper.RandomNext(2500, 3000);
                // Spawns around the source's brain point, jittered by up to 4 px horizontally and
                // 6 px vertically.
                particle.Position = owner.Source.GetRelativePoint(owner.Source.BrainPosition);

                float horizontalDeviation = (float)(GameHelper.RandomNext(4) * Math.Cos(GameHelper.RandomNext(360)));
                float verticalDeviation = (float)(GameHelper.RandomNext(6) * Math.Sin(GameHelper.RandomNext(360)));

                particle.Position += new Vector2(horizontalDeviation, verticalDeviation);
                particle.Velocity = GetVelocity(particle);
                particle.SetScaleBehavior(GameHelper.RandomNext(0.2f, 0.5f), 0.5f, 0.5f, 1);
            }

            protected override void UpdateParticle(Particle particle)
            {
                // Skips re-aiming when no suggested character is set, since GetVelocity reads its
                // position.
                if (NWGame.Session.SuggestedCharacter != null)
                    particle.Velocity = GetVelocity(particle);
            }
        }

        public Character Source { get; private set; } = null;

        private readonly SuggestionParticlesEffect.Particles particles = null;

        internal SuggestionParticlesEffect(Character source)
        {
            particles = new SuggestionParticlesEffect.Particles(this);
            Source = source;

            RegisterParticles(particles);
        }

        /// <summary>
        /// Burst settings are applied at each start rather than in the constructor.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            particles.ParticlesPerBurst = 2;
            particles.MaximumBursts = -1;
            particles.BurstInterval = 100;
        }
    }
}
