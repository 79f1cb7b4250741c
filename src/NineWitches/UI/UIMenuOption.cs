/*
 * A single menu entry: a text label looked up from its button kind, an optional icon to the right
 * of the text for a few kinds, and an action run by Press. When selected, the text gets the active
 * colour, a colour tween and a larger scale. When disabled, it is drawn at 40% alpha without
 * changing its stored colour. Every instance created is added to a static list, so
 * InvalidateButtons can refresh all labels at once. Subclasses can supply their own label through
 * GetButtonLabel, and can set Text and Description.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
    public class UIMenuOption : UIComponent
    {
        /// <summary>
        /// May be null, in which case Press only invalidates.
        /// </summary>
        private readonly Action action;
        /// <summary>
        /// Collects every instance ever constructed, across all groups.
        /// </summary>
        private static readonly List<UIMenuOption> allButtons = new List<UIMenuOption>();
        private bool isSelected;

        private readonly ColorTween colorTween = new ColorTween();
        /// <summary>
        /// Left-pivoted so the icon starts just after the text. The Position setter places it.
        /// </summary>
        private readonly ImageSprite icon = new ImageSprite() { PivotOrigin = RectanglePoint.Left };
        private readonly TextSprite textSprite = new TextSprite(SpriteFonts.Outlined) { PivotOrigin = RectanglePoint.Middle };

        /// <summary>
        /// Affects only the drawn alpha and whether the group can select this option. Press does
        /// not check it.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        public UIMenuOption(UIMenuGroup menuGroup, MenuButtonKind buttonKind, Action action)
        {
            // A null group throws, because Press always invalidates the group.
            MenuGroup = menuGroup ?? throw new ArgumentNullException("menuGroup");
            ButtonKind = buttonKind;
            this.action = action;

            // Only these three kinds get an icon. For all others the icon stays empty, and the
            // bounding box is the text alone.
            if (buttonKind == MenuButtonKind.Settings)
            {
                this.icon.Image = NWGame.MenuAtlas.GearIcon;
            }
            else if (buttonKind == MenuButtonKind.Language)
            {
                this.icon.Image = NWGame.MenuAtlas.EarthIcon;
            }
            else if (buttonKind == MenuButtonKind.OttoMode)
            {
                this.icon.Image = NWGame.MenuAtlas.OttoIcon;
            }

            allButtons.Add(this);
        }

        /// <summary>
        /// For example, the Settings kind reads the key "Menu.Buttons.Settings".
        /// </summary>
        protected virtual string GetButtonLabel()
        {
            return TextRepository.GetValue("Menu.Buttons." + ButtonKind.ToString());
        }

        protected override void OnDraw(GameTime gameTime)
        {
            // If the button is disabled, apply alpha temporarily to the text sprite.
            Color originalTextColor = this.textSprite.Color;

            if (!IsEnabled)
            {
                // Multiplying scales every channel, alpha included, to 40%. The original colour is
                // restored after drawing.
                this.textSprite.Color *= .4f;
            }

            // Draw icon if there was one.
            if (!this.icon.IsEmpty)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
                this.icon.Draw(gameTime);
                SpriteBatchHelper.End();
            }

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            this.textSprite.Draw(gameTime);
            SpriteBatchHelper.End();

            // Restore text sprite color in case the button is disabled.
            this.textSprite.Color = originalTextColor;
        }

        protected override void OnInvalidate()
        {
            this.textSprite.Font = SpriteFonts.Outlined;
            // The tween is removed first so an option that is no longer selected stops animating.
            this.textSprite.Tweens.ColorTween = null;

            if (this.IsSelected)
            {
                this.colorTween.Start(TweenStyle.CubicEaseInOut, ColorPalette.MenuOptionHighlightStart, ColorPalette.MenuOptionHighlightEnd, 1000, -1);
                this.textSprite.Tweens.ColorTween = this.colorTween;
                this.textSprite.Color = ColorPalette.MenuOptionActive;
                this.textSprite.Scale = ScaleInfo.MenuOptionActive * SpriteFonts.ScaleFactor;
            }
            else
            {
                this.textSprite.Color = ColorPalette.MenuOptionInactive;
                this.textSprite.Scale = ScaleInfo.MenuOptionInactive * SpriteFonts.ScaleFactor;
            }

            // The label is set last, after the font and scale, so it is measured with the current
            // style.
            this.textSprite.Text = GetButtonLabel();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            this.textSprite.Update(gameTime);
        }

        /// <summary>
        /// Includes the icon when there is one, so the group's ornaments and glow enclose both.
        /// </summary>
        public RectangleF BoundingBox
        {
            get
            {
                if (this.icon.IsEmpty)
                    return this.textSprite.BoundingBox;
                else
                    return RectangleF.Union(this.icon.BoundingBox, this.textSprite.BoundingBox);
            }
        }

        public MenuButtonKind ButtonKind { get; private set; }

        /// <summary>
        /// Hidden options are not drawn, and Layout gives them no row.
        /// </summary>
        public override bool CanDraw
        {
            get { return base.CanDraw && IsVisible; }
        }

        /// <summary>
        /// The group copies this colour, tween included, onto its ornaments.
        /// </summary>
        public Color Color
        {
            get { return this.textSprite.Color; }
        }

        public string Description { get; protected set; }

        /// <summary>
        /// Computed on every read, so visibility follows the current language pack and session
        /// without any stored state.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (this.ButtonKind == MenuButtonKind.ExtendedCut)
                {
                    // Only show the extended cut button for language packs that allow the joke.
                    return TextRepository.LanguagePackage != null && LocalizationHelper.AllowExtendedCutJoke(TextRepository.LanguagePackage.LanguageTag);
                }

                if (this.ButtonKind == MenuButtonKind.CombatDifficulty)
                {
                    // Hide the combat difficulty button while the Hell gag is enabled.
                    return !NWGame.Session.AllowHellGag;
                }

                return true;
            }
        }

        /// <summary>
        /// Invalidates only on a real change, so setting the same value again does nothing.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    this.Invalidate();
                }
            }
        }

        public UIMenuGroup MenuGroup { get; private set; }

        /// <summary>
        /// The icon goes 1 unit right of the text's right midpoint, measured right after the text
        /// moves. If the text changes later, the icon keeps its place until Position is set again.
        /// </summary>
        public Vector2 Position
        {
            get { return this.textSprite.Position; }
            set
            {
                this.textSprite.Position = value;
                this.icon.Position = this.textSprite.BoundingBox.GetPoint(RectanglePoint.Right, 1, 0);
            }
        }

        /// <summary>
        /// Runs the action, then refreshes this option's label and the group's layout and
        /// decorations.
        /// </summary>
        public virtual void Press()
        {
            if (this.action != null)
                this.action();

            // Sometimes the action is going to change the text of the button, so invalidate.
            this.Invalidate();
            this.MenuGroup.Invalidate();
        }

        /// <summary>
        /// Refreshes every constructed option, for example after loaded text changes.
        /// </summary>
        public static void InvalidateButtons()
        {
            foreach (UIMenuOption button in allButtons)
            {
                button.Invalidate();
            }
        }

        public string Text
        {
            get { return this.textSprite.Text; }
            protected set { this.textSprite.Text = value; }
        }

        public override string ToString()
        {
            return ButtonKind.ToString();
        }
    }
}
