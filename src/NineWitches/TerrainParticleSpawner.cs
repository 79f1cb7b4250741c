/*
 * Emits terrain particles under a moving damageable thing at a fixed interval while the spawner is
 * running and a terrain area is set. On liquid terrain it also shows water impacts. Update counts
 * elapsedTime down each frame and fires once the count drops below zero. Start primes the
 * countdown so the first spawn can happen on the next update.
 */
using System;
using Microsoft.Xna.Framework;
using NineWitches.VisualEffects;
using TinyEngine;

namespace NineWitches
{
    public sealed class TerrainParticleSpawner
    {
        private int elapsedTime;
        private int interval = 300;

        public TerrainParticleSpawner(DamageableThing owner)
        {
            Owner = owner ?? throw new ArgumentNullException(nameof(owner));
        }

        public int Interval
        {
            get => interval;
            set
            {
                if (value != interval)
                {
                    // Negative values are clamped to 0. A running spawner is restarted so the new
                    // interval takes effect from the next update.
                    interval = Math.Max(0, value);
                    if (IsRunning)
                    {
                        Stop();
                        Start();
                    }
                }
            }
        }

        public bool IsRunning { get; private set; }

        public DamageableThing Owner { get; private set; }

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }

            // -1 is already below zero, so the next Update that meets the other conditions spawns
            // immediately.
            elapsedTime = -1;
            IsRunning = true;
        }

        public void Stop()
        {
            if (!IsRunning)
            {
                return;
            }

            IsRunning = false;
        }

        public TerrainArea TerrainArea { get; set; }

        public void Update(GameTime gameTime)
        {
            // The countdown runs even while stopped. ElapsedGameTime.Milliseconds is only the
            // millisecond component of the elapsed time.
            elapsedTime -= gameTime.ElapsedGameTime.Milliseconds;
            if (elapsedTime < 0 && IsRunning && TerrainArea != null && Owner.IsMoving)
            {
                // Particles appear if the terrain always spawns them, or if the owner is not
                // limited to running, or if the owner is at fast speed.
                if (TerrainArea.AlwaysSpawnParticles || !Owner.ShowTerrainParticlesWhenRunningOnly || Owner.IsAtFastSpeed)
                {
                    // A null from the pool skips the particle, but the countdown is still reset
                    // below.
                    TerrainParticleEffect particle = NWGame.Session.TerrainParticles.Pop();
                    if (particle != null)
                    {
                        particle.DrawOrder = VisualEffectDrawOrder.Back;

                        Vector2 position;

                        // Left picks the bottom corner behind the owner's facing and Right the one
                        // in front. Any other origin uses Position.
                        if (Owner.TerrainParticleOrigin == TerrainParticleOrigin.Left)
                        {
                            position = Owner.BoundingBox.GetPoint(Owner.IsFacingRight ? RectanglePoint.LeftBottom : RectanglePoint.RightBottom);
                        }
                        else if (Owner.TerrainParticleOrigin == TerrainParticleOrigin.Right)
                        {
                            position = Owner.BoundingBox.GetPoint(Owner.IsFacingRight ? RectanglePoint.RightBottom : RectanglePoint.LeftBottom);
                        }
                        else
                        {
                            position = Owner.Position;
                        }

                        particle.Start(Owner, position, TerrainArea);
                        Owner.AddVisualEffect(particle);
                    }
                }

                if (TerrainArea.IsLiquid)
                {
                    NWGame.Session.Environment.WaterImpacts.Pop()?.Show(Owner.Position, ColorPalette.PuddleParticle);
                }

                // Example: with Interval 300 and 16 ms frames, the countdown goes 300, 284 and so
                // on, and passes below zero on the 19th update (300 − 19 × 16 = −4).
                elapsedTime = Interval;
            }
        }
    }
}
