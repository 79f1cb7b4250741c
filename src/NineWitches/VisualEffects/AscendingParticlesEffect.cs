/*
 * Spawns pixel particles along the bottom edge of a target sprite and sends them rising with
 * growing upward speed, their color running from transparent to a chosen color. The outer effect
 * holds the target and the color, and the nested particle effect reads both through its owner for
 * every particle it initializes, so Start must set them before it calls the base Start. Start also
 * fixes bursts at an interval of 100 and takes the burst size and burst count from its caller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class AscendingParticlesEffect : VisualEffect
    {
        private sealed class Particles : ParticleEffect
        {
            /// <summary>
            /// Back-reference used to read Target and ParticleColor while particles are created.
            /// </summary>
            private readonly AscendingParticlesEffect owner = null;

            internal Particles(AscendingParticlesEffect owner)
            {
                this.owner = owner;
                OriginRadius = new Vector2(3f);
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = NWGame.EnvironmentAtlas.Pixel;
                particle.Age = GameHelper.RandomNext(3600, 5400);
                particle.SetColorBehavior(Color.Transparent, owner.ParticleColor, particle.Age);

                particle.Position = new Vector2
                (
                    GameHelper.RandomNext(owner.Target.BoundingBox.Left + 15, owner.Target.BoundingBox.Right - 15),
                    owner.Target.BoundingBox.Bottom
                );

                // A random radius up to OriginRadius.Y (3) times a sine stays within 3 px above or
                // below the bottom edge.
                float verticalDeviation = (float)(GameHelper.RandomNext(OriginRadius.Y) * Math.Sin(GameHelper.RandomNext(360)));
                particle.Position += new Vector2(0, verticalDeviation);

                // Negative Y moves up on screen, and the negative acceleration on the next line
                // makes the rise speed up over the particle's life.
                particle.Velocity = new Vector2(0, GameHelper.RandomNext(-60, -20));
                particle.Acceleration = new Vector2(0, GameHelper.RandomNext(-10, -5));
                particle.SetScaleBehavior(GameHelper.RandomNext(0.6f, 1f), 0.7f, 0.5f, 1);
            }
        }

        public Color ParticleColor { get; private set; } = Color.Transparent;
        public Sprite Target { get; private set; } = null;

        private readonly Particles particles = null;

        public AscendingParticlesEffect()
        {
            particles = new Particles(this);
            RegisterParticles(particles);
        }

        public void Start(Sprite target, Color particleColor, int particlesPerBurst, int maximumBursts)
        {
            // A null target throws before color or burst settings change, so the effect is never
            // started without a sprite to read from.
            Target = target ?? throw new ArgumentNullException(nameof(target));
            ParticleColor = particleColor;

            particles.BurstInterval = 100;
            particles.ParticlesPerBurst = particlesPerBurst;
            particles.MaximumBursts = maximumBursts;

            Start();
        }
    }
}
