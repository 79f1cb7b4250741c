/*
 * Puffs colored sparks from a point in three bursts of 15, spaced 50 ms apart. Start copies the
 * spawn point to both the particle origin and the public SpawnPosition before the base Start. The
 * particle class spreads each spark along a 5-unit horizontal radius and launches it upward.
 * Acceleration then curves the spark outward and back down.
 */
using System;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class SpellEffect : VisualEffect
    {
        private readonly Particles particles;

        public SpellEffect()
        {
            particles = new Particles();
            RegisterParticles(particles);
        }

        /// <summary>
        /// Stored for callers only; the particles read Origin.
        /// </summary>
        public Vector2 SpawnPosition { get; set; }

        public void Start(Vector2 spawnPosition)
        {
            particles.Origin = spawnPosition;
            SpawnPosition = spawnPosition;
            Start();
        }

        private sealed class Particles : ParticleEffect
        {
            private readonly Color[] colors =
            {
                new Color(150, 100, 215), new Color(190, 65, 20), new Color(227, 54, 132)
            };

            internal Particles()
            {
                MaximumBursts = 3;
                BurstInterval = 50;
                ParticlesPerBurst = 15;
                OriginRadius = new Vector2(5, 0);
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = NWGame.EnvironmentAtlas.Pixel;
                particle.Age = GameHelper.RandomNext(500, 900);

                // Each spark takes one of the three palette colors at 90% strength and fades to
                // transparent over its full Age.
                particle.SetColorBehavior(colors[GameHelper.RandomIndex(colors)] * 0.9f,
                    Color.Transparent, particle.Age);

                particle.Position = Origin;

                var xRand = (float)(GameHelper.RandomNext(OriginRadius.X) *
                                    Math.Cos(GameHelper.RandomNext(360)));
                var yRand = (float)(GameHelper.RandomNext(OriginRadius.Y) *
                                    Math.Sin(GameHelper.RandomNext(360)));

                particle.Position += new Vector2(xRand, yRand);
                particle.Velocity = new Vector2(GameHelper.RandomNext(-15, 15) + xRand,
                    GameHelper.RandomNext(-40, -20));
                // Horizontal acceleration depends on the sign of the x velocity. Sparks moving
                // toward positive x get 5–20, the others -40 to -25, so both keep spreading
                // outward. A y acceleration of 10–50 turns the -40 to -20 climb into a fall.
                particle.Acceleration = new Vector2(
                    particle.Velocity.X >= 0 ? GameHelper.RandomNext(5, 20) : GameHelper.RandomNext(-40, -25),
                    GameHelper.RandomNext(10, 50));
                particle.SetScaleBehavior(1, 0.2f, -0.2f, GameHelper.RandomNext(1, 3));
            }
        }
    }
}
