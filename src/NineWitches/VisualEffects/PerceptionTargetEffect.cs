/*
 * Shows astral particles rising from a bounds rectangle, bursting only while the session is on the
 * Astral plane. Start stores the bounds before starting, because the nested Particles class reads
 * them through its owner. OnStart sets 5 particles per burst and at most 25 bursts spaced 100
 * apart. The particles stop the effect themselves once none are alive.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class PerceptionTargetEffect : VisualEffect
    {
        RectangleF bounds;
        readonly Particles particles;

        public PerceptionTargetEffect()
        {
            this.particles = new Particles(this);
            this.RegisterParticles(particles);
        }
        sealed class Particles : ParticleEffect
        {
            readonly PerceptionTargetEffect owner;

            internal Particles(PerceptionTargetEffect owner)
            {
                this.owner = owner;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.AstralParticles);
                particle.Age = GameHelper.RandomNext(800, 2000);
                particle.SetColorBehavior(Color.White * GameHelper.RandomNext(0.6f, 0.8f), Color.Transparent, particle.Age / GameHelper.RandomNext(1, 3));
                particle.Position = new Vector2(GameHelper.RandomNext(this.owner.bounds.Left, this.owner.bounds.Right), this.owner.bounds.Bottom - GameHelper.RandomNext(2, 8));
                particle.Velocity = new Vector2(0, GameHelper.RandomNext(-20, -10));
                particle.Acceleration = new Vector2(0, GameHelper.RandomNext(-40, -20));
                // Every particle starts at the same small scale of 0.1.
                particle.SetScaleBehavior(0.1f, 1, 0.3f, 1);
            }

            protected override void OnUpdate(GameTime gameTime)
            {
                base.OnUpdate(gameTime);
                // This check runs after base.OnUpdate, so Stop happens on any update that ends
                // with no live particles, such as when all of them have aged out.
                if (this.ParticleCount == 0)
                {
                    this.Stop();
                }
            }

            /// <summary>
            /// Off the Astral plane no new bursts happen, so the count can fall to zero and stop
            /// the effect.
            /// </summary>
            public override bool CanBurst => NWGame.Session.CurrentPlane == Plane.Astral && base.CanBurst;
        }


        protected override void OnStart()
        {
            base.OnStart();
            this.particles.ParticlesPerBurst = 5;
            this.particles.MaximumBursts = 25;
            this.particles.BurstInterval = 100;
        }
        public void Start(RectangleF bounds)
        {
            this.bounds = bounds;
            this.Start();
        }
    }
}
