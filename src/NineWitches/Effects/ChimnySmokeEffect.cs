using Microsoft.Xna.Framework;

using TinyEngine;

namespace NineWitches.Effects {
    /// <summary>
    /// A smoke effect that spawns from a chimny.
    /// </summary>
    public sealed class ChimnySmokeEffect : GameObject {
        private readonly ImageSprite[] images = new ImageSprite[2];
        private readonly FloatTween tween = new FloatTween();

        /// <summary>
        /// Construct a default <see cref="ChimnySmokeEffect"/> object.
        /// </summary>
        public ChimnySmokeEffect() {
            images[0] = new ImageSprite() {
                Color = Color.White * 0.3f,
                PivotOrigin = RectanglePoint.Bottom
            };
            images[1] = new ImageSprite() {
                Color = Color.White * 0.3f,
                PivotOrigin = RectanglePoint.Bottom
            };
        }

        /// <summary>
        /// Draws all the smoke animations.
        /// </summary>
        protected override void OnDraw(GameTime gameTime) {
            images[0].Draw(gameTime);
            images[1].Draw(gameTime);
        }

        /// <summary>
        /// Updates all the smoke animation movements.
        /// </summary>
        /// <param name="gameTime">The current <see cref="GameTime"/>.</param>
        protected override void OnUpdate(GameTime gameTime) {
            tween.Update(gameTime);
            // When one rise ends the two images swap, so the lower one becomes the leader and
            // starts its own three-second rise to y -1.
            if (!tween.IsRunning) {
                var first = images[0];
                var second = images[1];
                images[0] = second;
                images[1] = first;

                tween.Start(TweenStyle.Linear, images[0].PositionY, -1, 3000);
            }
            images[0].PositionY = tween.CurrentValue;
            // The follower is kept one image height below the leader's bottom, so the two stack
            // into a continuous column of smoke.
            images[1].PositionY = images[0].BoundingBox.GetPoint(RectanglePoint.Bottom).Y + images[0].BoundingBox.Height;
        }

        /// <summary>
        /// Start two synchronized sandwiched animations.
        /// </summary>
        /// <param name="position">The current position of the chimny.</param>
        /// <param name="smokeImage">The <see cref="AtlasImage"/> of the animation image.</param>
        public void Start(Vector2 position, AtlasImage smokeImage) {
            for (var i = 0; i < images.Length; i++) {
                images[i].Position = position;
                images[i].Image = smokeImage;
            }
        }
    }
}
