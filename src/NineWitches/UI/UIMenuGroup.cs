/*
 * A vertical list of menu options with one selected, plus decorations for the selected option: a
 * glow behind it, two ornaments that slide in from either side, and its description at the bottom
 * of the safe area. The Add methods wrap the specific option type and select the first option
 * added. The Select methods set each option's IsSelected flag and invalidate the group.
 * Invalidation re-invalidates every option, stacks the visible ones downward from Position, and
 * places the decorations around the selected option's bounding box. Close returns the selection to
 * the first option before running the close callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIMenuGroup : UIComponent
    {
        /// <summary>
        /// The top-left of the first visible option. The setter relayouts only when the value
        /// changes.
        /// </summary>
        private Vector2 position;
        private readonly SelectableCollection<UIMenuOption> buttons = new SelectableCollection<UIMenuOption>();
        /// <summary>
        /// May be null, in which case Close does nothing.
        /// </summary>
        private readonly Action onClose;

        /// <summary>
        /// White at 40% alpha, so the glow tints the area behind the selected option.
        /// </summary>
        private readonly ImageSprite buttonGlow = new ImageSprite(NWGame.MenuAtlas.MenuOptionGlow) { Color = Color.White * .4f, PivotOrigin = RectanglePoint.Middle };
        /// <summary>
        /// Only the Y component is used, as the gap between the rows of visible options.
        /// </summary>
        private readonly Vector2 buttonSpacing = new Vector2(0, 9);
        private readonly ImageSprite leftOrnament = new ImageSprite(NWGame.UIAtlas.MenuButtonLeftOrnament) { PivotOrigin = RectanglePoint.Right };
        private readonly FloatTween leftOrnamentTween = new FloatTween();
        /// <summary>
        /// Text is anchored by its bottom edge to the bottom centre of the safe area and wrapped at
        /// 260 units.
        /// </summary>
        private readonly TextSprite optionDescription = new TextSprite(SpriteFonts.Outlined) { Color = ColorPalette.Text, MaximumWidth = 260, PivotOrigin = RectanglePoint.Bottom, Position = GameConfig.SafeArea.GetPoint(RectanglePoint.Bottom) };
        private readonly ImageSprite rightOrnament = new ImageSprite(NWGame.UIAtlas.MenuButtonRightOrnament) { PivotOrigin = RectanglePoint.Left };
        private readonly FloatTween rightOrnamentTween = new FloatTween();

        public UIMenuGroup(Action onClose)
        {
            this.onClose = onClose;
        }

        /// <summary>
        /// Only the first option added changes the selection. Later additions leave it as it is and
        /// do not relayout.
        /// </summary>
        private void AddButtonCore(UIMenuOption button)
        {
            this.buttons.Add(button);

            // For convenience, select the first button that is added to the menu.
            if (this.SelectedButton == null) this.SelectButton(button);
        }

        /// <summary>
        /// Hidden options are skipped and take no space. Example: with Position (100, 50) and three
        /// options where the middle one is hidden, the first goes to y 50 and the third to y 59.
        /// </summary>
        private void Layout()
        {
            float y = this.Position.Y;

            for (int i = 0; i < this.buttons.Count; i++)
            {
                if (this.buttons[i].IsVisible)
                {
                    this.buttons[i].Position = new Vector2(this.Position.X, y);
                    y += this.buttonSpacing.Y;
                }
            }
        }

        /// <summary>
        /// Clears the flag on every other option. Each option invalidates itself only if its flag
        /// actually changes, and the group then invalidates to move the decorations.
        /// </summary>
        private void SelectButton(UIMenuOption button)
        {
            this.SelectedButton = button;

            foreach (UIMenuOption item in this.buttons)
                item.IsSelected = item == button;

            this.Invalidate();
        }

        /// <summary>
        /// The glow is drawn first so it sits behind the options, which are drawn last.
        /// </summary>
        protected override void OnDraw(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);

            this.buttonGlow.Draw(gameTime);

            SpriteBatchHelper.End();

            // Ornaments and description appear only for an enabled selection. The ornaments take
            // the selected text's current colour.
            if (SelectedButton != null && SelectedButton.IsEnabled)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);

                // Decoration glyphs
                this.leftOrnament.Color = SelectedButton.Color;
                this.leftOrnament.Draw(gameTime);

                this.rightOrnament.Color = SelectedButton.Color;
                this.rightOrnament.Draw(gameTime);

                TinyGame.Instance.SpriteBatch.End();
                
                if (!optionDescription.IsEmpty)
                {
                    SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
                    this.optionDescription.Draw(gameTime);
                    SpriteBatchHelper.End();
                }
            }

            for (int i = 0; i < this.buttons.Count; i++)
            {
                this.buttons[i].Draw(gameTime);
            }
        }

        /// <summary>
        /// Clears the description first, so without an enabled selection no stale text remains.
        /// </summary>
        protected override void OnInvalidate()
        {
            this.optionDescription.Text = null;

            foreach (UIMenuOption button in this.buttons)
            {
                button.Invalidate();
            }

            // The font and scale are re-read on every invalidation, so a change in SpriteFonts
            // takes effect the next time the group invalidates.
            this.optionDescription.Font = SpriteFonts.Outlined;
            this.optionDescription.Scale = ScaleInfo.TextMenuButtonDescription * SpriteFonts.ScaleFactor;

            // Layout must run before the decorations because they are placed from the options' new
            // bounding boxes.
            this.Layout();

            // Position decorations. These both tween once when the selected option changes.
            if (SelectedButton != null && SelectedButton.IsEnabled)
            {
                this.leftOrnament.Position = SelectedButton.BoundingBox.GetPoint(RectanglePoint.Left, -3, 1);
                this.rightOrnament.Position = SelectedButton.BoundingBox.GetPoint(RectanglePoint.Right, 3, 1);

                // Each ornament slides 4 units in toward its final X, for example from 76 to 80 on
                // the left. Every invalidation restarts the slide, even when the selection has not
                // changed.
                leftOrnamentTween.Start(TweenStyle.CubicEaseIn, this.leftOrnament.PositionX - 4, this.leftOrnament.PositionX, 160);
                this.leftOrnament.Tweens.PositionXTween = leftOrnamentTween;

                rightOrnamentTween.Start(TweenStyle.CubicEaseIn, this.rightOrnament.PositionX + 4, this.rightOrnament.PositionX, 160);
                this.rightOrnament.Tweens.PositionXTween = rightOrnamentTween;

                // Size and position the button glow.
                this.buttonGlow.ScaleX = 1;
                // ScaleX was reset to 1 so the bounding box gives the glow's native width.
                // Example: a 60-wide option and a 38-wide glow give ScaleX = (60 + 16) / 38 = 2,
                // which covers the option plus 8 units on each side.
                this.buttonGlow.Position = SelectedButton.BoundingBox.GetPoint(RectanglePoint.Middle);
                this.buttonGlow.ScaleX = (SelectedButton.BoundingBox.Size.X + 16) / this.buttonGlow.BoundingBox.Size.X;

                // Set description.
                this.optionDescription.Text = SelectedButton.Description;
            }
        }

        /// <summary>
        /// Updates the sprites that carry tweens or text. The glow is not updated here.
        /// </summary>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // Update the button description.
            this.optionDescription.Update(gameTime);

            this.leftOrnament.Update(gameTime);
            this.rightOrnament.Update(gameTime);

            for (int i = 0; i < this.buttons.Count; i++)
            {
                this.buttons[i].Update(gameTime);
            }
        }

        public void AddButton(MenuButtonKind buttonKind, Action action)
        {
            this.AddButtonCore(new UIMenuOption(this, buttonKind, action));
        }

        public void AddCombatDifficultyButton()
        {
            this.AddButtonCore(new UICombatDifficultyButton(this));
        }

        public void AddFullscreenButton()
        {
            this.AddButtonCore(new UIFullscreenButton(this));
        }

        public void AddGamePadStyleButton()
        {
            this.AddButtonCore(new UIGamePadStyleButton(this));
        }

        public void AddLanguageButton()
        {
            this.AddButtonCore(new UILanguageButton(this));
        }

        public void AddMuteSpeechBubbleButton()
        {
            this.AddButtonCore(new UIMuteSpeechBubblesButton(this));
        }

        public void AddOttoModeButton()
        {
            this.AddButtonCore(new UIOttoModeButton(this));
        }

        public void AddVibrationButton()
        {
            this.AddButtonCore(new UIVibrationButton(this));
        }

        public void AddVolumeButton(VolumeCategory category)
        {
            this.AddButtonCore(new UIVolumeButton(this, category));
        }

        /// <summary>
        /// Resets the selection so the menu opens on its first option the next time.
        /// </summary>
        public void Close()
        {
            if (this.onClose != null)
            {
                this.SelectFirstButton();
                this.onClose();
            }
        }

        /// <summary>
        /// Returns the first option of that kind, or null if there is none.
        /// </summary>
        public UIMenuOption GetButton(MenuButtonKind buttonKind)
        {
            foreach (UIMenuOption button in this.buttons)
            {
                if (button.ButtonKind == buttonKind)
                    return button;
            }

            return null;
        }

        public UIMenuOption this[int index]
        {
            get { return this.buttons[index]; }
        }

        public Vector2 Position
        {
            get { return this.position; }
            set
            {
                if (value != this.position)
                {
                    this.position = value;
                    this.Invalidate();
                }
            }
        }

        public UIMenuOption SelectedButton { get; private set; }

        /// <summary>
        /// Returns -1 when nothing is selected.
        /// </summary>
        public int SelectedIndex
        {
            get { return this.buttons.IndexOf(SelectedButton); }
        }

        /// <summary>
        /// Picks index 0 even if it is hidden or disabled.
        /// </summary>
        public void SelectFirstButton()
        {
            if (this.buttons.Count > 0)
                this.SelectButton(this.buttons[0]);
        }

        /// <summary>
        /// Steps forward with wraparound, trying at most Count positions. Example: with three
        /// options and index 2 selected, it tries 0 first. With no selection (-1) it starts at 0.
        /// If no other option qualifies, the loop can come back to the current one and reselect it.
        /// It returns false for fewer than two options or when none is enabled and visible.
        /// </summary>
        public bool SelectNextButton()
        {
            if (this.buttons.Count < 2)
                return false;

            int i = this.SelectedIndex;

            for (int j = 0; j < this.buttons.Count; j++)
            {
                if (i < (this.buttons.Count - 1))
                    i++;
                else
                    i = 0;

                UIMenuOption button = this.buttons[i];
                if (button.IsEnabled && button.IsVisible)
                {
                    this.SelectButton(button);
                    return true;
                }
            }

            return false;
        }

        public void SelectLastButton()
        {
            if (this.buttons.Count > 0)
                this.SelectButton(this.buttons[this.buttons.Count - 1]);
        }

        /// <summary>
        /// Mirrors SelectNextButton going backward. With no selection (-1) it starts from the last
        /// option.
        /// </summary>
        public bool SelectPreviousButton()
        {
            if (this.buttons.Count < 2)
                return false;

            int i = this.SelectedIndex;

            for (int j = 0; j < this.buttons.Count; j++)
            {
                if (i > 0)
                    i--;
                else
                    i = this.buttons.Count - 1;

                UIMenuOption button = this.buttons[i];
                if (button.IsEnabled && button.IsVisible)
                {
                    this.SelectButton(button);
                    return true;
                }
            }

            return false;
        }
    }
}
