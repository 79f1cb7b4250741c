/*
 * Wraps a UIControlLabel, an input binding icon with optional text, as a menu component and
 * forwards its drawing, updating and main properties to it. The label's font and text scale are
 * set when the component is built and again on every invalidate, so a change of font set is picked
 * up. Chinese and Japanese font sets get a much smaller text scale than the others.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIMenuControl : UIComponent
    {
        private readonly UIControlLabel button;

        public UIMenuControl(GameInputBinding binding, RectanglePoint pivotOrigin) : this(binding, pivotOrigin, null)
        {
        }

        public UIMenuControl(GameInputBinding binding, RectanglePoint pivotOrigin, string text)
        {
            button = new UIControlLabel(binding)
            {
                ImageScale = ScaleInfo.MenuButtonImage,
                Text = text,
                TextColor = ColorPalette.Text * 0.7f,
                PivotOrigin = pivotOrigin,
                IsLocalizable = true,
            };

            // Applies the font and scale at once, so the label is sized correctly before the first
            // invalidate.
            InvalidateCore();
        }

        private void InvalidateCore()
        {
            float fontScale = SpriteFonts.ScaleFactor;

            if (SpriteFonts.CurrentSet == FontSet.Chinese || SpriteFonts.CurrentSet == FontSet.Japanese)
            {
                // For example, with a ScaleFactor of 1 these sets use MenuButtonText * 0.3 as the
                // text scale.
                fontScale *= 0.3f;
            }

            // The font is re-read from SpriteFonts each time, so a new font set replaces the one
            // set at construction.
            button.Font = SpriteFonts.Outlined;
            button.TextScale = ScaleInfo.MenuButtonText * fontScale;
        }

        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);

            button.Draw(gameTime);
        }

        protected override void OnInvalidate()
        {
            InvalidateCore();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            button.Update(gameTime);
        }

        public RectangleF BoundingBox
        {
            get { return button.BoundingBox; }
        }

        public RectangleF ImageBoundingBox
        {
            get { return button.ImageBoundingBox; }
        }

        public InputBinding InputBinding
        {
            get { return button.InputBinding; }
            set { button.InputBinding = value; }
        }

        public Vector2 Position
        {
            get { return button.Position; }
            set { button.Position = value; }
        }

        public string Text
        {
            get { return button.Text; }
            set { button.Text = value; }
        }

        public Vector2 TextScale
        {
            get { return button.TextScale; }
            set { button.TextScale = value; }
        }
    }
}
