/*
 * Spawns dark dust motes at random points of the safe area in repeating bursts, fades each from
 * transparent to white and back out over its life, and removes any mote that drifts out of a
 * padded rectangle.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches
{
    public sealed class DustParticles : ParticleEffect
    {
        internal DustParticles()
        {
            // Each burst adds 40 particles every 2000, with at most 250 live at once.
            ParticlesPerBurst = 40;
            BurstInterval = 2000;
            MaximumBursts = -1;
            MaximumParticles = 250;
        }

        /// <summary>
        /// Spans x from -10 to 330 and y from -10 to 190.
        /// </summary>
        private RectangleF viewport = new RectangleF(-10f, -10f, 340f, 200f);

        protected override void InitializeParticle(Particle particle)
        {
            particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.DarkParticles);

            particle.Age = 5000 + GameHelper.RandomNext(5000);
            particle.SetColorBehavior(Color.Transparent, Color.White, particle.Age);

            particle.Position = GameConfig.SafeArea.GetRandomPoint();

            particle.Acceleration = new Vector2(GameHelper.RandomNext(1, 4), GameHelper.RandomNext(-0.1f, 0.1f));
            particle.Velocity = new Vector2(GameHelper.RandomNext(2, 4), GameHelper.RandomNext(-4, 4));

            var speedXFactor = GameHelper.RandomNext(-1.25f, 1.25f);
            var speedYFactor = GameHelper.RandomNext(-1.15f, 1.15f);
            particle.Velocity *= new Vector2(speedXFactor, speedYFactor);

            particle.Acceleration *= GameHelper.RandomNext(-1.25f, 1.25f);
        }

        protected override void UpdateParticle(Particle particle)
        {
            if (!viewport.Contains(particle.Position))
            {
                // An age of 0 retires the particle.
                particle.Age = 0;
                return;
            }

            // After this reversal the final color is transparent, so the FinalColor check lets it
            // run only once per particle.
            if (particle.Age <= 1000 && particle.FinalColor == Color.White)
                particle.SetColorBehavior(Color.White, Color.Transparent, particle.Age);
        }
    }
}
