/*
 * Sprays an explosion of colored particles from a point, sized by magnitude and colored by kind.
 * Start records the kind and magnitude and sets a 5-unit origin radius before the base Start.
 * OnStart maps the magnitude to burst size and count. The nested particle class reads kind and
 * magnitude through its owner to pick image, lifetime, speed and color. Dark-particle explosions
 * use black dark-particle images, mines use soil tones, and every other kind uses semi-transparent
 * fire colors.
 */
using System;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class ExplosionEffect : VisualEffect
    {
        private ExplosionKind explosionKind;
        private ExplosionMagnitude explosionMagnitude;
        /// <summary>
        /// The fire tones carry an alpha of 200, while the soil tones below are opaque.
        /// </summary>
        private readonly Color[] fireColors =
        {
            new Color(251, 41, 0, 200),
            new Color(251, 105, 0, 200),
            new Color(255, 178, 3, 200)
        };

        private readonly ExplosionParticles particles;

        private readonly Color[] soilColors =
        {
            new Color(88, 67, 58), new Color(139, 98, 84), new Color(70, 43, 38)
        };

        public ExplosionEffect()
        {
            particles = new ExplosionParticles(this);
            RegisterParticles(particles);
        }

        private Color GetColor()
        {
            if (explosionKind == ExplosionKind.DarkParticles)
            {
                return Color.Black;
            }

            if (explosionKind == ExplosionKind.Mine)
            {
                return GameHelper.GetRandomElement(soilColors);
            }

            return GameHelper.GetRandomElement(fireColors);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Small fires one burst of 40, Medium one of 70, and Large two of 100 spaced 100 ms
            // apart. Any other magnitude value leaves the burst size and count unchanged.
            switch (explosionMagnitude)
            {
                case ExplosionMagnitude.Small:
                    particles.ParticlesPerBurst = 40;
                    particles.MaximumBursts = 1;
                    break;
                case ExplosionMagnitude.Medium:
                    particles.ParticlesPerBurst = 70;
                    particles.MaximumBursts = 1;
                    break;
                case ExplosionMagnitude.Large:
                    particles.ParticlesPerBurst = 100;
                    particles.MaximumBursts = 2;
                    break;
            }

            particles.BurstInterval = 100;
        }

        public void Start(Vector2 position, ExplosionKind kind, ExplosionMagnitude magnitude)
        {
            explosionKind = kind;
            explosionMagnitude = magnitude;

            particles.Origin = position;
            particles.OriginRadius = new Vector2(5);

            Start();
        }

        private sealed class ExplosionParticles : ParticleEffect
        {
            private readonly ExplosionEffect owner;

            internal ExplosionParticles(ExplosionEffect owner)
            {
                this.owner = owner;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = owner.explosionKind == ExplosionKind.DarkParticles
                    ? GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.DarkParticles)
                    : NWGame.EnvironmentAtlas.Pixel;

                // Lifetime grows with the magnitude's numeric value; a draw of 300 with a value of
                // 2 gives 600 * 3 = 1800.
                particle.Age = (300 + GameHelper.RandomNext(600)) * ((int)owner.explosionMagnitude + 1);

                // Fading starts once half of the Age has passed, and the color span below is half
                // of that again.
                particle.FadeAge = particle.Age / 2;

                particle.Position = Origin;

                Vector2 posOffset = new Vector2(GameHelper.RandomNext(OriginRadius.X) *
                                                (float)Math.Cos(GameHelper.RandomNext(360)),
                    GameHelper.RandomNext(OriginRadius.Y) *
                    (float)Math.Sin(GameHelper.RandomNext(360)));

                particle.Position += posOffset;

                Vector2 velocity = Vector2.Zero;
                // Speed grows with the particle's offset from the origin, so outer particles fly
                // faster. The y velocity is -30 times the absolute vertical offset, so it never
                // points toward positive y. An offset of (2, -3) gives x = draw + 30 and y = -90.
                velocity.X = GameHelper.RandomNext(15) + posOffset.X * 15;
                velocity.Y = -30 * Math.Abs(posOffset.Y);
                particle.Velocity = velocity;

                if (owner.explosionMagnitude == ExplosionMagnitude.Medium)
                {
                    particle.Velocity *= 1.3f;
                }
                else if (owner.explosionMagnitude == ExplosionMagnitude.Large)
                {
                    particle.Velocity *= 2f;
                }

                // This uses the local velocity from before the magnitude scaling, so for y = -90
                // the y acceleration is 22.5 before its own scaling below, which pulls particles
                // back.
                particle.Acceleration = new Vector2(4, velocity.Y / 4 * -1);

                if (owner.explosionMagnitude == ExplosionMagnitude.Medium)
                {
                    particle.Acceleration *= 1.3f;
                }
                else if (owner.explosionMagnitude == ExplosionMagnitude.Large)
                {
                    particle.Acceleration *= 2f;
                }

                particle.SetScaleBehavior(GameHelper.RandomNext(1, 3), -0.1f, -1, 2);

                Color color = owner.GetColor();
                // The color dims to 30% strength over a quarter of the Age.
                particle.SetColorBehavior(color, color * 0.3f, particle.FadeAge / 2);
                // The spin rate follows horizontal speed, so faster sideways particles rotate
                // faster.
                particle.SetRotationBehavior(0, particle.Velocity.X * 2.5f, 0.97f);
            }
        }
    }
}
