/*
 * Splashes colored droplets up from across the width of an emitter's bounding box, sized by its
 * body size. Start stores the emitter, color and size, sets the per-burst count and scale limit
 * from the size, and then calls the base Start. The particle class reads these values through its
 * owner across two bursts spaced 100 ms apart.
 */
using System;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class WaterSplashEffect : VisualEffect
    {
        /// <summary>
        /// Overwritten by Start for each listed BodySize; any other size keeps the last value set.
        /// </summary>
        private float maxScale = 3;
        private readonly Particles particles;

        public WaterSplashEffect()
        {
            particles = new Particles(this);
            RegisterParticles(particles);
        }

        public BodySize BodySize { get; set; }
        public Color Color { get; set; }
        public Thing25D Emitter { get; private set; }

        public void Start(Thing25D emitter, Color color, BodySize bodySize)
        {
            Emitter = emitter ?? throw new ArgumentNullException(nameof(emitter));
            Color = color;
            BodySize = bodySize;

            // Small spawns 10 particles per burst, Average 20, Large 30 and Huge 50, so two bursts
            // give a Huge splash up to 100. Small and Average share a scale limit of 1, Large uses
            // 3 and Huge uses 5.
            switch (bodySize)
            {
                case BodySize.Small:
                    particles.ParticlesPerBurst = 10;
                    maxScale = 1;
                    break;
                case BodySize.Average:
                    particles.ParticlesPerBurst = 20;
                    maxScale = 1;
                    break;
                case BodySize.Large:
                    particles.ParticlesPerBurst = 30;
                    maxScale = 3;
                    break;
                case BodySize.Huge:
                    particles.ParticlesPerBurst = 50;
                    maxScale = 5;
                    break;
            }

            Start();
        }

        private sealed class Particles : ParticleEffect
        {
            private readonly WaterSplashEffect owner;

            internal Particles(WaterSplashEffect owner)
            {
                this.owner = owner;
                MaximumBursts = 2;
                BurstInterval = 100;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = NWGame.EnvironmentAtlas.Pixel;
                particle.Age = GameHelper.RandomNext(400, 700);

                particle.SetColorBehavior(owner.Color * 0.9f, Color.Transparent, particle.Age);

                // The x position is drawn across the box width and y is the emitter's PositionY,
                // so droplets start from that one height.
                particle.Position = new Vector2(
                    GameHelper.RandomNext(owner.Emitter.BoundingBox.Left, owner.Emitter.BoundingBox.Right),
                    owner.Emitter.PositionY);

                var xRand = (float)(GameHelper.RandomNext(OriginRadius.X) *
                                    Math.Cos(GameHelper.RandomNext(360)));
                var yRand = (float)(GameHelper.RandomNext(OriginRadius.Y) *
                                    Math.Sin(GameHelper.RandomNext(360)));
                particle.Position += new Vector2(xRand, yRand);
                particle.Velocity = new Vector2(GameHelper.RandomNext(-25, 25) + xRand,
                    GameHelper.RandomNext(-60, -40));
                // The x acceleration has the same sign as the x velocity, so droplets keep
                // spreading. A y acceleration of 100–200 against a launch of -60 to -40 arcs them
                // back down.
                particle.Acceleration = new Vector2(
                    particle.Velocity.X >= 0 ? GameHelper.RandomNext(25, 40) : GameHelper.RandomNext(-40, -25),
                    GameHelper.RandomNext(100, 200));
                // owner.maxScale is read at particle creation, so the value set by the latest
                // Start applies.
                particle.SetScaleBehavior(1, -0.25f, -0.25f, owner.maxScale);
            }
        }
    }
}
