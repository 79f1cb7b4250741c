/*
 * Shows a random gameplay tip: a message anchored at the bottom of the safe area, with the tip's
 * control binding icon and atlas image stacked above the message's top edge. Show builds a Tip for
 * every TipKind, keeps the ones available up to the given chapter, picks one at random, and then
 * calls Invalidate to place the icons against the message's new bounding box.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UITip : UIComponent
    {
        /// <summary>
        /// The control and icon both pivot at their bottom, so they sit on top of the message.
        /// </summary>
        private readonly UIControl control = new UIControl()
        {
            PivotOrigin = RectanglePoint.Bottom,
            UseBindingNameForImage = true,
        };

        private readonly ImageSprite icon = new ImageSprite()
        {
            PivotOrigin = RectanglePoint.Bottom,
        };

        private readonly TextSprite message = new TextSprite(SpriteFonts.Regular)
        {
            Color = ColorPalette.Text,
            IsLocalizable = false,
            LineSpacing = 65,
            MaximumWidth = 250,
            PivotOrigin = RectanglePoint.Bottom,
            Position = GameConfig.SafeArea.GetPoint(RectanglePoint.Bottom, 0, -10),
        };

        private static Tip GetRandomTip(int maxChapter)
        {
            Tip[] tips = GetTipList(maxChapter);
            int index = GameHelper.RandomIndex(tips);

            return tips[index];
        }

        private static Tip[] GetTipList(int maxChapter)
        {
            List<Tip> list = new List<Tip>();

            foreach (TipKind tipKind in Enum.GetValues(typeof(TipKind)))
            {
                Tip tip = new Tip(tipKind);

                // A chapter of -1 excludes the tip. A chapter of 0 includes it in every chapter,
                // and other tips need chapter <= maxChapter. With maxChapter 3, tips for chapters
                // 0 to 3 are kept and chapter 4 is dropped.
                if (tip.Chapter != -1 &&
                    (tip.Chapter == 0 || tip.Chapter <= maxChapter))
                {
                    list.Add(tip);
                }
            }

            return list.ToArray();
        }

        protected override void OnDraw(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            control.Draw(gameTime);
            icon.Draw(gameTime);
            SpriteBatchHelper.End();

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            message.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override void OnInvalidate()
        {
            // The icons are placed at the top-centre of the message, which depends on its text and
            // scale, so this must follow any message change.
            control.Position = message.BoundingBox.GetPoint(RectanglePoint.Top);
            icon.Position = message.BoundingBox.GetPoint(RectanglePoint.Top);

            // The Chinese font set lifts both icons 2 units higher.
            if (SpriteFonts.CurrentSet == FontSet.Chinese)
            {
                control.PositionY -= 2;
                icon.PositionY -= 2;
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            control.Update(gameTime);
            icon.Update(gameTime);
            message.Update(gameTime);
        }

        public void Show(int maxChapter)
        {
            Tip tip = GetRandomTip(maxChapter);

            // The scale is set before the text so that the bounding box used by Invalidate matches
            // the final size.
            message.Scale = ScaleInfo.TextSmall * SpriteFonts.ScaleFactor;

            control.InputBinding = tip.InputBinding;

            icon.Image = tip.AtlasImage;
            message.Text = tip.Text;
            Invalidate();
        }
    }
}
