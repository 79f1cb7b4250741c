/*
 * Emits particles in timed bursts from a pool shared by every effect, updates each live particle,
 * and returns each one to the pool when its Age runs out. Start arms the effect so that the next
 * update bursts at once, and each burst refills the countdown with BurstInterval. Once
 * MaximumBursts bursts have happened, the effect waits for its remaining particles to expire and
 * then stops itself. Subclasses shape particles through InitializeParticle, UpdateParticle and
 * OnBurst.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
    public abstract class ParticleEffect : GameObject
    {
        protected ParticleEffect()
        {
        }

        /// <summary>
        /// Static, so every effect pops from and releases to the same pool.
        /// </summary>
        private static readonly ParticlePool particlePool = new ParticlePool();

        private readonly List<Particle> particles = new List<Particle>();

        private int burstCount;
        private int burstElapsedTime;

        private void Burst()
        {
            for (int i = 0; i < ParticlesPerBurst; i++)
            {
                // If there's no limit on particles or we haven't hit it yet.
                if (MaximumParticles <= 0 || particles.Count < MaximumParticles)
                {
                    Particle newParticle = particlePool.Pop();
                    if (newParticle != null)
                    {
                        newParticle.Reset();
                        particles.Add(newParticle);
                        InitializeParticle(newParticle);
                    }
                }
            }

            OnBurst();

            burstElapsedTime = BurstInterval;
            burstCount++;
        }

        private void UpdateParticles(GameTime gameTime)
        {
            // Walks backwards so that RemoveAt does not shift particles still to be visited.
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                particles[i].Update(gameTime);
                UpdateParticle(particles[i]);
                if (particles[i].Age <= 0)
                {
                    particlePool.ReleaseObject(particles[i]);
                    particles.RemoveAt(i);
                }
            }
        }

        protected virtual void InitializeParticle(Particle particle)
        { }

        protected virtual void OnBurst()
        { }

        protected override void OnDraw(GameTime gameTime)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Draw();
            }
        }

        protected virtual void OnStart()
        { }

        protected virtual void OnStop()
        { }

        protected override void OnUpdate(GameTime gameTime)
        {
            burstElapsedTime -= gameTime.ElapsedGameTime.Milliseconds;
            if (burstElapsedTime <= 0)
            {
                // A negative MaximumBursts never enters this branch, so bursts repeat every
                // BurstInterval; with the default of 1 the effect bursts once, then stops on a
                // later update once its last particle has expired.
                if (MaximumBursts >= 0 && burstCount >= MaximumBursts)
                {
                    if (particles.Count == 0)
                    {
                        Stop();
                    }
                }
                else if (!IsPaused && CanBurst)
                {
                    Burst();
                }
            }

            // Stop above may have cleared IsRunning, in which case particles are not updated this
            // frame.
            if (IsRunning)
            {
                UpdateParticles(gameTime);
            }
        }

        protected virtual void UpdateParticle(Particle particle)
        { }

        public int BurstInterval { get; set; }

        public virtual bool CanBurst
        {
            get
            {
                return true;
            }
        }

        public override bool CanDraw
        {
            get
            {
                return IsRunning;
            }
        }

        public override bool CanUpdate
        {
            get
            {
                return IsRunning;
            }
        }

        public bool IsRunning { get; private set; }

        public int MaximumBursts { get; set; } = 1;

        /// <summary>
        /// Zero or less means no cap on live particles.
        /// </summary>
        public int MaximumParticles { get; set; }

        public Vector2 Origin { get; set; }

        public Vector2 OriginRadius { get; set; }

        public int ParticleCount
        {
            get
            {
                return particles.Count;
            }
        }

        public int ParticlesPerBurst { get; set; }

        public void Start()
        {
            // Restarting a running effect first stops it, which drops its particles; zeroing
            // burstElapsedTime makes the first update burst immediately.
            if (IsRunning)
            {
                Stop();
            }

            burstCount = 0;
            burstElapsedTime = 0;
            IsRunning = true;
            OnStart();
        }

        public void Stop()
        {
            // Does nothing when not running; otherwise resets every live particle and empties the
            // list before calling OnStop.
            if (!IsRunning)
            {
                return;
            }

            IsRunning = false;
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Reset();
            }
            particles.Clear();
            OnStop();
        }
    }
}
