/*
 * Kicks up small dust pixels around an emitter's position in up to five bursts spaced 100 ms
 * apart. OnStart raises the per-burst count to 7 and replaces the initial scale limit of 3 with 8.
 * The nested particle class reads the emitter position and that limit through its owner.
 */
using System;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class DodgeDustEffect : VisualEffect
    {
        private readonly DustParticles dustParticles;
        private Thing25D emitter;

        /// <summary>
        /// Passed as the last argument of SetScaleBehavior for every particle.
        /// </summary>
        private float maxScale = 3;

        public DodgeDustEffect()
        {
            dustParticles = new DustParticles(this);
            RegisterParticles(dustParticles);
        }

        protected override void OnStart()
        {
            base.OnStart();
            dustParticles.ParticlesPerBurst = 7;
            maxScale = 8;
        }

        public void Start(Thing25D emitter)
        {
            this.emitter = emitter;
            Start();
        }

        private sealed class DustParticles : ParticleEffect
        {
            private readonly DodgeDustEffect owner;

            internal DustParticles(DodgeDustEffect owner)
            {
                this.owner = owner;
                MaximumBursts = 5;
                BurstInterval = 100;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = NWGame.EnvironmentAtlas.Pixel;
                particle.Age = GameHelper.RandomNext(300, 600);

                particle.SetColorBehavior(ColorPalette.DustParticle, Color.Transparent,
                    particle.Age / 2);

                particle.Position = owner.emitter.Position;
                // The spread reaches up to 8 units horizontally but only 2 vertically, which gives
                // a flat scatter around the emitter position.
                float xRand = (float)(GameHelper.RandomNext(8) * Math.Cos(GameHelper.RandomNext(360)));
                float yRand = (float)(GameHelper.RandomNext(2) * Math.Sin(GameHelper.RandomNext(360)));
                particle.Position += new Vector2(xRand, yRand);
                // Particles rise with a velocity of -20 to -10 and are slowed by a positive
                // acceleration of 8–12, while their color fades over half the Age.
                particle.Velocity = new Vector2(0, GameHelper.RandomNext(-20, -10));
                particle.Acceleration = new Vector2(0, GameHelper.RandomNext(8, 12));
                particle.SetScaleBehavior(0, 3, 5, owner.maxScale);
                particle.SetRotationBehavior(0, 10, 1);
            }
        }
    }
}
