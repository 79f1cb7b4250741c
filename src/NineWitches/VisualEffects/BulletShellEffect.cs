/*
 * Spawns a single spent-shell sprite that flies back from the emitter, arcs downward and fades
 * out. Start stores the emitter, spawn point and image on the outer effect before the base Start
 * runs. The nested particle class reads them through its owner reference when it initializes the
 * particle. It mirrors the motion when the emitter sprite is flipped horizontally.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class BulletShellEffect : VisualEffect
    {
        private AtlasImage shellImage;
        private readonly ShellParticles shellParticles;

        public BulletShellEffect()
        {
            shellParticles = new ShellParticles(this);
            RegisterParticles(shellParticles);
        }

        public Thing25D Emitter { get; private set; }

        public void Start(Thing25D emitter, Vector2 spawnPosition, AtlasImage shellImage)
        {
            // The emitter is null-checked here because InitializeParticle dereferences
            // owner.Emitter.Effects both to copy the sprite flip and to decide whether to mirror
            // the motion.
            Emitter = emitter ?? throw new ArgumentNullException(nameof(emitter));
            shellParticles.Origin = spawnPosition;
            this.shellImage = shellImage;
            Start();
        }

        private sealed class ShellParticles : ParticleEffect
        {
            private readonly BulletShellEffect owner;

            internal ShellParticles(BulletShellEffect owner)
            {
                this.owner = owner;
                MaximumBursts = 1;
                ParticlesPerBurst = 1;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = owner.shellImage;
                particle.Age = 500;
                particle.Position = Origin;
                particle.SetColorBehavior(Color.White, Color.Transparent, particle.Age / 2);
                // An x velocity between -45 and -35, together with a y acceleration of 200 against
                // an upward -60, makes the shell leave toward negative x and drop back. The flip
                // branch below negates only the x parts, so (-40, -60) becomes (40, -60).
                particle.Velocity = new Vector2(GameHelper.RandomNext(-45, -35), -60);
                particle.Effects = owner.Emitter.Effects;
                particle.Acceleration = new Vector2(GameHelper.RandomNext(-70, -40), 200);

                if (owner.Emitter.Effects == SpriteEffects.FlipHorizontally)
                {
                    particle.Velocity *= new Vector2(-1, 1);
                    particle.Acceleration *= new Vector2(-1, 1);
                }
            }
        }
    }
}
