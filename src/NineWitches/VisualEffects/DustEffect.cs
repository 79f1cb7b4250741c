/*
 * Fills the camera view with slowly drifting ambient dust, switching to dark particles during the
 * Eclipse curse state. Each update recenters the spawn area on the room camera, so particles
 * appear within 400 by 225 units of its center. Bursts of 50 fire every 2000 ms with at most 150
 * alive. Each particle fades in over its life and is pushed according to the current wind
 * intensity. UpdateParticle ends any particle outside the camera and switches survivors to a
 * fade-out for their final second.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class DustEffect : VisualEffect
    {
        private readonly ParticleEffect dustParticles;

        public DustEffect()
        {
            dustParticles = new DustParticles();
            RegisterParticles(dustParticles);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            // Assigned every frame so that the spawn area follows the camera.
            dustParticles.Origin = NWGame.Session.RoomCamera.BoundingBox.Center;
            dustParticles.OriginRadius = new Vector2(400, 225);
        }

        private sealed class DustParticles : ParticleEffect
        {
            internal DustParticles()
            {
                ParticlesPerBurst = 50;
                BurstInterval = 2000;
                MaximumBursts = -1;
                MaximumParticles = 150;
            }

            protected override void InitializeParticle(Particle particle)
            {
                if (NWGame.Session.CurseState != CurseState.Eclipse)
                {
                    particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.AirDustParticles);
                }
                else
                {
                    particle.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.DarkParticles);
                }

                // The lifetime is 5000 plus a RandomNext(5000) draw.
                particle.Age = 5000 + GameHelper.RandomNext(5000);

                // The particle fades in from transparent; UpdateParticle later replaces this with
                // a fade-out near the end of its life.
                particle.SetColorBehavior(Color.Transparent, Color.White, particle.Age);

                particle.Position = Origin;

                var xRand = (float)(GameHelper.RandomNext(OriginRadius.X) *
                                    Math.Cos(GameHelper.RandomNext(360)));
                var yRand = (float)(GameHelper.RandomNext(OriginRadius.Y) *
                                    Math.Sin(GameHelper.RandomNext(360)));
                particle.Position += new Vector2(xRand, yRand);

                particle.Acceleration = new Vector2(GameHelper.RandomNext(0.1f, 0.3f),
                    GameHelper.RandomNext(-0.1f, 0.1f));

                //Apply wind physics to the particle!
                switch (NWGame.Session.Environment.WindIntensity)
                {
                    case NineWitches.Environment.WindIntensity.None:
                        particle.Velocity = new Vector2(GameHelper.RandomNext(-8f, 8f),
                            GameHelper.RandomNext(-4, 4));
                        break;
                    // Low and High wind reverse and amplify the drawn velocity. A draw of (5, 2)
                    // becomes (-15, -6) under Low and (-60, -24) under High. The acceleration is
                    // scaled the same way, so its small positive x push also turns negative.
                    case NineWitches.Environment.WindIntensity.Low:
                        particle.Velocity = new Vector2(GameHelper.RandomNext(2, 8),
                            GameHelper.RandomNext(-4, 4));
                        particle.Velocity *= -3;
                        particle.Acceleration *= -3;
                        break;
                    case NineWitches.Environment.WindIntensity.High:
                        particle.Velocity = new Vector2(GameHelper.RandomNext(2, 8),
                            GameHelper.RandomNext(-4, 4));
                        particle.Velocity *= -12;
                        particle.Acceleration *= -12;
                        break;
                    // Any other wind value keeps the drawn positive velocity unscaled.
                    default:
                        particle.Velocity = new Vector2(GameHelper.RandomNext(2, 8),
                            GameHelper.RandomNext(-4, 4));
                        break;
                }
            }

            protected override void UpdateParticle(Particle particle)
            {
                if (!NWGame.Session.RoomCamera.BoundingBox.Contains(particle.Position))
                {
                    // A particle that has left the camera box has its Age set to 0 and skips the
                    // color check below.
                    particle.Age = 0;
                    return;
                }

                // FinalColor is White only while the fade-in behavior is set. After the swap to
                // White→Transparent over Age/2, it is Transparent and this branch does not run
                // again. For an Age of 1000 at the switch, the last argument is 500.
                if (particle.Age <= 1000 && particle.FinalColor == Color.White)
                {
                    particle.SetColorBehavior(Color.White, Color.Transparent, particle.Age / 2);
                }
            }
        }
    }
}
