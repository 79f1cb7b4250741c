/*
 * A decorative fish that keeps swimming across its "Water" walk area at randomly changing speeds.
 * A script can make it laugh, which shows a water bubble and a "HaHa" text animated by tweens.
 * Laugh sets up the tweens and anchors them at the fish's front side. Update moves the fish and
 * advances the bubble and the text. Draw shows them only while their animations are active. The
 * fish can laugh only inside a fixed rectangle and only once the previous bubble fade has
 * finished.
 */
using Microsoft.Xna.Framework;
using System;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.NPCs.Animals {
    [TinyEntity]
    public sealed class LagoonFish : Thing25D {
        /// <summary>
        /// The rectangle starts at (95, 95) and is 160 wide and 60 high. Laugh is accepted only
        /// while the fish's position lies inside it.
        /// </summary>
        private static readonly RectangleF safeLaughArea = new RectangleF(95, 95, 160, 60);

        /// <summary>
        /// The bubble animation's total duration is cached so the bubble's fade-out lasts exactly
        /// as long as its frames.
        /// </summary>
        private readonly int bubbleAnimationDuration;
        private readonly AnimatedSprite bubble = new AnimatedSprite {
            Atlas = NWGame.EnvironmentAtlas,
            PivotOrigin = RectanglePoint.Bottom
        };
        private readonly ColorTween bubbleColorTween = new ColorTween();
        private readonly ColorTween colorTween = new ColorTween();
        private readonly TextSprite laughText = new TextSprite(SpriteFonts.Outlined) {
            PivotOrigin = RectanglePoint.Bottom,
            Text = "Commons.HaHa"
        };
        private readonly FloatTween positionXTween = new FloatTween();
        private readonly FloatTween positionYTween = new FloatTween();
        private readonly Vector2Tween scaleTween = new Vector2Tween();

        public LagoonFish(string name) : base(name) {
            Atlas = NWGame.EnvironmentAtlas;

            AllowFastSpeed = true;
            IgnoreWalkArea = false;
            Scale = new Vector2(0.5f);
            Speed = 4;
            // The body's opacity tweens between 30% and 20% white over a random span of 6000 to
            // 15000. -1 is passed as the repeat argument.
            Tweens.ColorTween = ColorTween.StartNew(TweenStyle.CubicEaseInOut, Color.White * 0.3f, Color.White * 0.2f, GameHelper.RandomNext(6000, 15000), -1);
            WalkAreaName = "Water";

            string imagePath = BaseName;

            // The frames run 01 to 04 and back to 01, with frame 04 held twice as long (600
            // instead of 300).
            SpriteAnimation animation = Animations.Add(string.Empty);
            animation.Frames.Add(imagePath + "01", 300);
            animation.Frames.Add(imagePath + "02", 300);
            animation.Frames.Add(imagePath + "03", 300);
            animation.Frames.Add(imagePath + "04", 600);
            animation.Frames.Add(imagePath + "03", 300);
            animation.Frames.Add(imagePath + "02", 300);
            animation.Frames.Add(imagePath + "01", 300);

            imagePath = "WaterBubble";
            // The bubble has eight frames of 150 each. It is stopped right away so it does not
            // play until the first laugh.
            bubble.Animations.Add(string.Empty).Frames.AddSequence(imagePath, 150, 1, 8, "00");
            bubble.StopAnimation();
            bubbleAnimationDuration = bubble.CurrentAnimation.Duration;
        }

        public bool IsWithinLaughArea => safeLaughArea.Contains(Position);

        [TinyMethod(CodingContext.Execution)]
        public bool Laugh() {
            // A running bubble fade means a laugh is still in progress, so a new laugh is
            // rejected.
            if (bubbleColorTween.IsRunning || !IsWithinLaughArea) {
                return false;
            }

            RectangleF boundingBox = BoundingBox;
            // The text and the bubble sit at the front edge of the bounding box: its left side
            // when facing left, its right side otherwise. The text is raised 8 units above that
            // point.
            Vector2 center = boundingBox.GetPoint(IsFacingLeft ? RectanglePoint.Left : RectanglePoint.Right);
            laughText.Position = center - new Vector2(0, 8);

            colorTween.Start(TweenStyle.Linear, Color.Transparent, ColorPalette.FishLaugh, 200);
            scaleTween.Start(TweenStyle.QuadraticEaseIn, Vector2.Zero, ScaleInfo.GetTextScale(TextSize.Medium), 300);
            positionYTween.Start(TweenStyle.QuadraticEaseIn, laughText.PositionY, laughText.PositionY - 4, 200);
            // The text shifts 1 unit left over 100, with 12 passed as the repeat argument, while
            // the other tweens fade it in, scale it up from zero and lift it 4 units.
            positionXTween.Start(TweenStyle.Linear, laughText.PositionX, laughText.PositionX - 1, 100, 12);

            // The tweens are fields that are reused, so each laugh restarts the same instances on
            // the text and the bubble.
            laughText.Tweens.PositionXTween = positionXTween;
            laughText.Tweens.PositionYTween = positionYTween;
            laughText.Tweens.ColorTween = colorTween;
            laughText.Tweens.ScaleTween = scaleTween;

            bubble.Position = center;
            bubble.PlayAnimation(string.Empty, false);
            bubbleColorTween.Start(TweenStyle.CubicEaseIn, Color.White * 0.15f, Color.Transparent, bubbleAnimationDuration);
            bubble.Tweens.ColorTween = bubbleColorTween;

            SoundHelper.Play(SoundCueName.WaterBubble);
            SoundHelper.Play(SoundCueName.HaHa);

            return true;
        }

        protected override void OnDraw(GameTime gameTime) {
            base.OnDraw(gameTime);

            // The bubble is drawn only until its single, non-looping playthrough completes.
            if (!bubble.CurrentAnimation.IsCompleted) {
                bubble.Draw(gameTime);
            }

            // The text has no X tween until the first Laugh call, so it is never drawn before the
            // fish has laughed.
            if (laughText.Tweens.HasPositionXTween) {
                laughText.Draw(gameTime);
            }
        }

        protected override void OnLoadContent() {
            base.OnLoadContent();

            if (WalkArea != null) {
                // Each fish starts at a random walkable point with a random facing. Without a walk
                // area, it keeps its given position.
                Position = WalkArea.RandomWalkablePoint(this);

                if (DiceBag.Dice10.Roll() < 6) {
                    FaceLeft();
                }
                else {
                    FaceRight();
                }
            }
        }

        protected override void OnUpdate(GameTime gameTime) {
            base.OnUpdate(gameTime);

            // A new leg starts only once the previous waypoint has been reached, with a fresh
            // random speed for each leg.
            if (!IsMovingToWaypoint && WalkArea != null) {
                ShuffleSpeed();

                Vector2 destination = WalkArea.RandomWalkablePoint(this);
                // X is pushed to ±1000, far outside the area, so each leg is a long horizontal
                // swim that the walk area cuts short.
                destination.X = PositionX < destination.Y ? 1000 : -1000;
                // The leg's vertical change is limited to 20 units from the current Y.
                if (Math.Abs(destination.Y - PositionY) > 20) {
                    destination.Y = PositionY + (PositionY < destination.Y ? -20 : 20);
                }

                MoveTo(destination);
            }

            bubble.Update(gameTime);
            laughText.Update(gameTime);
        }

        private void ShuffleSpeed() {
            // On each leg the fast speed is picked from 4 to 20, and the speed tween duration from
            // 500 to 1500.
            FastSpeed = GameHelper.RandomNext(4, 20);
            SpeedTweenDuration = GameHelper.RandomNext(500, 1500);
        }
    }
}
