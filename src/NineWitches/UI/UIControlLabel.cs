using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
    public class UIControlLabel : UILabel
    {
        private readonly UIControl control;

        /// <summary>
        /// Uses the outlined font and default text color.
        /// </summary>
        public UIControlLabel(GameInputBinding binding)
            : this(binding, SpriteFonts.Outlined, ColorPalette.Text)
        {
        }

        public UIControlLabel(GameInputBinding binding, SpriteFont font, Color textColor)
            : base(null, font, textColor)
        {
            // The control calls Invalidate on this label when its sprite changes, keeping the
            // image in step with the binding.
            control = new UIControl(binding, Invalidate);
            // Text is null at construction; callers set it afterwards, as CreateButton does.
            Image = control.Sprite;
        }

        /// <summary>
        /// Creates a new control label using the specified arguments to display as a button prompt.
        /// </summary>
        public static UIControlLabel CreateButton(GameInputBinding binding, RectanglePoint pivotOrigin, bool isLocalizable)
        {
            return new UIControlLabel(binding)
            {
                IsLocalizable = isLocalizable,
                PivotOrigin = pivotOrigin,
                Text = TextRepositoryHelper.EncodeInputBindingKey(binding),
                TextColor = ColorPalette.Text,
                TextScale = ScaleInfo.TextMedium
            };
        }

        /// <summary>
        /// Creates a new small control label using the specified arguments to display as a button prompt.
        /// </summary>
        public static UIControlLabel CreateSmallButton(GameInputBinding binding, RectanglePoint pivotOrigin, bool isLocalizable)
        {
            UIControlLabel obj = CreateButton(binding, pivotOrigin, isLocalizable);
            // Small buttons scale the image to 80% and use the small text size.
            obj.ImageScale = new Vector2(0.8f);
            obj.TextScale = ScaleInfo.TextSmall;
            return obj;
        }

        /// <summary>
        /// Creates a new tiny control label using the specified arguments to display as a button prompt.
        /// </summary>
        public static UIControlLabel CreateTinyButton(GameInputBinding binding, RectanglePoint pivotOrigin, bool isLocalizable)
        {
            UIControlLabel obj = CreateButton(binding, pivotOrigin, isLocalizable);
            // Tiny buttons scale the image to 50% and use the tiny text size.
            obj.ImageScale = new Vector2(0.5f);
            obj.TextScale = ScaleInfo.TextTiny;
            return obj;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // The control updates first so any image change is applied before the label's own
            // update.
            control.Update(gameTime);
            base.OnUpdate(gameTime);
        }

        /// <summary>
        /// Gets or sets the input binding.
        /// </summary>
        public InputBinding InputBinding
        {
            get => control.InputBinding;
            set => control.InputBinding = value;
        }

        /// <summary>
        /// Gets or sets whether the label should attempt to load an image from the UI atlas based on the current binding. Defaults
        /// to true.
        /// </summary>
        public bool UseBindingNameForImage
        {
            get => control.UseBindingNameForImage;
            set => control.UseBindingNameForImage = value;
        }
    }
}
