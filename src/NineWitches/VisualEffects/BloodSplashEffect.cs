/*
 * Throws one burst of blood-colored pixels from a given origin, tinted by blood kind and mirrored
 * by the emitter's horizontal flip. Start stores the emitter, blood kind, burst size and origin,
 * and the nested BloodParticles reads these from its owner while initializing each particle. Each
 * drop starts upward with a sideways kick, then downward acceleration bends it into an arc while
 * its sideways acceleration pushes it further out on the side it was moving.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using SylaTo;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class BloodSplashEffect : VisualEffect
    {
        private sealed class BloodParticles : ParticleEffect
        {
            private readonly BloodSplashEffect owner = null;

            internal BloodParticles(BloodSplashEffect owner)
            {
                this.owner = owner;

                // A single burst per Start.
                MaximumBursts = 1;
                OriginRadius = new Vector2(3f);
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = NWGame.EnvironmentAtlas.Pixel;
                particle.Age = GameHelper.RandomNext(300, 600);
                // Fades from 90 percent to 30 percent of the blood color over the full lifetime.
                particle.SetColorBehavior(ColorPalette.GetBloodColor(owner.bloodKind) * 0.9f, ColorPalette.GetBloodColor(owner.bloodKind) * 0.3f, particle.Age);

                particle.Position = Origin;

                // Both offsets stay within OriginRadius (3 px) of the origin.
                float horizontalDeviation = (float)(GameHelper.RandomNext(OriginRadius.X) * Math.Cos(GameHelper.RandomNext(360)));
                float verticalDeviation = (float)(GameHelper.RandomNext(OriginRadius.Y) * Math.Sin(GameHelper.RandomNext(360)));

                particle.Position += new Vector2(horizontalDeviation, verticalDeviation);

                // The horizontal offset is added to the random X speed, so drops spawned right of
                // the origin fly further right; e.g. a random 10 with offset 2 gives 12.
                particle.Velocity = new Vector2(GameHelper.RandomNext(-25, 25) + horizontalDeviation, GameHelper.RandomNext(-60, -40));
                // X acceleration takes the sign of X velocity so sideways motion speeds up
                // outward; a zero X velocity counts as positive. Y of 150 to 230 pulls down,
                // overturning the initial upward speed of 40 to 60.
                particle.Acceleration = new Vector2(particle.Velocity.X >= 0 ? GameHelper.RandomNext(25, 40) : GameHelper.RandomNext(-40, -25), GameHelper.RandomNext(150, 230));

                // Velocity and acceleration X are negated together so the whole arc mirrors, not
                // just the launch.
                if (owner.Emitter.Effects == SpriteEffects.FlipHorizontally)
                {
                    particle.Velocity *= new Vector2(-1, 1); //No te confundas, particle.Velocity es la varible velocidad de la partícula
                    particle.Acceleration *= new Vector2(-1, 1);
                }

                particle.SetScaleBehavior(1f, -0.25f, -0.25f, 1);
            }
        }

        public DamageableThing Emitter { get; private set; } = null;

        /// <summary>
        /// Read directly by the nested BloodParticles through its owner reference.
        /// </summary>
        private BloodKind bloodKind = 0;
        private readonly BloodParticles particles = null;

        public BloodSplashEffect()
        {
            particles = new BloodParticles(this);
            RegisterParticles(particles);
        }

        public void Start(DamageableThing emitter, BloodKind bloodKind, int particlesPerBurst, Vector2 origin)
        {
            Emitter = emitter ?? throw new ArgumentNullException(nameof(emitter));
            this.bloodKind = bloodKind;
            particles.ParticlesPerBurst = particlesPerBurst;
            particles.Origin = origin;

            Start();
        }
    }
}
