/*
 * Shows the visual response to a hit on a damageable target: a burst of material-colored pixels
 * and, for flesh, a blood splat sprite that shrinks and fades over 1000 ms. Start picks the color
 * and burst size from the material and impact type, prepares the splat sprite and its tweens,
 * stores the spawn point, and then calls the base Start. OnStart sets a single burst at that
 * point. OnUpdate and OnDraw drive the splat sprite alongside the particles, and IsCompleted waits
 * for both.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class HitImpactEffect : VisualEffect
    {
        private Color color;
        /// <summary>
        /// Created once and reused for every hit. The middle pivot keeps the scale tween centered
        /// on the sprite.
        /// </summary>
        private readonly ImageSprite fleshImpactImage = new ImageSprite { PivotOrigin = RectanglePoint.Middle };
        /// <summary>
        /// The color and scale tweens are created lazily on the first flesh hit and reused by later
        /// calls.
        /// </summary>
        private ColorTween fleshImpactColorTween;
        private Vector2Tween fleshImpactScaleTween;
        private Material material;
        private readonly ImpactParticles particles;
        private Vector2 spawnPosition;

        public HitImpactEffect()
        {
            particles = new ImpactParticles(this);
            RegisterParticles(particles);
        }

        protected override void OnDraw(GameTime gameTime)
        {
            // The splat is drawn before base.OnDraw, so anything the base draws lands on top of
            // it.
            fleshImpactImage.Draw(gameTime);
            base.OnDraw(gameTime);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The burst size is left as Start set it from the material and impact.
            particles.MaximumBursts = 1;
            // OnStart copies spawnPosition, which Start assigns before calling the base Start.
            particles.Origin = spawnPosition;
            particles.OriginRadius = new Vector2(3);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            fleshImpactImage.Update(gameTime);
        }

        /// <summary>
        ///     I need to check if the <see cref="fleshImpactColorTween" /> is running
        ///     because <see cref="fleshImpactImage" /> could be empty, when not material is flesh.
        /// </summary>
        protected override bool IsCompleted()
        {
            return (fleshImpactImage.IsEmpty || !fleshImpactColorTween.IsRunning) && base.IsCompleted();
        }

        public DamageableThing Target { get; private set; }

        public void Start(DamageableThing target, DamageStats damageStats, Vector2 spawnPosition,
            Material material)
        {
            // Target must be non-null because the particles read Target.Effects to mirror their
            // spray.
            Target = target ?? throw new ArgumentNullException(nameof(target));
            this.spawnPosition = spawnPosition;
            color = ColorPalette.GetMaterialColor(material);
            this.material = material;

            if (material == Material.Flesh)
            {
                if (fleshImpactColorTween is null)
                {
                    fleshImpactColorTween = new ColorTween();
                }

                if (fleshImpactScaleTween is null)
                {
                    fleshImpactScaleTween = new Vector2Tween();
                }

                // The splat lands within 2 units of the hitbox center on each axis.
                fleshImpactImage.Image = GameHelper.GetRandomElement(NWGame.EnvironmentAtlas.FleshImpacts);
                var targetHitBox = target.HitBox;
                fleshImpactImage.Position = new Vector2(GameHelper.RandomNext(targetHitBox.Center.X - 2f,
                        targetHitBox.Center.X + 2),
                    GameHelper.RandomNext(targetHitBox.Center.Y - 2, targetHitBox.Center.Y + 2));
                fleshImpactColorTween.Start(TweenStyle.Linear, ColorPalette.GetBloodColor(target.BloodKind),
                    Color.Transparent, 1000);
                // A Light impact starts the splat at scale 1 and every other impact type starts it
                // at 2; both shrink to zero.
                fleshImpactScaleTween.Start(TweenStyle.Linear,
                    Vector2.One * (damageStats.ImpactType == ImpactType.Light ? 1 : 2), Vector2.Zero,
                    1000);
                fleshImpactImage.Tweens.ColorTween = fleshImpactColorTween;
                fleshImpactImage.Tweens.ScaleTween = fleshImpactScaleTween;
            }
            else
            {
                // Clearing the image lets IsCompleted skip the tween check for materials other
                // than flesh.
                fleshImpactImage.Image = null;
            }

            // The counts before doubling are wood 8, leaf 40 and all else 4, so a High impact on
            // leaf gives 80.
            if (material == Material.Wood)
            {
                particles.ParticlesPerBurst = 8;
            }
            else if (material == Material.Leaf)
            {
                particles.ParticlesPerBurst = 40;
            }
            else
            {
                particles.ParticlesPerBurst = 4;
            }

            if (damageStats.ImpactType == ImpactType.High)
            {
                particles.ParticlesPerBurst *= 2;
            }

            Start();
        }

        private sealed class ImpactParticles : ParticleEffect
        {
            private readonly HitImpactEffect owner;

            internal ImpactParticles(HitImpactEffect owner)
            {
                this.owner = owner;
            }

            protected override void InitializeParticle(Particle particle)
            {
                particle.Image = NWGame.EnvironmentAtlas.Pixel;

                // Leaf pieces live 500–900 ms and fade over their full Age; other materials live
                // 250–350 ms and fade over half of it.
                if (owner.material == Material.Leaf)
                {
                    particle.Age = GameHelper.RandomNext(500, 900);
                }
                else
                {
                    particle.Age = GameHelper.RandomNext(250, 350);
                }

                if (owner.material == Material.Leaf)
                {
                    particle.SetColorBehavior(owner.color, Color.Transparent, particle.Age);
                }
                else
                {
                    particle.SetColorBehavior(owner.color, Color.Transparent, particle.Age / 2);
                }

                particle.Position = Origin;

                float xRand = (float)(GameHelper.RandomNext(OriginRadius.X) *
                                      Math.Cos(GameHelper.RandomNext(360)));
                float yRand = (float)(GameHelper.RandomNext(OriginRadius.Y) *
                                      Math.Sin(GameHelper.RandomNext(360)));
                particle.Position += new Vector2(xRand, yRand);

                if (owner.material == Material.Leaf)
                {
                    // Leaf pieces scatter both ways and decelerate, because acceleration is -0.15
                    // times velocity; a velocity of (20, -10) gets (-3, 1.5).
                    particle.Velocity = new Vector2(GameHelper.RandomNext(-20, 20) + xRand * 2,
                        GameHelper.RandomNext(-20, 20));
                    particle.Acceleration = particle.Velocity * -0.15f;
                }
                else
                {
                    // Other materials are thrown toward positive x and upward, then pulled back by
                    // a y acceleration of 150–230. The xRand * 2 term widens the throw for
                    // particles spawned further out.
                    particle.Velocity = new Vector2(GameHelper.RandomNext(15, 35) + xRand * 2,
                        GameHelper.RandomNext(-60, -40));
                    particle.Acceleration = new Vector2(GameHelper.RandomNext(30, 50),
                        GameHelper.RandomNext(150, 230));

                    // The spray is mirrored on x when the target sprite is flipped horizontally.
                    if (owner.Target.Effects == SpriteEffects.FlipHorizontally)
                    {
                        particle.Velocity *= new Vector2(-1, 1);
                        particle.Acceleration *= new Vector2(-1, 1);
                    }
                }
            }
        }
    }
}
