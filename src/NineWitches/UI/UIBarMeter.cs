/*
 * Shows a health meter as one atlas image, chosen from a value clamped to 0–100. Setting
 * CurrentValue to a new value clamps it and invalidates, and OnInvalidate maps it to "HealthMeter"
 * followed by a step number.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIBarMeter : UIComponent
    {
        /// <summary>
        /// Starts at -1, so the first assignment, even 0, counts as a change and picks an image.
        /// </summary>
        private int currentValue = -1;
        private readonly ImageSprite meter = new ImageSprite { PivotOrigin = RectanglePoint.Top };

        protected override void OnDraw(GameTime gameTime) => meter.Draw(gameTime);

        protected override void OnInvalidate()
        {
            // CurrentValue / 10 is integer division and truncates before rounding, so 57 gives 5
            // and loads "HealthMeter5".
            float value = GameHelper.Round(CurrentValue / 10);

            // Values 1 to 9 would map to step 0, so they are raised to 1, and only a value of
            // exactly 0 shows the empty image.
            if (value == 0 && CurrentValue > 0)
            {
                value = 1;
            }

            meter.Image = NWGame.UIAtlas["HealthMeter" + value];
        }

        public int CurrentValue
        {
            get => currentValue;
            set
            {
                // The check runs before clamping, so setting 150 while at 100 still clamps back to
                // 100 and invalidates again.
                if (value != CurrentValue)
                {
                    if (value < 0)
                    {
                        value = 0;
                    }

                    if (value > 100)
                    {
                        value = 100;
                    }

                    currentValue = value;
                    Invalidate();
                }
            }
        }

        public RectanglePoint PivotOrigin
        {
            get => meter.PivotOrigin;
            set => meter.PivotOrigin = value;
        }

        public Vector2 Position
        {
            get => meter.Position;
            set => meter.Position = value;
        }
    }
}
