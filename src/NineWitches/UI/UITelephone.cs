/*
 * Runs the rotary telephone close-up. The player moves a selector around ten number positions and
 * dials the selected one; the dial then turns out and back while that number's sound plays. Dial
 * starts the outward turn and passes the number to the linked Telephone, EndDialing starts the
 * return, and TestDialedNumber closes the scene once the dialed number has as many digits as the
 * configured maximum. OnUpdate copies the running tween value onto the dial and its shadow.
 * LinkedTelephone must be set before the scene loads, and AllowInteraction chooses between the
 * picked-up view with a dial tone and the hung-up view that only shows the number.
 */
namespace NineWitches.UI
{
    using System;
    using System.Globalization;
    using global::NineWitches.Props;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using TinyEngine;

    public sealed class UITelephone : HUDScene
    {
        private static readonly InputBinding dialBinding = NWGame.GetInputBinding(GameInputBinding.Dial);
        private static readonly InputBinding selectCWBinding = NWGame.GetInputBinding(GameInputBinding.MoveNumberCW);
        private static readonly InputBinding selectCCWBinding = NWGame.GetInputBinding(GameInputBinding.MoveNumberCCW);
        /// <summary>
        /// Centre shared by the dial and its shadow; both pivot on their middle, so they rotate in
        /// place.
        /// </summary>
        private static readonly Vector2 DialPosition = new Vector2(163, 101);
        private const string TelephoneDialToneSoundName = "TelephoneDialTone";
        private readonly ImageSprite background = new ImageSprite();

        /// <summary>
        /// Holds the current dial rotation in degrees, which OnUpdate applies to the dial and its
        /// shadow.
        /// </summary>
        private readonly FloatTween dialTween = new FloatTween();

        private readonly ImageSprite dial = new ImageSprite(NWGame.UIAtlas.GetImage("Telephone-Dial"))
        {
            PivotOrigin = RectanglePoint.Middle,
            Position = DialPosition
        };
        private readonly UIControlLabel dialButton;
        private readonly ImageSprite dialLock = new ImageSprite(NWGame.UIAtlas.GetImage("Telephone-DialLock"));
        private readonly ImageSprite dialNumbers = new ImageSprite(NWGame.UIAtlas.GetImage("Telephone-Numbers"));
        private readonly ImageSprite dialShadow = new ImageSprite(NWGame.UIAtlas.GetImage("Telephone-DialShadow"))
        {
            PivotOrigin = RectanglePoint.Middle,
            Position = DialPosition
        };

        private readonly SoundCue[] dialSounds = new SoundCue[10];

        /// <summary>
        /// Delays popping the scene after the final digit.
        /// </summary>
        private readonly TinyTimer dialTimer = new TinyTimer();

        /// <summary>
        /// Shows the linked telephone's own number, not the digits being dialed.
        /// </summary>
        private readonly TextSprite numberText = new TextSprite(font: SpriteFonts.Regular)
        {
            Color = new Color(13, 16, 18),
            IsLocalizable = false,
            PivotOrigin = RectanglePoint.Middle,
            Position = new Vector2(164, 155),
            Scale = ScaleInfo.TextLarge
        };

        private readonly ImageSprite numberSelector = new ImageSprite(NWGame.UIAtlas.GetImage("Telephone-NumberSelector"));
        /// <summary>
        /// Selector spots for numbers 1..10, indexed by selectedNumber − 1 in OnInvalidate.
        /// </summary>
        private readonly Vector2[] numberSelectorPositions = new[]
        {
            new Vector2(180, 97), new Vector2(178, 85), new Vector2(170, 76), new Vector2(158, 73), new Vector2(146, 76),
            new Vector2(137, 84), new Vector2(135, 96), new Vector2(138, 108), new Vector2(147, 116), new Vector2(159, 119)
        };

        /// <summary>
        /// Outward dial rotation in degrees for numbers 1..10, indexed by number − 1; for example,
        /// dialing 3 turns the dial to 100 degrees.
        /// </summary>
        private readonly int[] rotationAngles = new[]
        {
            40, 69, 100, 132, 163, 194, 225, 252, 286, 316
        };

        private readonly UIControlLabel selectNumberButton;

        private readonly StickAnalogButton stickButton = new StickAnalogButton(AnalogButtonSide.Left)
        {
            AutoRepeatRate = 300
        };

        /// <summary>
        /// Set by Dial as soon as the last digit is entered, before the rotation finishes. It
        /// blocks further input and hides the prompts.
        /// </summary>
        private bool allNumbersDialed;
        private SoundCueInstance dialSoundInstance;
        /// <summary>
        /// Set once the full number has rotated back; the scene then transitions and pops.
        /// </summary>
        private bool done;
        private bool isDialing;
        /// <summary>
        /// Stays within 1..10 once loaded, and wraps in both directions in OnHandleInput.
        /// </summary>
        private int selectedNumber;

