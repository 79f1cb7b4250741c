/*
 * Blows a horizontal puff of burp-colored pixels from a point given relative to an emitter. Start
 * turns a duration into a burst count at one burst per interval of 100, and the nested particles
 * read the emitter and its relative point for every particle. Bursts of 15 happen only while the
 * emitter stands still, and particle X velocity is mirrored when it faces left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using SylaTo;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class BurpEffect : VisualEffect
    {
        private sealed class Particles : ParticleEffect
        {
            private readonly BurpEffect owner = null;

            internal Particles(BurpEffect owner)
            {
                this.owner = owner;

                ParticlesPerBurst = 15;
                BurstInterval = 100;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = NWGame.EnvironmentAtlas.Pixel;
                particle.Age = GameHelper.RandomNext(300, 800);
                particle.SetColorBehavior(ColorPalette.Burp, Color.Transparent, particle.Age);

                // Raises the spawn point by 0 to 3 px so the puff has some height.
                float verticalDeviation = GameHelper.RandomNext(3);

                // The relative point is resolved per particle, so the puff follows the emitter.
                particle.Position = owner.Emitter.GetRelativePoint
                (
                    owner.EmitterRelativePosition.X,
                    owner.EmitterRelativePosition.Y - verticalDeviation
                );

                // Positive X speed sends particles right by default; the facing check below
                // mirrors it.
                particle.Velocity = new Vector2(GameHelper.RandomNext(20, 35), GameHelper.RandomNext(-4, 4));
                particle.Acceleration = new Vector2(GameHelper.RandomNext(5, 10), GameHelper.RandomNext(-4, 4));

                if (owner.Emitter.IsFacingLeft)
                    particle.Velocity *= new Vector2(-1, 1); //No te confundas, particle.Velocity es la varible velocidad de la partícula

                particle.SetScaleBehavior(0.1f, 3, 5, 3);
            }

            /// <summary>
            /// A moving emitter suppresses new bursts without stopping the effect.
            /// </summary>
            public override bool CanBurst => base.CanBurst && !owner.Emitter.IsMoving;
        }

        public Thing Emitter { get; private set; } = null;
        public Vector2 EmitterRelativePosition { get; private set; } = Vector2.Zero;

        private readonly Particles particles = null;

        public BurpEffect()
        {
            particles = new Particles(this);
            RegisterParticles(particles);
        }

        public void Start(Thing emitter, Vector2 emitterRelativePosition, int duration)
        {
            Emitter = emitter ?? throw new ArgumentNullException(nameof(emitter));
            EmitterRelativePosition = emitterRelativePosition;

            // Integer division turns duration into bursts at the 100 interval; e.g. 1000 gives 10
            // bursts, and anything under 200 gives 1 because of the Math.Max floor.
            particles.MaximumBursts = Math.Max(1, duration / 100);

            Start();
        }
    }
}
