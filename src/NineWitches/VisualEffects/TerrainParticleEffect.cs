/*
 * Spawns one burst of terrain particles at a position for a damageable emitter: pixel dust on
 * solid terrain, or a splash on liquid terrain. Start records the spawn point and terrain area,
 * sizes the burst and the maximum scale by the emitter's body size, sets the particle origin and
 * then starts. The nested Particles class reads TerrainArea and maxScale through its owner when
 * creating each particle, so both must be set before Start.
 */
using System;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class TerrainParticleEffect : VisualEffect
    {
        readonly Particles particles;
        /// <summary>
        /// The upper scale for dust particles. It is 3 until Start picks a value from the body
        /// size.
        /// </summary>
        float maxScale = 3;

        public TerrainParticleEffect()
        {
            this.particles = new Particles(this);
            this.RegisterParticles(particles);
        }
        sealed class Particles : ParticleEffect
        {
            readonly TerrainParticleEffect owner;

            internal Particles(TerrainParticleEffect owner)
            {
                this.owner = owner;
                // A single burst per start.
                this.MaximumBursts = 1;
                this.BurstInterval = 100;
            }
            void InitializeDustParticle(Particle particle)
            {
                particle.Image = NWGame.EnvironmentAtlas.Pixel;
                particle.Age = GameHelper.RandomNext(400, 800);
                // Dust fades out over half of its age.
                particle.SetColorBehavior(owner.TerrainArea.ParticleColor * GameHelper.RandomNext(0.4f, 0.6f), Color.Transparent, particle.Age / 2);
                particle.Position = this.Origin;
                // A small, flat spread around the origin: up to 8 horizontally and 2 vertically.
                var x = (float)(GameHelper.RandomNext(8) * Math.Cos(GameHelper.RandomNext(360)));
                var y = (float)(GameHelper.RandomNext(2) * Math.Sin(GameHelper.RandomNext(360)));
                particle.Position += new Vector2(x, y);
                particle.Velocity = new Vector2(GameHelper.RandomNext(-3, 3), GameHelper.RandomNext(-10, -5));
                // Positive Y acceleration slows the slight upward drift and then pulls the dust
                // back down.
                particle.Acceleration = new Vector2(GameHelper.RandomNext(-3, 3), GameHelper.RandomNext(4, 6));
                particle.SetScaleBehavior(0f, 2, 4, owner.maxScale);
            }
            void InitializeWaterPuddleParticle(Particle particle)
            {
                particle.Image = NWGame.EnvironmentAtlas.Pixel;
                particle.Age = GameHelper.RandomNext(300, 600);
                particle.SetColorBehavior(owner.TerrainArea.ParticleColor * 0.9f, Color.Transparent, particle.Age);
                particle.Position = this.Origin;
                var x = (float)(GameHelper.RandomNext(this.OriginRadius.X) * Math.Cos(GameHelper.RandomNext(360)));
                var y = (float)(GameHelper.RandomNext(this.OriginRadius.Y) * Math.Sin(GameHelper.RandomNext(360)));
                particle.Position += new Vector2(x, y);
                // Adding the offset to X velocity throws drops outward. A drop 5 units right of
                // the origin gets 5 extra to the right.
                particle.Velocity = new Vector2(GameHelper.RandomNext(-25, 25) + x, GameHelper.RandomNext(-60, -40));
                // Horizontal acceleration follows the sign of the horizontal velocity. A downward
                // pull of 150–230 arcs each drop back after its upward launch of 40–60.
                particle.Acceleration = new Vector2(particle.Velocity.X >= 0 ? GameHelper.RandomNext(25, 40) : GameHelper.RandomNext(-40, -25), GameHelper.RandomNext(150, 230));
                particle.SetScaleBehavior(1, -0.25f, -0.25f, 1);
            }

            protected override void InitializeParticle(Particle particle)
            {
                // Liquid areas produce splashes; anything else produces dust.
                if (owner.TerrainArea.IsLiquid)
                {
                    this.InitializeWaterPuddleParticle(particle);
                }
                else
                {
                    this.InitializeDustParticle(particle);
                }
            }
        }


        public Vector2 SpawnPosition { get; set; }
        public void Start(DamageableThing emitter, Vector2 spawnPosition, TerrainArea terrainArea)
        {
            this.SpawnPosition = spawnPosition;
            this.TerrainArea = terrainArea;
            // Small and Average share a maximum scale of 1 and differ only in count, 3 versus 5,
            // while Huge gets 9 particles scaled up to 5. A size not listed here keeps the earlier
            // or default values.
            switch (emitter.Size)
            {
                case BodySize.Small:
                    this.particles.ParticlesPerBurst = 3;
                    this.maxScale = 1;
                    break;
                case BodySize.Average:
                    this.particles.ParticlesPerBurst = 5;
                    this.maxScale = 1;
                    break;
                case BodySize.Large:
                    this.particles.ParticlesPerBurst = 7;
                    this.maxScale = 3;
                    break;
                case BodySize.Huge:
                    this.particles.ParticlesPerBurst = 9;
                    this.maxScale = 5;
                    break;
            }
            this.particles.Origin = spawnPosition;
            this.Start();
        }
        public TerrainArea TerrainArea { get; private set; }
    }
}
