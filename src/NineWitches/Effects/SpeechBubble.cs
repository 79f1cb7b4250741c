/*
 * Shows a bubble above a speaker with a name label, typed text, a drop shadow, a pipe pointing
 * down at the speaker, a fade-in and an optional shake for exclamations. Show sets the scales,
 * owner and text, then Layout builds the bubble rectangle and the pipe, PrepareShake picks a
 * shake, and typing starts in the Typing state. Each update, UpdateState moves to Idle when typing
 * stops, then either counts down to an automatic Hide or bobs a close button while input is
 * awaited. While drawing, LayoutWhileTyping rebuilds the rectangle from the text typed so far, so
 * the bubble grows as characters appear. Pooled instances are reusable only once Hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using SylaTo;
using TinyEngine;
using NineWitches.UI;

#nullable enable

namespace NineWitches.Effects
{
    public sealed class SpeechBubble : GameObject, IPoolable
    {
        /// <summary>
        /// Length of the fade-in of the bubble and of the colour fades of text and label started in
        /// Layout.
        /// </summary>
        private const int tweenDuration = 200;
        private const TweenStyle tweenStyle = TweenStyle.CubicEaseIn;
        /// <summary>
        /// The shadow is the bubble rectangle moved 2 pixels right and 2 down. DrawBubble also
        /// shifts the pipe by this amount for the shadow pass.
        /// </summary>
        private static readonly Vector2 shadowOffset = new Vector2(2);
        /// <summary>
        /// Remaining milliseconds before an idle bubble hides itself. It is set from Show's
        /// duration and reduced by each frame's elapsed time. Zero or less means the bubble waits
        /// for input instead (see AwaitInput).
        /// </summary>
        private int autoHideCooldown;
        /// <summary>
        /// Bubble rectangle in room coordinates. Layout sets it once, and LayoutWhileTyping
        /// recomputes it on every draw.
        /// </summary>
        private RectangleF bubbleArea;
        private RectangleF bubbleAreaShadow;
        /// <summary>
        /// Callback passed to Show. Hide runs it before the state becomes Hidden.
        /// </summary>
        private Action? onHide;
        /// <summary>
        /// Its pivot is the bottom-right corner, so placing it at the bubble's bottom-right corner,
        /// inset 2 pixels, keeps it inside the bubble.
        /// </summary>
        private readonly UIControl closeButton = new UIControl(GameInputBinding.CloseSpeechBubble)
        {
            PivotOrigin = RectanglePoint.RightBottom,
            Scale = new Vector2(0.5f),
            UseBindingNameForImage = true
        };
        /// <summary>
        /// Bobs the close button up by half a pixel. The delay holds the motion back after the
        /// tween starts.
        /// </summary>
        private readonly FloatTween closeButtonTween = new FloatTween()
        {
            Delay = 1000
        };
        private readonly FloatTween fadeTween = new FloatTween();

        /// <summary>
        /// Stretches the speech pipe vertically between 1 and 1.25 while text is typed. UpdateState
        /// tweens it back to 1 when typing ends.
        /// </summary>
        private readonly Vector2Tween pipeTween = new Vector2Tween();
        /// <summary>
        /// Chosen in Layout. DrawBubble, LayoutWhileTyping, UpdateState and OnUpdate dereference it
        /// with !, so Show must have run first.
        /// </summary>
        private Sprite? pipe; // Either speechPipe or thoughtPipe.
        private readonly TextSprite label = new TextSprite(SpriteFonts.Regular)
        {
            Color = ColorPalette.SpeechBubbleLabel,
            MaximumWidth = 100,
            PivotOrigin = RectanglePoint.LeftBottom
        };
        /// <summary>
        /// Only offsets label and text during OnDraw, so their stored positions stay unchanged.
        /// </summary>
        private readonly Vector2Tween shakeTween = new Vector2Tween();
        private readonly ImageSprite speechPipe = new ImageSprite(NWGame.UIAtlas.SpeechBubblePipe)
        {
            PivotOrigin = RectanglePoint.RightTop
        };
        private readonly TextSprite text = new TextSprite(SpriteFonts.Regular)
        {
            Color = ColorPalette.SpeechBubbleText,
            MaximumWidth = 100,
            PivotOrigin = RectanglePoint.Bottom
        };
        private readonly AnimatedSprite thoughtPipe = new AnimatedSprite()
        {
            Atlas = NWGame.UIAtlas,
            PivotOrigin = RectanglePoint.RightTop
        };
        public bool IsButtonVisible { get; set; } = true;
        public SpeechBubble()
        {
            // The thought pipe has one animation under the empty name, which Layout plays for
            // thought bubbles.
            thoughtPipe.Animations.Add(string.Empty).Frames.AddSequence("SpeechBubblePipeThought", 300, 1, 3, "00");
            // A change of localized text closes the bubble rather than relaying it out.
            text.LocalizedTextChanged += (sender, e) => Hide();
        }
        #region IPoolable implementation
        /// <summary>
        /// The pool hands out only bubbles that are not on screen.
        /// </summary>
        bool IPoolable.IsReusable => State == SpeechBubbleState.Hidden;
        void IPoolable.ResetForReuse() => text.Text = null;
        #endregion
        private void BeginTalking()
        {
            // Only characters move their mouth, never for thought bubbles, and only when not
            // already talking, so repeated calls each frame do not restart it.
            if (Owner is Character character && BubbleKind != SpeechBubbleKind.Thought && !character.IsTalking)
                character.BeginTalking();
        }
        /// <summary>
        /// Two passes of the same shape: first the shadow, with the pipe shifted and tinted in the
        /// shadow colour, then the real bubble with the pipe restored. Every colour is multiplied
        /// by the fade value, so the whole bubble fades in from 0 to 1.
        /// </summary>
        private void DrawBubble(GameTime gameTime)
        {
            LayoutWhileTyping();
            pipe!.Color = ColorPalette.SpeechBubblerShadow * fadeTween.CurrentValue;
            pipe.Position += shadowOffset;
            DrawBubbleCore(gameTime, ColorPalette.SpeechBubblerShadow * fadeTween.CurrentValue, ColorPalette.SpeechBubblerShadow * fadeTween.CurrentValue, bubbleAreaShadow, pipe);
            pipe.Color = Color.White * fadeTween.CurrentValue;
            pipe.Position -= shadowOffset;
            DrawBubbleCore(gameTime, ColorPalette.SpeechBubble * fadeTween.CurrentValue, ColorPalette.SpeechBubbleBorder * fadeTween.CurrentValue, bubbleArea, pipe);
        }
        /// <summary>
        /// Draws a rounded rectangle from plain rectangles. For a 40x20 area, the edge lines are 36
        /// long at x+2 and 16 tall at y+2, the corner pixels sit at (x+1, y+1), and so on. The fill
        /// is 36x18 at (x+2, y+1) plus 1-pixel strips at x+1 and x+38. The pipe is drawn last, so
        /// it covers the bottom border.
        /// </summary>
        private static void DrawBubbleCore(GameTime gameTime, Color fillColor, Color lineColor, RectangleF area, Sprite pipe)
        {
            // Part 1: Outer line
            DrawShape(area.GetPoint(RectanglePoint.LeftTop, 2, 0), area.Width - 4, 1, lineColor);
            DrawShape(area.GetPoint(RectanglePoint.LeftBottom, 2, -1), area.Width - 4, 1, lineColor);
            DrawShape(area.GetPoint(RectanglePoint.LeftTop, 0, 2), 1, area.Height - 4, lineColor);
            DrawShape(area.GetPoint(RectanglePoint.RightTop, -1, 2), 1, area.Height - 4, lineColor);
            // Part 2: Inner line
            DrawShape(area.GetPoint(RectanglePoint.LeftTop, 1, 1), 1, 1, lineColor);
            DrawShape(area.GetPoint(RectanglePoint.LeftBottom, 1, -2), 1, 1, lineColor);
            DrawShape(area.GetPoint(RectanglePoint.RightTop, -2, 1), 1, 1, lineColor);
            DrawShape(area.GetPoint(RectanglePoint.RightBottom, -2, -2), 1, 1, lineColor);
            // Part 3: Body
            DrawShape(area.GetPoint(RectanglePoint.LeftTop, 2, 1), area.Width - 4, area.Height - 2, fillColor);
            DrawShape(area.GetPoint(RectanglePoint.LeftTop, 1, 2), 1, area.Height - 4, fillColor);
            DrawShape(area.GetPoint(RectanglePoint.RightTop, -2, 2), 1, area.Height - 4, fillColor);
            // Part 4: Speech bubble pipe
            pipe?.Draw(gameTime);
        }
        /// <summary>
        /// Position and size are cut to whole pixels by the int casts.
        /// </summary>
        private static void DrawShape(Vector2 position, float width, float height, Color color) =>
            NWGame.Instance.DrawRectangle(new Rectangle((int)position.X, (int)position.Y, (int)width, (int)height), color);
        private void EndTalking() => (Owner as Character)?.EndTalking();
        /// <summary>
        /// Pushes the text back inside the room camera's box, keeping padding and margin, plus 2
        /// extra pixels. The text box is read once, so all four checks use the box before any
        /// shift. Example: Left 5, zone Left 0 and paddingX 6 give 5 - 6 &lt; 0, so the text moves
        /// right by 5 + 6 + 2 = 13.
        /// </summary>
        private void EnsureVisible()
        {
            RectangleF textArea = text.BoundingBox;
            RectangleF gameZone = NWGame.Session!.RoomCamera.BoundingBox;
            float paddingX = GameConfig.SpeechBubbleTextPadding.X + GameConfig.SpeechBubbleMargin.X;
            float paddingY = GameConfig.SpeechBubbleTextPadding.Y + GameConfig.SpeechBubbleMargin.Y;
            if (textArea.Left - paddingX < gameZone.Left)
                text.PositionX += GameHelper.Round(Math.Abs(gameZone.Left - textArea.Left)) + paddingX + 2;
            if (textArea.Right + paddingX > gameZone.Right)
                text.PositionX -= GameHelper.Round(Math.Abs(gameZone.Right - textArea.Right)) + paddingX + 2;
            if (textArea.Top - paddingY < gameZone.Top)
                text.PositionY += GameHelper.Round(Math.Abs(gameZone.Top - textArea.Top)) + paddingY + 2;
            if (textArea.Bottom + paddingY > gameZone.Bottom)
                text.PositionY -= GameHelper.Round(Math.Abs(gameZone.Bottom - textArea.Bottom)) + paddingY + 2;
        }
        /// <summary>
        /// Width is the wider of text and label plus padding on both sides. Height is the label
        /// plus only the text typed so far, so the bubble grows in height while typing. Odd results
        /// are raised to even: text 57, label 30 and padding 4 give 65, then 66.
        /// </summary>
        private Vector2 GetBubbleSize()
        {
            var size = Vector2.Zero;
            size.X = MathHelper.Max(text.BoundingBox.Width, label.BoundingBox.Width) + GameConfig.SpeechBubbleTextPadding.X * 2;
            size.Y = label.BoundingBox.Height + text.MeasureDisplayText().Y + GameConfig.SpeechBubbleTextPadding.Y * 2;
            if (GameHelper.IsOddNumber(size.X)) size.X++;
            if (GameHelper.IsOddNumber(size.Y)) size.Y++;
            return GameHelper.Round(size);
        }
        /// <summary>
        /// Runs once per Show. It starts the fades, derives the bubble rectangle from the text's
        /// top-left corner minus padding, and sets up the pipe, the label and the close button.
        /// </summary>
        private void Layout()
        {
            ResetTextPosition();
            fadeTween.Start(TweenStyle.Linear, 0, 1, tweenDuration);
            text.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.CubicEaseIn, Color.Transparent, ColorPalette.SpeechBubbleText, tweenDuration);
            Vector2 position = text.BoundingBox.GetPoint(RectanglePoint.LeftTop, -GameConfig.SpeechBubbleTextPadding.X, -GameConfig.SpeechBubbleTextPadding.Y);
            position = GameHelper.Round(position);
            // Calculate the area of the bubble.
            bubbleArea = new RectangleF(position, GetBubbleSize());
            // Calculate the area of the bubble's shadow.
            bubbleAreaShadow = bubbleArea;
            bubbleAreaShadow.Offset(shadowOffset);
            // Calculate the bubble pipe.
            pipe = BubbleKind switch
            {
                SpeechBubbleKind.Speech => pipe = speechPipe, // Speech
                _ => thoughtPipe // Thought
            };
            if (BubbleKind == SpeechBubbleKind.Speech)
            {
                pipe = speechPipe;
                // The stretch keeps going while typing. OnUpdate stops updating the pipe while
                // typing is paused.
                pipeTween.Start(TweenStyle.Linear, Vector2.One, new Vector2(1, 1.25f), 100, -1);
                speechPipe.Tweens.ScaleTween = pipeTween;
            }
            else
            {
                pipe = thoughtPipe;
                thoughtPipe.PlayAnimation(string.Empty, false);
            }
            // The pipe starts at the anchor's X. If its box touches or passes a bubble edge, it is
            // pulled 5 pixels inward, then moved 3 more when the owner faces left.
            float pipeX = Position.X;
            pipe.PositionX = pipeX;
            RectangleF pipeArea = pipe.BoundingBox;
            if (pipeArea.Left <= bubbleArea.Left) // The pipe is out of the left border of the bubble.
                pipe.PositionX += 5;
            else if (pipeArea.Right >= bubbleArea.Right) // The pipe is out of the right border of the bubble.
                pipe.PositionX -= 5;
            if (Owner!.IsFacingLeft) pipe.PositionX += 3;
            // The pivot is the pipe's top, placed one pixel above the bubble's bottom edge so it
            // covers the border line there.
            pipe.PositionY = bubbleArea.GetPoint(RectanglePoint.Bottom, 0, -1).Y;
            // Calculate whether the pipe should be reflected horizontally.
            pipe.Effects = Owner.IsFacingRight ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            // The label size has been calculated earlier.
            LayoutLabel();
            label.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.CubicEaseIn, Color.Transparent, ColorPalette.SpeechBubbleLabel, tweenDuration);
            // Calculate the position of the close button.
            if (AwaitInput) closeButton.Position = bubbleArea.GetPoint(RectanglePoint.RightBottom, -2, -2);
        }
        /// <summary>
        /// Moves the text down to make room for the label above it, then pins the label at the
        /// text's top-left corner. Chinese and Japanese fonts use label height + 1 and no offset;
        /// other fonts use height - 1 and one pixel down. The shifts are relative, so
        /// ResetTextPosition must run just before, or the offsets add up.
        /// </summary>
        private void LayoutLabel()
        {
            if (SpriteFonts.CurrentSet == FontSet.Chinese || SpriteFonts.CurrentSet == FontSet.Japanese)
            {
                text.PositionY += label.BoundingBox.Height + 1;
                label.Position = text.BoundingBox.GetPoint(RectanglePoint.LeftTop);
            }
            else
            {
                text.PositionY += GameHelper.Round(label.BoundingBox.Height - 1);
                label.Position = GameHelper.Round(text.BoundingBox.GetPoint(RectanglePoint.LeftTop, 0, 1));
            }
        }
        /// <summary>
        /// Called on every draw. BoundingBox covers the full wrapped text while MeasureDisplayText
        /// covers only the typed part, so moving down by the difference keeps the typed text's
        /// bottom fixed and the bubble grows upward. Example: full text 30 high and typed part 10
        /// high moves the text down by 20.
        /// </summary>
        private void LayoutWhileTyping()
        {
            ResetTextPosition();
            // Fix the vertical position caused by the unwrapped text.
            text.PositionY += text.BoundingBox.Height - text.MeasureDisplayText().Y;
            Vector2 size = GetBubbleSize();
            Vector2 bubbleAreaLocation = text.BoundingBox.GetPoint(RectanglePoint.LeftTop, -GameConfig.SpeechBubbleTextPadding.X, -GameConfig.SpeechBubbleTextPadding.Y);
            bubbleArea.Location = GameHelper.Round(bubbleAreaLocation);
            bubbleArea.Size = size;
            bubbleAreaShadow.Location = bubbleArea.Location;
            bubbleAreaShadow.Size = bubbleArea.Size;
            bubbleAreaShadow.Offset(shadowOffset);
            LayoutLabel();
            // Unlike Layout, the text ends one pixel higher here.
            text.PositionY -= 1;
            pipe!.PositionY = bubbleArea.GetPoint(RectanglePoint.Bottom, 0, -1).Y;
        }
        /// <summary>
        /// Resolves a repository key to its text before searching. "!!" is checked first because it
        /// also contains "!". "!!" shakes 0.5 pixels, a single "!" shakes 0.3, each for 9 steps of
        /// 50. Text without "!" does not shake.
        /// </summary>
        private void PrepareShake(string text)
        {
            // Prepare the shaking effect of the text.
            int shakeCount = 0;
            float shakeDistance = 0;
            string textToShow = LocalizationManager.IsTextRepositoryKey(text) ? TextRepository.GetValue(text) : text;
            if (textToShow.Contains("!!"))
            {
                shakeDistance = 0.5f;
                shakeCount = 9;
            }
            else if (textToShow.Contains("!"))
            {
                shakeDistance = 0.3f;
                shakeCount = 9;
            }
            if (shakeDistance > 0)
                shakeTween.Start(TweenStyle.Linear, new Vector2(-shakeDistance), new Vector2(shakeDistance), 50, shakeCount);
        }
        /// <summary>
        /// Places the text 26 pixels above the anchor. For characters, it shifts the text by half
        /// its width plus padding less 8: to the left when the owner faces right, mirrored
        /// otherwise. Only bubbles awaiting input are kept inside the screen.
        /// </summary>
        private void ResetTextPosition()
        {
            text.Position = Position;
            text.PositionY -= 26;
            if (Owner is Character)
            {
                if (Owner!.IsFacingRight)
                    text.PositionX = text.PositionX - text.BoundingBox.Width / 2 - GameConfig.SpeechBubbleTextPadding.X + 8;
                else
                    text.PositionX = text.PositionX + text.BoundingBox.Width / 2 + GameConfig.SpeechBubbleTextPadding.X - 8;
            }
            text.Position = GameHelper.Round(text.Position);
            if (AwaitInput) EnsureVisible();
        }
        /// <summary>
        /// Typing becomes Idle once the text's typing has stopped, and pausing typing pauses the
        /// owner's talking. Idle either counts down to Hide or, when input is awaited, keeps the
        /// close button bobbing.
        /// </summary>
        private void UpdateState(GameTime gameTime)
        {
            if (State == SpeechBubbleState.Typing) // The text is growing.
            {
                if (text.TypingState == RunningState.Stopped) // The typing is finished.
                {
                    EndTalking();
                    Vector2Tween? scaleTween = speechPipe.Tweens.ScaleTween;
                    // Tweens the pipe from its present stretch back to 1 with the same style and
                    // duration. The null check covers bubbles whose speech pipe never got a tween.
                    scaleTween?.Start(scaleTween.Style, pipe!.Scale, Vector2.One, scaleTween.Duration);
                    speechPipe.Tweens.ScaleTween = scaleTween;
                    closeButton.Position = bubbleArea.GetPoint(RectanglePoint.RightBottom, -2, -2);
                    State = SpeechBubbleState.Idle;
                }
                else if (text.TypingState == RunningState.Paused) // The typing is paused.
                    EndTalking();
                else // The text is growing and is not paused.
                    BeginTalking();
            }
            else if (State == SpeechBubbleState.Idle) // The text is displayed completely.
            {
                if (autoHideCooldown > 0)
                {
                    // Milliseconds here is the millisecond part of the elapsed TimeSpan.
                    autoHideCooldown -= gameTime.ElapsedGameTime.Milliseconds;
                    if (autoHideCooldown <= 0) Hide();
                }
                else if (AwaitInput) // The speech bubble is displayed and requires the user's input to close.
                {
                    // Restarted whenever it stops, so the button keeps bobbing for as long as the
                    // bubble waits.
                    if (!closeButtonTween.IsRunning)
                    {
                        closeButton.Position = bubbleArea.GetPoint(RectanglePoint.RightBottom, -2, -2);
                        closeButtonTween.Start(TweenStyle.QuadraticEaseIn, closeButton.Position.Y, closeButton.Position.Y - 0.5f, 66, 4);
                        closeButton.Tweens.PositionYTween = closeButtonTween;
                    }
                }
            }
        }
        /// <summary>
        /// Uses two batches: point sampling for the pixel-drawn bubble and button, linear sampling
        /// for label and text. The shake offset is added before each text draw and removed after
        /// it.
        /// </summary>
        protected override void OnDraw(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.Room, SamplerState.PointClamp);
            DrawBubble(gameTime);
            if (State == SpeechBubbleState.Idle && AwaitInput && IsButtonVisible) closeButton.Draw(gameTime);
            SpriteBatchHelper.End();
            SpriteBatchHelper.Begin(SpriteBatchCamera.Room, SamplerState.LinearClamp);
            if (shakeTween.IsRunning) label.Position += shakeTween.CurrentValue;
            label.Draw(gameTime);
            if (shakeTween.IsRunning) label.Position -= shakeTween.CurrentValue;
            if (shakeTween.IsRunning) text.Position += shakeTween.CurrentValue;
            text.Draw(gameTime);
            if (shakeTween.IsRunning) text.Position -= shakeTween.CurrentValue;
            SpriteBatchHelper.End();
        }
        protected override void OnUpdate(GameTime gameTime)
        {
            UpdateState(gameTime);
            shakeTween.Update(gameTime);
            text.Update(gameTime);
            // While typing is paused, the pipe is not updated, which freezes its stretch or
            // animation.
            if (text.TypingState != RunningState.Paused) pipe!.Update(gameTime);
            closeButton.Update(gameTime);
            fadeTween.Update(gameTime);
            label.Update(gameTime);
        }
        #region Properties
        /// <summary>
        /// True when Show got a duration of zero or less. A positive duration counts down and then
        /// hides the bubble.
        /// </summary>
        public bool AwaitInput => autoHideCooldown <= 0;
        public SpeechBubbleKind BubbleKind { get; private set; } = SpeechBubbleKind.Speech;
        public override bool CanDraw => State != SpeechBubbleState.Hidden;
        public override bool CanUpdate => State != SpeechBubbleState.Hidden;
        #endregion
        /// <summary>
        /// onHide runs while State still holds its old value, so Show called from the callback
        /// returns early.
        /// </summary>
        public void Hide()
        {
            text.Text = null;
            shakeTween.Stop();
            closeButtonTween.Stop();
            onHide?.Invoke();
            State = SpeechBubbleState.Hidden;
        }
        public InteractiveThing? Owner { get; private set; }
        public Vector2 Position { get; private set; }
        public void Show(InteractiveThing owner, string text, SpeechBubbleKind bubbleKind, SoundCueInstance? sound, int duration) => Show(owner, text, bubbleKind, sound, duration, onHide: null);
        /// <summary>
        /// Does nothing while shown or for blank text. Chinese and Japanese get 2.8 times larger
        /// scales and line spacing 20; other fonts use 60. A null owner throws only after these are
        /// set. Text, kind, owner and position must be set before Layout, and typing and the Typing
        /// state come last.
        /// </summary>
        public void Show(InteractiveThing owner, string text, SpeechBubbleKind bubbleKind, SoundCueInstance? sound, int duration, Action? onHide)
        {
            if (State != SpeechBubbleState.Hidden || string.IsNullOrWhiteSpace(text))
                return;
            Vector2 labelScale = ScaleInfo.SpeechBubbleLabel, scale = ScaleInfo.SpeechBubbleText;
            if (SpriteFonts.CurrentSet == FontSet.Chinese || SpriteFonts.CurrentSet == FontSet.Japanese)
            {
                labelScale *= 2.8f;
                scale *= 2.8f;
                this.text.LineSpacing = 20;
            }
            else this.text.LineSpacing = 60;
            label.Scale = labelScale;
            this.text.Scale = scale;
            Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            this.text.Text = text;
            BubbleKind = bubbleKind;
            autoHideCooldown = duration;
            Position = owner.GetSpeechBubblePosition();
            label.Text = TextRepository.GetValue(owner.GetCurrentDisplayName());
            if (!string.IsNullOrWhiteSpace(label.Text))
                label.Text = LocalizationHelper.EncodeSpeechBubbleTitle(label.Text);
            this.onHide = onHide;
            Layout();
            PrepareShake(text);
            this.text.StartTyping(sound);
            State = SpeechBubbleState.Typing;
        }
        public void StopTyping()
        {
            text.StopTyping();
            EndTalking();
        }
        public SpeechBubbleState State { get; private set; } = SpeechBubbleState.Hidden;
        /// <summary>
        /// Null after Hide.
        /// </summary>
        public string Text => text.Text;
    }
}
