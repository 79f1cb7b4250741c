/*
 * An abstract stove prop with an "On" animation, a flickering fire-light sprite drawn in the
 * shadow pass, and a blinking rectangular light area. The light area is exposed through
 * IAreaProvider. Subclasses give LightAreaSize. The light area's polygon is rebuilt around
 * Position on load, on a parent change and on a position change, but only while the prop has a
 * Location.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using TinyEngine;

namespace NineWitches.Props {
    public abstract class WoodBurner : InteractiveThing, IAreaProvider<LightArea> {
        /// <summary>
        /// The blink color is a little brighter than the base light color, by 20 on each of red,
        /// green and blue.
        /// </summary>
        private static readonly Color LightAreaBlinkColor = new Color(220, 170, 97);
        private static readonly Color LightAreaColor = new Color(200, 150, 77);

        private readonly ImageSprite fireLight;
        private readonly LightArea lightArea = new LightArea(LightAreaColor);

        protected WoodBurner(string name)
            : base(name) {
            Atlas = NWGame.PropsAtlas;

            DepthOffset = -5;
            DisplayName = "Nouns.WoodBurner";

            SpriteAnimation animationOn = Animations.Add("On");
            animationOn.Frames.AddSequence(animationOn.Name, 100, 1, 2, "00");

            fireLight = new ImageSprite(Atlas.GetImage(ImagePath + "FireLight")) {
                PivotOrigin = RectanglePoint.Top
            };
            // The fire light fades between full and 70% white over 100, with -1 passed as the
            // repeat argument.
            fireLight.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.White, Color.White * 0.7f, 100, -1);

            lightArea.Blink(TweenStyle.Linear, 130, -1, LightAreaBlinkColor);
        }

        /// <summary>
        /// The polygon is rebuilt only on load, on a parent change or on a position change, so a
        /// change to this size takes effect at the next of those events.
        /// </summary>
        protected Vector2 LightAreaSize { get; set; }

        LightArea IAreaProvider<LightArea>.Area => lightArea;

        /// <summary>
        /// The fire light is drawn in place of a shadow, so it appears beneath the stove's body.
        /// </summary>
        protected override void OnDrawShadow(GameTime gameTime) {
            fireLight.Draw(gameTime);
        }

        protected override void OnLoadContent() {
            base.OnLoadContent();

            if (Location != null) {
                UpdateLightAreaPosition();
            }
        }

        protected override void OnParentChanged() {
            base.OnParentChanged();

            if (Location != null) {
                UpdateLightAreaPosition();
            }
        }

        protected override void OnPositionChanged() {
            base.OnPositionChanged();

            // The fire light follows the bottom of the bounding box, 1 unit to the left.
            fireLight.Position = BoundingBox.GetPoint(RectanglePoint.Bottom, offsetX: -1, offsetY: 0);

            if (Location != null) {
                UpdateLightAreaPosition();
            }
        }

        protected override void OnUpdate(GameTime gameTime) {
            base.OnUpdate(gameTime);

            fireLight.Update(gameTime);
            lightArea.Update(gameTime);
        }

        /// <summary>
        /// This builds a rectangle centered on Position. For example, Position (100, 50) with size
        /// (40, 20) gives the corners (80, 40), (120, 40), (120, 60) and (80, 60), set in order
        /// from top-left around to bottom-left.
        /// </summary>
        private void UpdateLightAreaPosition() {
            float halfSizeX = LightAreaSize.X / 2;
            float halfSizeY = LightAreaSize.Y / 2;

            Vector2 leftTop = new Vector2(Position.X - halfSizeX, PositionY - halfSizeY);
            Vector2 rightTop = new Vector2(Position.X + halfSizeX, PositionY - halfSizeY);
            Vector2 rightBottom = new Vector2(Position.X + halfSizeX, PositionY + halfSizeY);
            Vector2 leftBottom = new Vector2(Position.X - halfSizeX, PositionY + halfSizeY);

            lightArea.Polygon.SetVertices(leftTop, rightTop, rightBottom, leftBottom);
        }
    }
}
