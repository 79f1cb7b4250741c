/*
 * Shows the interaction sentence for Target in room space, with a small bobbing arrow between the
 * label and the target. Setting a different Target invalidates the prompt. OnInvalidate then
 * clears the label if there is no avatar or target; otherwise it scales and sets the sentence,
 * places it with AttachToFrame, and builds the arrow and its tween. OnUpdate advances the arrow
 * and label tweens. OnDraw draws the arrow, then the label with an optional shadow, but skips the
 * label while the inventory scene is active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIPrompt : UIComponent
    {
        /// <summary>
        /// This is the vertical gap, in pixels, between the target's frame and the label.
        /// </summary>
        private const int frontConnectionVerticalOffset = 3;
        private const int buttonPaddingInteractionFrame = 3;
        private readonly ImageSprite connectionArrow = new ImageSprite { Color = new Color(200, 200, 200) };
        private readonly FloatTween connectionArrowTween = new FloatTween();
        private readonly TextSprite label = new TextSprite(SpriteFonts.Outlined)
        {
            Color = ColorPalette.Prompt,
            PivotOrigin = RectanglePoint.Bottom,
        };
        private InteractiveThing target;

        private void AlignPromptToBottom(RectangleF frameBounds)
        {
            label.PivotOrigin = RectanglePoint.Top;
            label.PositionY = frameBounds.GetPoint(RectanglePoint.Bottom).Y + frontConnectionVerticalOffset;
        }

        private void AlignPromptToTop(RectangleF frameBounds)
        {
            label.PivotOrigin = RectanglePoint.Bottom;
            label.PositionY = frameBounds.Top - frontConnectionVerticalOffset;
        }

        /// <summary>
        /// The label is centred on the frame, placed above or below it, shifted by PromptOffset,
        /// and raised 9 more when suggestions are on and the target is a suggestible character. If
        /// it still touches the safe area's left edge or the room's right edge, it is nudged 5 px
        /// inward once, with no further clamping.
        /// </summary>
        private void AttachToFrame(RectangleF frameBounds)
        {
            label.PositionX = frameBounds.Center.X;

            if (Target.PromptAlignment == PromptAlignment.Top)
                AlignPromptToTop(frameBounds);
            else
                AlignPromptToBottom(frameBounds);

            label.Position += Target.PromptOffset;

            if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Suggestion))
            {
                if (Target is Character character && character.IsSuggestible)
                    label.Position += new Vector2(0, -9);
            }

            var labelBounds = label.BoundingBox;
            if (labelBounds.Left <= GameConfig.SafeArea.Left)
                label.PositionX += 5;
            else if (labelBounds.Right >= NWGame.Session.Room.BoundingBox.Right)
                label.PositionX -= 5;
        }

        #region Overrides

        protected override void OnDraw(GameTime gameTime)
        {
            if (!label.IsEmpty)
            {
                if (connectionArrow.Image != null)
                {
                    SpriteBatchHelper.Begin(SpriteBatchCamera.Room, SamplerState.PointClamp);
                    connectionArrow.Draw(gameTime);
                    SpriteBatchHelper.End();
                }
                if (!NWGame.Session.HUD.Inventory.IsSceneActive)
                {
                    SpriteBatchHelper.Begin(SpriteBatchCamera.Room, SamplerState.LinearClamp);
                    if (SpriteFonts.SingleBackgroundShadow)
                        SingleFontShadow.Draw(gameTime, label);
                    label.Draw(gameTime);
                    SpriteBatchHelper.End();
                }
            }
        }

        protected override void OnInvalidate()
        {
            if (NWGame.Session.Avatar == null || target == null)
            {
                label.Text = null;
                return;
            }

            var scale = NWGame.Session.Location.IsMap ? ScaleInfo.TextPromptLarge : ScaleInfo.TextPrompt;
            scale *= SpriteFonts.ScaleFactor;
            label.Scale = scale;
            label.Text = Target?.GetSentence();

            // The interaction frame box is used when the target has one; otherwise the bounding
            // box is used.
            AttachToFrame(Target.InteractionFrameArea.IsEmpty ? Target.BoundingBox : Target.InteractionFrameBox);

            // Tweens from the previous target are cleared so they do not keep moving the new
            // arrow.
            connectionArrow.Tweens.Clear();
            // For any alignment other than Bottom, the label is raised 3 more and a down arrow
            // hangs from its bottom, easing 1 px down over 300. For Bottom, the label drops 1 and
            // an up arrow sits 2 below the label's top, easing 1 px up.
            if (target.PromptAlignment != PromptAlignment.Bottom)
            {
                label.PositionY -= frontConnectionVerticalOffset;

                connectionArrow.Image = NWGame.UIAtlas.PromptArrowDown;
                connectionArrow.PivotOrigin = RectanglePoint.Top;
                connectionArrow.Position = label.BoundingBox.GetPoint(RectanglePoint.Bottom);

                connectionArrowTween.Start(TweenStyle.QuadraticEaseInOut, connectionArrow.PositionY,
                    connectionArrow.PositionY + 1, 300, -1);
                connectionArrow.Tweens.PositionYTween = connectionArrowTween;
            }
            else
            {
                label.PositionY += 1;

                connectionArrow.Image = NWGame.UIAtlas.PromptArrowUp;
                connectionArrow.PivotOrigin = RectanglePoint.Bottom;
                connectionArrow.Position = label.BoundingBox.GetPoint(RectanglePoint.Top, 0f, 2f);

                // For the Chinese font set, the up arrow's range is shifted 2 px higher, so it
                // moves from -2 to -3.
                if (SpriteFonts.CurrentSet == FontSet.Chinese)
                {
                    connectionArrowTween.Start(TweenStyle.QuadraticEaseInOut, connectionArrow.PositionY - 2,
                        connectionArrow.PositionY - 3, 300, -1);
                }
                else
                {
                    connectionArrowTween.Start(TweenStyle.QuadraticEaseInOut, connectionArrow.PositionY,
                        connectionArrow.PositionY - 1, 300, -1);
                }
                connectionArrow.Tweens.PositionYTween = connectionArrowTween;
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Nothing is animated while there is no target.
            if (target == null)
                return;

            connectionArrow.Update(gameTime);
            label.Update(gameTime);
        }

        #endregion Overrides

        public InteractiveThing Target
        {
            get => target;
            set
            {
                // Layout runs only when the value changes, so assigning the same target again does
                // not restart the arrow tween.
                if (value != target)
                {
                    target = value;
                    Invalidate();
                }
            }
        }
    }
}
