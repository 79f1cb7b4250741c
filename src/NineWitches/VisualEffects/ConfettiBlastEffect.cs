/*
 * Fires three bursts of 100 confetti pieces from a fixed point, one interval of 100 apart. Start
 * stores the position and horizontal range that the nested particles read from their owner. Each
 * piece launches upward at 200 to 300 with a random sideways speed within the range. Downward
 * acceleration then turns it back down while sideways acceleration pushes it further out on its
 * side.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class ConfettiBlastEffect : VisualEffect
    {
        private sealed class Particles : ParticleEffect
        {
            private readonly ConfettiBlastEffect owner = null;

            internal Particles(ConfettiBlastEffect owner)
            {
                this.owner = owner;

                MaximumBursts = 3;
                ParticlesPerBurst = 100;
                BurstInterval = 100;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.ConfettiParticles);
                particle.Age = GameHelper.RandomNext(2500, 4500);
                particle.SetColorBehavior(Color.White, Color.Transparent, particle.Age);

                particle.Position = owner.Position;
                // X speed is drawn from minus Range to Range; e.g. Range 80 gives -80 to 80.
                particle.Velocity = new Vector2(GameHelper.RandomNext(-owner.Range, owner.Range), GameHelper.RandomNext(-300, -200));

                int xAccel = GameHelper.RandomNext(30, 50);

                // Acceleration takes the sign of X velocity so pieces keep spreading outward; zero
                // X velocity gets a positive push.
                if (particle.Velocity.X < 0)
                    xAccel = xAccel * -1;

                particle.Acceleration = new Vector2(xAccel, GameHelper.RandomNext(100, 140));
                particle.SetScaleBehavior(0.5f, 1, 1, 2);
                particle.SetRotationBehavior(0, 10, 1);
            }
        }

        public Vector2 Position { get; private set; }
        public int Range { get; private set; }

        private readonly Particles particles = null;

        public ConfettiBlastEffect()
        {
            particles = new Particles(this);

            RegisterParticles(particles);
        }

        public void Start(Vector2 position, int range)
        {
            Position = position;
            Range = range;

            Start();
        }
    }
}
