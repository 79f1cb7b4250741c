using Microsoft.Xna.Framework;

using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Effects {
    /// <summary>
    /// An effect that is spawned when there is rain surface under open skies, and a wave
    /// of water expands around the impact.
    /// </summary>
    public sealed class WaterImpactWaveEffect : GameObject, IPoolable {

        private readonly AnimatedSprite sprite = new AnimatedSprite {
            Atlas = NWGame.EnvironmentAtlas,
            PivotOrigin = RectanglePoint.Middle,
            Scale = Vector2.One
        };

        private readonly ColorTween fadeTween = new ColorTween();

        public WaterImpactWaveEffect() {
            sprite.Animations.Add("Default").Frames.AddSequence("RainImpact", 140, 1, 5, "00");
        }

        /// <summary>
        /// The sprite's color tween reference decides reuse: while one is attached the effect
        /// counts as in use.
        /// </summary>
        bool IPoolable.IsReusable => sprite.Tweens.ColorTween == null;

        void IPoolable.ResetForReuse() {
        }

        protected override void OnDraw(GameTime gameTime) {
            sprite.Draw(gameTime);
        }

        protected override void OnUpdate(GameTime gameTime) {
            sprite.Update(gameTime);
        }

        /// <summary>
        /// Spawn and start the animation of the water wave.
        /// </summary>
        /// <param name="position">The position of the impact.</param>
        /// <param name="color">The starting color of the wave.</param>
        public void Show(Vector2 position, Color color) {
            // Five 140 ms frames give a 700 ms splash, and the fade to transparent lasts the
            // animation's whole duration.
            sprite.PlayAnimation("Default");
            sprite.Position = position;
            fadeTween.Start(TweenStyle.Linear, color, Color.Transparent, sprite.CurrentAnimation.Duration);
            sprite.Tweens.ColorTween = fadeTween;
        }
    }
}