        /// <summary>
        /// HangUp is the default close binding; OnLoadContent switches it to Back when interaction
        /// is allowed.
        /// </summary>
        public UITelephone()
            : base(GameInputBinding.HangUp, HUDSceneSettings.PauseScene | HUDSceneSettings.Closeup)
        {
            this.dialButton = this.CreateButton(GameInputBinding.Dial);
            this.selectNumberButton = this.CreateButton(GameInputBinding.SelectNumber);
            this.selectNumberButton.UseBindingNameForImage = true;
            this.selectNumberButton.Text = TextRepositoryHelper.EncodeSentenceKey(Sentence.SelectNumber);
        }

        /// <summary>
        /// Read in OnLoadContent to pick the background, close binding and dial tone, and checked
        /// every frame before drawing the selector and prompts or taking input.
        /// </summary>
        public bool AllowInteraction { get; set; }

        public override bool CanDrawButtons => !this.done && !this.allNumbersDialed && base.CanDrawButtons;

        /// <summary>
        /// Reports false as soon as the last digit is dialed, on top of the base rule.
        /// </summary>
        public override bool CanHandleInput => !this.allNumbersDialed && base.CanHandleInput;

        public Telephone LinkedTelephone { get; set; }

        /// <summary>
        /// Stops the looping dial tone, then plays Dial{number}. The number reaches the telephone
        /// and the dial turns only when that cue yields an instance: the dial turns out to
        /// rotationAngles[number − 1] in 30% of the sound's duration, then EndDialing runs.
        /// </summary>
        private void Dial(int number)
        {
            NWGame.Session.Location.ContentLibrary.GetSoundCue(TelephoneDialToneSoundName)?.Stop();
            this.dialSoundInstance = NWGame.Session.Location.ContentLibrary.GetSoundCue("Dial" + number.ToString(CultureInfo.InvariantCulture))?.PopInstance();

            if (this.dialSoundInstance != null)
            {
                this.isDialing = true;
                this.LinkedTelephone.DialNumber(number);
                this.dialSoundInstance.Play();
                InputEngine.Vibrate(NWGame.PlayerIndex, 400, 0.2f, 0.2f);
                this.dialTween.Start(TweenStyle.QuadraticEaseIn, 0, this.rotationAngles[number - 1], (int)(this.dialSoundInstance.Duration * 0.3f), this.EndDialing);
            }

            // Completion is judged by digit count: the dialed number's text length must equal that
            // of the configured maximum. With a four-digit maximum, the flag turns true once
            // DialedNumber prints as four characters.
            this.allNumbersDialed = this.LinkedTelephone.DialedNumber.ToString(CultureInfo.InvariantCulture).Length == GameConfig.TelephoneNumberRange.Maximum.ToString(CultureInfo.InvariantCulture).Length;
        }

        /// <summary>
        /// Runs when the outward turn ends. If the scene is still active, it turns the dial back to
        /// 0 from where it stopped, over 50% of the sound's duration, and then calls
        /// TestDialedNumber.
        /// </summary>
        private void EndDialing()
        {
            if (this.IsSceneActive)
            {
                this.dialTween.Start(TweenStyle.QuadraticEaseIn, this.dialTween.CurrentValue, 0, (int)(this.dialSoundInstance.Duration * 0.5f), this.TestDialedNumber);
            }
        }

        /// <summary>
        /// Clears isDialing so the selector and input return. After the final digit it instead
        /// starts the In screen transition over 500 ms and pops the scene one second later.
        /// </summary>
        private void TestDialedNumber()
        {
            this.isDialing = false;

            if (this.IsSceneActive && this.allNumbersDialed)
            {
                this.done = true;

                ScreenTransition.Start(TransitionMode.In, 500);
                this.dialTimer.Start(1000, () => this.PopScene());
            }
        }

        protected override void OnDraw(GameTime gameTime)
        {
            // Layering from back to front: background, dial shadow, number ring, dial, dial lock,
            // then the number label. The selector is hidden while a digit is rotating.
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            this.background.Draw(gameTime);
            this.dialShadow.Draw(gameTime);
            this.dialNumbers.Draw(gameTime);
            this.dial.Draw(gameTime);
            this.dialLock.Draw(gameTime);
            this.numberText.Draw(gameTime);

            if (!this.isDialing && this.AllowInteraction && !this.done)
            {
                this.numberSelector.Draw(gameTime);
            }

            SpriteBatchHelper.End();

            if (this.CanDrawButtons && this.AllowInteraction && !this.done && !this.allNumbersDialed)
            {
                this.dialButton.Draw(gameTime);
                this.selectNumberButton.Draw(gameTime);
            }

            base.OnDraw(gameTime);
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            // Selection and dialing are ignored while the dial turns, in the hung-up view, and
            // after the number is complete.
            if (!this.isDialing && this.AllowInteraction && !this.done && !this.allNumbersDialed)
            {
                if (dialBinding.IsPressed(NWGame.PlayerIndex))
                {
                    this.Dial(this.selectedNumber);
                    return InputHandleResult.Handled;
                }

                // Clockwise selection advances and wraps 10 → 1; the stick's left and up
                // directions count as clockwise.
                if (selectCWBinding.IsPressed(NWGame.PlayerIndex) || this.stickButton.IsLeft(NWGame.PlayerIndex) || this.stickButton.IsUp(NWGame.PlayerIndex))
                {
                    this.selectedNumber = this.selectedNumber == 10 ? 1 : this.selectedNumber + 1;
                    SoundHelper.Play(SoundCueName.ChangeSelection);
                    this.Invalidate();
                    return InputHandleResult.Handled;
                }

                // Counter-clockwise selection wraps 1 → 10; the stick's right and down directions
                // count as counter-clockwise.
                if (selectCCWBinding.IsPressed(NWGame.PlayerIndex) || this.stickButton.IsRight(NWGame.PlayerIndex) || this.stickButton.IsDown(NWGame.PlayerIndex))
                {
                    this.selectedNumber = this.selectedNumber == 1 ? 10 : this.selectedNumber - 1;
                    SoundHelper.Play(SoundCueName.ChangeSelection);
                    this.Invalidate();
                    return InputHandleResult.Handled;
                }
            }

            return base.OnHandleInput(gameTime);
        }

