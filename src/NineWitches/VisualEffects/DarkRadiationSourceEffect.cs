/*
 * Emits a continuous stream of dark particles around an emitter's bounding box, either falling in
 * from above (absorb) or rising off the bottom of the box (expel). The outer effect holds the
 * emitter and mode. OnStart configures bursts of 30 every 66 ms, capped at 300 live particles. In
 * expel mode the nested class mixes in skull images: a millisecond cooldown, counted down in
 * OnUpdate, lets one skull replace a normal particle whenever the cooldown has run out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    internal sealed class DarkRadiationSourceEffect : VisualEffect
    {
        private Thing25D emitter;
        private readonly DarkParticles particles;

        internal DarkRadiationSourceEffect()
        {
            particles = new DarkParticles(this);
            RegisterParticles(particles);
        }

        protected override void OnStart()
        {
            base.OnStart();
            particles.ParticlesPerBurst = 30;
            particles.MaximumBursts = -1;
            particles.BurstInterval = 66;
            particles.MaximumParticles = 300;
        }

        public DarkRadiationEmitterMode Mode { get; private set; }

        public void Start(Thing25D emitter, DarkRadiationEmitterMode mode)
        {
            this.emitter = emitter;
            Mode = mode;
            Start();
        }

        /// <summary>
        /// Only MaximumBursts is changed here, from the -1 that OnStart sets to 0; no particle
        /// state is touched.
        /// </summary>
        public void StopEmition()
        {
            particles.MaximumBursts = 0;
        }

        private sealed class DarkParticles : ParticleEffect
        {
            private readonly DarkRadiationSourceEffect owner;
            /// <summary>
            /// Milliseconds left before the next skull may spawn. It starts at 0, so the first
            /// particle initialized in expel mode is a skull.
            /// </summary>
            private int skullSpawnCooldown;

            internal DarkParticles(DarkRadiationSourceEffect owner)
            {
                this.owner = owner;
            }

            private void SetupAbsorbedParticle(Particle particle, RectangleF bbox)
            {
                // Absorbed particles start at a fixed y of -20 with x anywhere across the box
                // width. Both their velocity and acceleration point toward positive y, and they
                // fade from 40–60% white over their full Age.
                particle.Age = GameHelper.RandomNext(1100, 1300);
                float startAlpha = GameHelper.RandomNext(0.4f, 0.6f);

                particle.SetColorBehavior(Color.White * startAlpha, Color.Transparent, particle.Age);
                particle.Position = new Vector2(GameHelper.RandomNext(bbox.Left, bbox.Right), -20);
                particle.Velocity = new Vector2(0, GameHelper.RandomNext(50, 70));
                particle.Acceleration = new Vector2(0, GameHelper.RandomNext(80, 130));
            }

            private void SetupExpelledParticle(Particle particle, RectangleF bbox)
            {
                particle.Age = GameHelper.RandomNext(1500, 2000);
                float startAlpha = GameHelper.RandomNext(0.4f, 0.6f);
                // The third color argument is Age divided by a RandomNext(1, 3) draw; for an Age
                // of 1800 and a draw of 2 it is 900.
                particle.SetColorBehavior(Color.White * startAlpha, Color.Transparent, particle.Age / GameHelper.RandomNext(1, 3));
                particle.Position = new Vector2(GameHelper.RandomNext(bbox.Left, bbox.Right),
                    bbox.Bottom - GameHelper.RandomNext(2, 8));
                particle.Velocity = new Vector2(0, GameHelper.RandomNext(-70, -50));
                // The drift is never negative, so expelled particles only bend toward positive x.
                int drift = GameHelper.RandomNext(0, 20);
                particle.Acceleration = new Vector2(drift, GameHelper.RandomNext(-130, -80));
                particle.SetScaleBehavior(GameHelper.RandomNext(0.2f, 1.6f), 1, 2, 2);
            }

            private static void SetupSkullParticle(Particle particle, RectangleF bbox)
            {
                particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.SkullParticles);
                particle.Age = GameHelper.RandomNext(1000, 2500);

                particle.SetColorBehavior(Color.White * GameHelper.RandomNext(0.6f, 0.9f),
                    Color.Transparent, particle.Age / GameHelper.RandomNext(1, 3));

                particle.Position = new Vector2(GameHelper.RandomNext(bbox.Left, bbox.Right),
                    bbox.Bottom - GameHelper.RandomNext(2, 8));

                particle.Velocity = new Vector2(GameHelper.RandomNext(-54, 54), GameHelper.RandomNext(-80, -30));
                // Acceleration is the velocity scaled by a positive factor, so a skull speeds up
                // along its launch direction; a velocity of (-20, -50) with a factor of 2 gives
                // (-40, -100).
                particle.Acceleration = particle.Velocity * GameHelper.RandomNext(1, 4);

                // Skulls that move toward negative x are mirrored so the image faces their
                // direction.
                if (particle.Velocity.X < 0)
                {
                    particle.Effects = SpriteEffects.FlipHorizontally;
                }

                particle.SetScaleBehavior(0.1f, GameHelper.RandomNext(1, 4), GameHelper.RandomNext(1, 8), 100);
            }

            protected override void InitializeParticle(Particle particle)
            {
                var bbox = owner.emitter.BoundingBox;

                // The skull branch is tested first and only in Expel mode, so absorb mode never
                // consumes or resets the cooldown.
                if (skullSpawnCooldown <= 0 && owner.Mode == DarkRadiationEmitterMode.Expel)
                {
                    SetupSkullParticle(particle, bbox);
                    // OnUpdate is the only place where the cooldown falls, so at most one particle
                    // in a burst of 30 becomes a skull.
                    skullSpawnCooldown = GameHelper.RandomNext(50, 200);
                }
                else
                {
                    particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.HoleParticles);

                    if (owner.Mode == DarkRadiationEmitterMode.Expel)
                    {
                        SetupExpelledParticle(particle, bbox);
                    }
                    else
                    {
                        SetupAbsorbedParticle(particle, bbox);
                    }
                }
            }

            protected override void OnUpdate(GameTime gameTime)
            {
                base.OnUpdate(gameTime);

                if (skullSpawnCooldown > 0)
                {
                    // Real elapsed milliseconds are subtracted each frame. The value may go below
                    // zero, which the <= 0 test still accepts.
                    skullSpawnCooldown -= gameTime.ElapsedGameTime.Milliseconds;
                }
            }
        }
    }
}
