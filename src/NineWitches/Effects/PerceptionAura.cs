using System.Linq;

using Microsoft.Xna.Framework;

using TinyEngine;

namespace NineWitches.Effects {
    /// <summary>
    /// An aura flash that makes all the interactive things on the ground
    /// within its range show their perception particles.
    /// </summary>
    public sealed class PerceptionAura : GameObject {

        private readonly ImageSprite auraSprite = new ImageSprite(NWGame.EnvironmentAtlas.PerceptionAura) { PivotOrigin = RectanglePoint.Middle };
        private readonly ColorTween colorTween = new ColorTween();
        private readonly Vector2Tween scaleTween = new Vector2Tween();

        protected override void OnDraw(GameTime gameTime) {
            auraSprite.Draw(gameTime);
        }

        protected override void OnUpdate(GameTime gameTime) {
            auraSprite.Update(gameTime);
        }

        public override bool CanDraw => IsVisible;

        public override bool CanUpdate => IsVisible;

        /// <summary>
        /// Stops the animation of the aura flash.
        /// </summary>
        public void Hide() {
            colorTween.Stop();
        }

        /// <summary>
        /// Gets a value indicating whether the aura flash is visible i.e. it is playing the flash animation.
        /// </summary>
        public bool IsVisible => colorTween.IsRunning;

        /// <summary>
        /// Gets the current position of the aura sprite.
        /// </summary>
        public Vector2 Position => auraSprite.Position;

        /// <summary>
        /// Show the aura animation at x and y coordinates, and start the tweens.
        /// </summary>
        /// <param name="position">The position of the aura.</param>
        public void Show(Vector2 position) {
            auraSprite.Position = position;
            auraSprite.Scale = Vector2.One;
            // The reach is 60% of the aura width at full scale; a 100-unit wide aura reaches
            // things up to 60 units away.
            float range = auraSprite.BoundingBox.Width * 0.6f;
            foreach (InteractiveThing thing in NWGame.Session.Location.Inventory.OfType<InteractiveThing>()) {

                // Only things on the ground plane respond, whatever their distance.
                if (thing.Plane != Plane.Earth) {
                    continue;
                }

                // Verificar si el objeto interactivo dentro de la proximidad del aura.
                if (thing.DistanceTo(position) <= range) {
                    thing.ShowPerceptionParticles();
                }
            }

            // Both tweens last one second; visibility lasts as long as the fade runs, so the aura
            // disappears once it is fully transparent.
            colorTween.Start(TweenStyle.QuadraticEaseIn, Color.White * 0.3f, Color.Transparent, 1000);
            // The aura grows from almost nothing to full size as it fades, with quadratic easing.
            scaleTween.Start(TweenStyle.QuadraticEaseIn, new Vector2(0.01f), Vector2.One, 1000);
            auraSprite.Tweens.ColorTween = colorTween;
            auraSprite.Tweens.ScaleTween = scaleTween;
        }
    }
}