        protected override void OnInvalidate()
        {
            base.OnInvalidate();
            // Requires selectedNumber within 1..10, which OnLoadContent sets before its own
            // Invalidate call.
            this.numberSelector.Position = this.numberSelectorPositions[this.selectedNumber - 1];
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            ScreenTransition.Reset();

            if (this.LinkedTelephone == null)
            {
                throw new InvalidOperationException("No linked telephone.");
            }

            // Cleared on every load so the same scene instance can be opened again.
            this.allNumbersDialed = false;
            this.done = false;
            SoundEngine.ResetMasterVolumes();
            this.background.Image = NWGame.UIAtlas.GetImage(this.AllowInteraction ? "Telephone-PickedUp" : "Telephone-HungUp");
            this.InputBinding = NWGame.GetInputBinding(this.AllowInteraction ? GameInputBinding.Back : GameInputBinding.HangUp);

            // Loads Dial1..Dial10 into the location library only when missing, so Dial can find
            // them by name.
            for (var index = 0; index < this.dialSounds.Length; index++)
            {
                var soundName = "Dial" + (index + 1).ToString(CultureInfo.InvariantCulture);

                if (NWGame.Session.Location.ContentLibrary.GetSoundCue(soundName) == null)
                {
                    this.dialSounds[index] = NWGame.Session.Location.ContentLibrary.LoadSoundCue(soundName, SoundCategory.FX);
                }
            }

            this.LinkedTelephone.DialedNumber = -1;
            this.selectedNumber = 1;
            this.dial.Degrees = 0;
            this.isDialing = false;
            // Pulses the selector between white and the highlight colour in 500 ms steps.
            this.numberSelector.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.White, ColorPalette.HighlightedText, 500, -1);
            this.numberText.Text = this.LinkedTelephone.Number.ToString(CultureInfo.InvariantCulture);

            // Only the picked-up view plays the looping dial tone; Dial and OnUnloadContent stop
            // it by cue name.
            if (this.AllowInteraction)
            {
                SoundCue soundCue = NWGame.Session.Location.ContentLibrary.GetSoundCue(TelephoneDialToneSoundName);

                if (soundCue == null)
                {
                    soundCue = NWGame.Session.Location.ContentLibrary.LoadSoundCue(TelephoneDialToneSoundName, SoundCategory.FX);
                }

                var soundCueInstance = soundCue?.PopInstance();

                if (soundCueInstance != null)
                {
                    soundCueInstance.IsLooped = true;
                    soundCueInstance.Play();
                }
            }

            this.Invalidate();
        }

        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();
            this.dialSoundInstance?.Stop();
            this.dialTween.Stop();
            NWGame.Session.Location.ContentLibrary.GetSoundCue(TelephoneDialToneSoundName)?.Stop();

            // This Out transition pairs with the In transition that TestDialedNumber starts when
            // the number is complete.
            if (this.done)
            {
                ScreenTransition.Start(TransitionMode.Out, 500);
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            this.dialTween.Update(gameTime);
            this.dialTimer.Update(gameTime);
            this.dial.Update(gameTime);
            this.dialButton.Update(gameTime);
            this.selectNumberButton.Update(gameTime);
            this.dialLock.Update(gameTime);
            this.dialNumbers.Update(gameTime);
            this.dialShadow.Update(gameTime);
            this.numberSelector.Update(gameTime);
            this.stickButton.Update(gameTime);
            // The dial rests at 0 degrees whenever no tween is running; the shadow copies the
            // angle so both rotate together.
            this.dial.Degrees = this.dialTween.IsRunning ? this.dialTween.CurrentValue : 0;
            this.dialShadow.Degrees = this.dial.Degrees;
            base.OnUpdate(gameTime);
        }
    }
}
