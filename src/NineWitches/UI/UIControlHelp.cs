/*
 * Shows a one-line control hint of the form "text before {Binding} text after". The hint has two
 * text sprites with a control icon between them, centred horizontally at the top or bottom
 * position. Show stores the key and options, starts a fade-in and calls Invalidate, which looks up
 * the key in TextRepository and lays out the three parts. OnUpdate counts down an optional
 * duration that ends in Hide. It also re-runs the layout whenever TextRepository.LoadCount
 * changes. Hide adds any pending GameplayOptions to the session and clears the key, and the next
 * layout pass empties the sprites.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIControlHelp : UIComponent
    {
        /// <summary>
        /// Drives the shared colour of all three parts, so the text and icon fade together.
        /// </summary>
        private readonly ColorTween fadeTween = new ColorTween();
        private readonly UIControl control;
        /// <summary>
        /// Index 0 holds the text before the binding and index 1 the text after it.
        /// </summary>
        private readonly TextSprite[] texts = new TextSprite[2];

        /// <summary>
        /// Remaining auto-hide time in milliseconds; zero or less means the hint stays until Hide
        /// is called.
        /// </summary>
        private int duration;
        private Vector2 position;
        /// <summary>
        /// TextRepository.LoadCount at the last layout, compared in OnUpdate to detect reloaded
        /// text.
        /// </summary>
        private int textRepositoryLoadCount;

        public UIControlHelp()
        {
            // The control calls back into Invalidate, so a change on its side also re-lays out the
            // whole hint.
            control = new UIControl(GameInputBinding.None, Invalidate)
            {
                PivotOrigin = RectanglePoint.Left,
                Scale = new Vector2(0.75f),
            };

            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = new TextSprite(SpriteFonts.Outlined)
                {
                    Scale = ScaleInfo.TextControlHelp * SpriteFonts.ScaleFactor,
                    PivotOrigin = RectanglePoint.Left,
                };
            }
        }

        /// <summary>
        /// Gates both drawing and updating. The hint is inactive while the session is awaiting,
        /// unless AlwaysVisible is set, and while a background scene is current and the session
        /// scene is inactive. It is also inactive when it has no key, or when it belongs to an
        /// avatar other than the session's.
        /// </summary>
        private bool IsActive
        {
            get
            {
                if (NWGame.Session.IsAwaiting && !this.AlwaysVisible)
                {
                    return false;
                }

                if (!NWGame.Session.IsSceneActive && TinyGame.Instance.CurrentScene.IsBackground)
                {
                    return false;
                }

                if (!string.IsNullOrWhiteSpace(Key) && (Avatar == null || Avatar == NWGame.Session.Avatar))
                {
                    return base.CanDraw;
                }

                return false;
            }
        }

        protected override void OnDraw(GameTime gameTime)
        {
            // Text is drawn with linear sampling and the control icon with point sampling. Because
            // the icon is drawn last, it sits above the text.
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            texts[0].Draw(gameTime);
            texts[1].Draw(gameTime);
            SpriteBatchHelper.End();

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            control.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override void OnInvalidate()
        {
            // With no key, every part is emptied and GameplayOptions is reset to 0. Hide relies on
            // this after it has applied the options.
            if (string.IsNullOrWhiteSpace(Key))
            {
                texts[0].Text = null;
                texts[1].Text = null;
                control.InputBinding = null;
                texts[0].Tweens.Clear();
                texts[1].Tweens.Clear();
                this.GameplayOptions = 0;
                return;
            }

            textRepositoryLoadCount = TextRepository.LoadCount;
            // Records the load count before the lookup, so OnUpdate does not re-invalidate for
            // text that is already in use.
            position = AtBottom ? GameConfig.ControlHelpBottomPosition : GameConfig.ControlHelpTopPosition;

            // Example: "Press {Jump} to leap" splits into "Press " and "Jump} to leap". The second
            // part then splits at '}' into "Jump" and " to leap".
            string[] array = TextRepository.GetValue(Key).Split('{');

            // A string without exactly one '{' returns here with the sprites unchanged. The same
            // happens below for a second part without exactly one '}', or a name that does not
            // parse as a GameInputBinding.
            if (array.Length != 2)
            {
                return;
            }

            texts[0].Text = array[0];

            array = array[1].Split('}');

            if (array.Length != 2)
            {
                return;
            }

            GameInputBinding binding;

            if (!Enum.TryParse(array[0], out binding))
            {
                return;
            }

            texts[1].Text = array[1];
            control.InputBinding = NWGame.GetInputBinding(binding);

            // Measured after both texts and the binding are set, because each bounding box depends
            // on its content.
            float width = texts[0].BoundingBox.Width + control.BoundingBox.Width + texts[1].BoundingBox.Width;

            texts[0].PositionY = position.Y;
            texts[1].PositionY = position.Y;
            control.PositionY = position.Y;

            // Centres the combined width. For example, parts of 40, 16 and 60 wide start at
            // (BaseWidth - 116) / 2.
            float x = (GameConfig.BaseWidth - width) / 2;

            texts[0].PositionX = x;
            x += texts[0].BoundingBox.Width;

            // An empty leading text leaves the icon at the centred start. Otherwise the icon
            // starts at the text's right edge, rounded to a whole pixel.
            if (texts[0].IsEmpty)
            {
                control.PositionX = x;
            }
            else
            {
                control.PositionX = GameHelper.Round(texts[0].BoundingBox.Right, 0);
            }

            // Chinese and Japanese fonts get 2 extra pixels before the icon and, below, 3 extra
            // before the trailing text.
            if (SpriteFonts.CurrentSet == FontSet.Chinese || SpriteFonts.CurrentSet == FontSet.Japanese)
            {
                control.PositionX += 2;
            }

            x += control.BoundingBox.Width;

            if (SpriteFonts.CurrentSet == FontSet.Chinese || SpriteFonts.CurrentSet == FontSet.Japanese)
            {
                x += 3;
            }

            texts[1].PositionX = x;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Runs only while CanUpdate holds, so an inactive hint picks up reloaded text once it
            // becomes active again.
            if (textRepositoryLoadCount != TextRepository.LoadCount)
            {
                Invalidate();
            }

            control.Update(gameTime);
            texts[0].Update(gameTime);
            texts[1].Update(gameTime);

            if (duration > 0)
            {
                // Example: duration 3000 with 16 ms frames reaches zero on about the 188th update,
                // and that update calls Hide.
                duration -= gameTime.ElapsedGameTime.Milliseconds;

                if (duration <= 0)
                {
                    Hide();
                }
            }

            // Only a running tween writes the colour, so the last value stays in place once it
            // stops.
            if (fadeTween.IsRunning)
            {
                fadeTween.Update(gameTime);
                texts[0].Color = fadeTween.CurrentValue;
                texts[1].Color = fadeTween.CurrentValue;
                control.Color = fadeTween.CurrentValue;
            }
        }

        public bool AlwaysVisible { get; set; }

        public bool AtBottom { get; private set; }

        public PlayerCharacter Avatar { get; private set; }

        public override bool CanDraw
        {
            get { return this.IsActive && base.CanDraw; }
        }

        public override bool CanUpdate
        {
            get { return this.IsActive && base.CanUpdate; }
        }

        public void Hide()
        {
            // Options are merged into the session before Invalidate, because Invalidate resets
            // GameplayOptions to 0 when the key is null.
            if (this.GameplayOptions != 0)
            {
                NWGame.Session.GameplayOptions |= this.GameplayOptions;
            }

            Key = null;
            this.IsVisible = false;
            Invalidate();
        }

        public bool IsVisible { get; private set; }

        public GameplayOptions GameplayOptions { get; private set; }

        /// <summary>
        /// Shorthand for a hint at the top with no duration, no gameplay options and no avatar, so
        /// it shows for any avatar.
        /// </summary>
        public void Show(string text)
        {
            Show(text, 0, 0, false, null, false, false);
        }

        public void Show(string key, int duration, GameplayOptions gameplayOptions, bool atBottom, PlayerCharacter avatar, bool alwaysVisible, bool useBindingNameForImage)
        {
            // A hint at the top hides a visible HUD message. A hint at the bottom leaves it alone.
            if (!atBottom && NWGame.Session.HUD.Message.IsVisible)
            {
                NWGame.Session.HUD.Message.Hide(true);
            }

            Key = key;
            this.duration = duration;
            this.GameplayOptions = gameplayOptions;
            this.AtBottom = atBottom;
            this.Avatar = avatar;
            this.AlwaysVisible = alwaysVisible;
            control.UseBindingNameForImage = useBindingNameForImage;
            // Fades in from transparent to the text colour over 1500. On completion a second tween
            // starts, eased between full text colour and 80% of it over 1000.
            fadeTween.Start(TweenStyle.Linear, Color.Transparent, ColorPalette.Text, 1500, () =>
            {
                fadeTween.Start(TweenStyle.QuadraticEaseInOut, ColorPalette.Text, ColorPalette.Text * 0.8f, 1000, -1);
            });

            // Lays out from the new key and position before the hint is flagged visible.
            Invalidate();
            this.IsVisible = true;
        }

        public string Key { get; private set; }
    }
}
