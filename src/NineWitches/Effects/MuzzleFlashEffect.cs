/*
 * Shows a short muzzle flash at a ranged weapon's projectile spawn point. The Style setter
 * rebuilds the sprite's single "Default" animation, and Show plays it once with a random colour
 * fade. OnDraw places and draws the sprite only while that animation is still running. OnUpdate
 * must keep being called so the animation advances and finishes.
 */
using Microsoft.Xna.Framework;

using TinyEngine;

using NineWitches.Items;

namespace NineWitches.Effects {
    /// <summary>
    /// A visual effect for weapons, like the flash of gunshots
    /// or energy beam starting flares.
    /// </summary>
    public sealed class MuzzleFlashEffect : GameObject {

        private MuzzleFlashStyle style;
        /// <summary>
        /// Palette the flash tint is picked from on each Show.
        /// </summary>
        private readonly Color[] colors = new Color[] {
            new Color(253, 250, 241),
            new Color(205, 170, 88),
            new Color(225, 190, 126),
            new Color(255, 255, 133),
            new Color(255,142,69),
        };
        private readonly AnimatedSprite sprite = new AnimatedSprite { Atlas = NWGame.EnvironmentAtlas };
        private readonly ColorTween fadeTween = new ColorTween();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="weapon">The <see cref="RangedWeapon"/> that will hold the effect.</param>
        public MuzzleFlashEffect(RangedWeapon weapon, MuzzleFlashStyle style) {
            // A weapon is required because every draw reads its facing, spawn position and sprite
            // effects.
            Weapon = weapon ?? throw new System.ArgumentNullException(nameof(weapon));
            Style = style;
        }

        /// <summary>
        /// Removes animations from collection, and adds a new one with new frames.
        /// </summary>
        private void Invalidate() {
            sprite.Animations.Clear();
            // With no style the animation list stays empty, so OnDraw and Show both skip any work.
            if (style == MuzzleFlashStyle.None) {
                return;
            }
            // Builds the animation from the atlas image sequence named after the style.
            sprite.Animations.Add("Default").Frames.AddSequence("MuzzleFlash" + style.ToString(), 33, 1, 3, "00");
            // The animation is stopped so nothing is drawn until Show starts it.
            sprite.StopAnimation();
        }

        protected override void OnDraw(GameTime gameTime) {
            if (style != MuzzleFlashStyle.None && !sprite.CurrentAnimation.IsCompleted) {
                // The pivot is on the side nearest the weapon, so the flash extends forward in
                // whichever direction it faces.
                sprite.PivotOrigin = (Weapon.IsFacingRight ? RectanglePoint.Left : RectanglePoint.Right);
                sprite.Position = Weapon.ProjectileSpawnPosition;
                sprite.Effects = Weapon.Effects;
                sprite.Draw(gameTime);
            }
        }

        protected override void OnUpdate(GameTime gameTime) {
            sprite.Update(gameTime);
        }

        /// <summary>
        /// Starts drawing the muzzle flash.
        /// </summary>
        public void Show() {

            if (Style != MuzzleFlashStyle.None) {
                var randomIndex = GameHelper.RandomNext(0, colors.Length - 1);
                // Dims the chosen colour from half to 0.4 of its value over 100 ms.
                fadeTween.Start(TweenStyle.Linear, colors[randomIndex] * 0.5f, colors[randomIndex] * 0.4f, 100);
                sprite.Tweens.ColorTween = fadeTween;
                // Passing false plays the animation once, so the flash disappears when it
                // completes.
                sprite.PlayAnimation("Default", false);
            }
        }

        public MuzzleFlashStyle Style {
            get => style;
            set {
                // The animation is only rebuilt when the style actually changes.
                if (value != style) {
                    style = value;
                    Invalidate();
                }
            }
        }

        public RangedWeapon Weapon { get; private set; }
    }
}
