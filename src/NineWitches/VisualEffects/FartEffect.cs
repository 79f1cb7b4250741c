/*
 * Puffs fart-colored pixels from a point relative to an emitter: one burst of 30, or two bursts
 * when LongFart is set. Start stores the emitter, relative point and flag, then sets MaximumBursts
 * again, because the nested constructor reads LongFart while it still holds its default. Particles
 * rise slowly, and their X velocity runs opposite to the emitter's facing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using SylaTo;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class FartEffect : VisualEffect
    {
        private sealed class Particles : ParticleEffect
        {
            private readonly FartEffect owner = null;

            internal Particles(FartEffect owner)
            {
                this.owner = owner;

                OriginRadius = new Vector2(3f);
                ParticlesPerBurst = 30;
                // Runs inside the FartEffect constructor before LongFart is assigned, so it yields
                // 1; Start sets the real count.
                MaximumBursts = owner.LongFart ? 2 : 1;

                BurstInterval = 100;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = NWGame.EnvironmentAtlas.Pixel;
                particle.Age = GameHelper.RandomNext(500, 1800);
                particle.SetColorBehavior(ColorPalette.Fart, Color.Transparent, particle.Age);

                // A random radius up to 3 times cosine and sine gives offsets within 3 px that are
                // subtracted from the relative point.
                float horizontalDeviation = (float)(GameHelper.RandomNext(OriginRadius.X) * Math.Cos(GameHelper.RandomNext(360)));
                float verticalDeviation = (float)(GameHelper.RandomNext(OriginRadius.Y) * Math.Sin(GameHelper.RandomNext(360)));

                particle.Position = owner.Emitter.GetRelativePoint
                (
                    owner.EmitterRelativePosition.X - horizontalDeviation,
                    owner.EmitterRelativePosition.Y - verticalDeviation
                );

                // Positive X speed with negative Y speed moves right and up; Y acceleration of -4
                // to -2 keeps the rise going.
                particle.Velocity = new Vector2(GameHelper.RandomNext(4, 12), GameHelper.RandomNext(-18, -4));
                particle.Acceleration = new Vector2(GameHelper.RandomNext(4, 8), GameHelper.RandomNext(-4, -2));

                // Facing right flips X velocity to the left, and facing left keeps it moving
                // right, so the puff always goes against the facing.
                if (owner.Emitter.IsFacingRight)
                    particle.Velocity *= new Vector2(-1, 1); //No te confundas, particle.Velocity es la varible velocidad de la partícula

                particle.SetScaleBehavior(0.1f, 1, 1.8f, 3);
            }
        }

        public Thing Emitter { get; private set; } = null;
        public Vector2 EmitterRelativePosition { get; private set; } = Vector2.Zero;
        public bool LongFart { get; private set; } = false;

        private readonly Particles particles = null;

        public FartEffect()
        {
            particles = new Particles(this);
            RegisterParticles(particles);
        }

        public void Start(Thing emitter, Vector2 emitterRelativePosition, bool longFart)
        {
            Emitter = emitter ?? throw new ArgumentNullException(nameof(emitter));
            EmitterRelativePosition = emitterRelativePosition;
            LongFart = longFart;

            // Overrides the constructor value with the flag just stored.
            particles.MaximumBursts = LongFart ? 2 : 1;

            Start();
        }
    }
}
