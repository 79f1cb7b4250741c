/*
 * Draws and animates a night-sky backdrop: a sky image, twinkling small and big stars, a moon with
 * a dark moon beside it, and flocks of birds sent across at random intervals. Every element is
 * placed at fixed base coordinates plus the room camera offset on each draw, so the backdrop stays
 * fixed to the view. Update drives a timer whose callback, SendBirds, gives birds an X flight
 * tween, and drawing then shows only birds that have such a tween. The dark moon's fades are
 * forwarded from FadeInDarkMoon and FadeOutDarkMoon.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;


namespace NineWitches.Environment
{
    /// <summary>
    /// Represents the sky.
    /// </summary>
    public class Sky : GameObject
    {
        private const int MaxBirds = 4;
        /// <summary>
        /// Indexed by the session's curse state cast to int, so that state must be 0 to 3. Index 0
        /// puts the dark moon far off-screen, and indices 1 to 3 step its X from 106 down to 94,
        /// toward the moon at 93.
        /// </summary>
        private static readonly Vector2[] DarkMoonPositions = { new Vector2(-1000, -1000), new Vector2(106, 23), new Vector2(102, 23), new Vector2(94, 23) };
        private static readonly Vector2 MoonPosition = new Vector2(93, 23);

        #region Read-only fields

        private readonly Vector2[] bigStarPositions =
        {
            new Vector2(42, 12), new Vector2(230, 8), new Vector2(300, 15)
        };
        /// <summary>
        /// Birds and smallBirds are parallel pools of MaxBirds sprites; SendBirds uses the same
        /// index in both and picks one sprite per slot.
        /// </summary>
        private readonly AnimatedSprite[] birds = new AnimatedSprite[MaxBirds];
        private readonly TinyTimer birdsTimer = new TinyTimer();
        private readonly ImageSprite[] bigStars = new ImageSprite[3];
        private readonly DarkMoon darkMoon = new DarkMoon();

        private readonly ImageSprite moon = new ImageSprite(NWGame.EnvironmentAtlas.Moon) { PivotOrigin = RectanglePoint.Middle };
        private readonly AnimatedSprite[] smallBirds = new AnimatedSprite[MaxBirds];
        private readonly Vector2[] smallStarPositions =
        {
            new Vector2(135, 10), new Vector2(26, 19), new Vector2(275, 8)
        };
        private readonly ImageSprite[] smallStars = new ImageSprite[3];
        private readonly ImageSprite sky = new ImageSprite(NWGame.EnvironmentAtlas.Sky);

        #endregion

        #region Constructors

        public Sky()
        {
            CreateBirds();
            CreateStars();
        }

        #endregion

        #region Methods

        #region Private methods

        // Creates birds (small and normal sized)
        private void CreateBirds()
        {
            for (int i = 0; i < smallBirds.Length; i++)
            {
                smallBirds[i] = new AnimatedSprite { Atlas = NWGame.EnvironmentAtlas };
                SpriteAnimation animation = smallBirds[i].Animations.Add("Default");
                // Each frame gets its own random duration in the 70 to 110 range, so the birds do
                // not flap in step.
                animation.Frames.Add("SmallBird01", GameHelper.RandomNext(70, 110));
                animation.Frames.Add("SmallBird02", GameHelper.RandomNext(70, 110));
                smallBirds[i].PlayAnimation("Default");
            }
            for (int i = 0; i < birds.Length; i++)
            {
                birds[i] = new AnimatedSprite { Atlas = NWGame.EnvironmentAtlas };
                SpriteAnimation animation = birds[i].Animations.Add("Default");
                animation.Frames.Add("Bird01", GameHelper.RandomNext(70, 110));
                animation.Frames.Add("Bird02", GameHelper.RandomNext(70, 110));
                birds[i].PlayAnimation("Default");
            }
        }

        // Creates stars (small and big sized) with a color tween
        private void CreateStars()
        {
            for (int i = 0; i < smallStars.Length; i++)
            {
                smallStars[i] = new ImageSprite(NWGame.EnvironmentAtlas.StarSmall);
                // Pulses each star between full white and 70 percent white, with a per-star random
                // duration so the stars twinkle out of step; big stars use a wider 100 to 300
                // range.
                smallStars[i].Tweens.ColorTween = ColorTween.StartNew(TweenStyle.QuadraticEaseInOut, Color.White, Color.White * 0.7F, GameHelper.RandomNext(100, 200), -1);
            }
            for (int i = 0; i < bigStars.Length; i++)
            {
                bigStars[i] = new ImageSprite(NWGame.EnvironmentAtlas.StarBig);
                bigStars[i].Tweens.ColorTween = ColorTween.StartNew(TweenStyle.QuadraticEaseInOut, Color.White, Color.White * 0.7F, GameHelper.RandomNext(100, 300), -1);
            }
        }

        /// <summary>
        /// Draws the birds in the sky.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        private void DrawBirds(GameTime gameTime)
        {
            // Draws small birds
            for (int i = 0; i < smallBirds.Length; i++)
            {
                AnimatedSprite bird = smallBirds[i];
                // A bird gets a PositionXTween only from SendBirds, so birds that were never sent
                // are skipped here.
                if (bird.Tweens.PositionXTween != null)
                {
                    // Shifts the tween-driven position by the room camera offset before drawing,
                    // matching how the sky and stars are placed.
                    bird.Position += NWGame.Session.RoomCamera.Offset;
                    bird.Draw(gameTime);
                }
            }
            // Draws big birds
            for (int i = 0; i < birds.Length; i++)
            {
                AnimatedSprite bird = birds[i];
                if (bird.Tweens.PositionXTween != null)
                {
                    bird.Position += NWGame.Session.RoomCamera.Offset;
                    bird.Draw(gameTime);
                }
            }
        }

        /// <summary>
        /// Draws the sky.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        private void DrawSky(GameTime gameTime)
        {
            // Draws sky
            sky.Position = NWGame.Session.RoomCamera.Offset;
            sky.Draw(gameTime);
            // Draws small stars
            for (int i = 0; i < smallStars.Length; i++)
            {
                smallStars[i].Position = smallStarPositions[i] + NWGame.Session.RoomCamera.Offset;
                smallStars[i].Draw(gameTime);
            }
            // Draws big stars
            for (int i = 0; i < bigStars.Length; i++)
            {
                bigStars[i].Position = bigStarPositions[i] + NWGame.Session.RoomCamera.Offset;
                bigStars[i].Draw(gameTime);
            }
            // Draws moon
            if (!HideMoons)
            {
                // Both moons are governed by HideMoons, and the dark moon's position is refreshed
                // only here, while it is being drawn.
                moon.Position = MoonPosition + NWGame.Session.RoomCamera.Offset;
                moon.Draw(gameTime);
                // Draws dark moon
                darkMoon.Position = DarkMoonPositions[(int)NWGame.Session.CurseState] + NWGame.Session.RoomCamera.Offset;
                darkMoon.Draw(gameTime);
            }
        }

        /// <summary>
        /// Sends the birds across the sky.
        /// </summary>
        private void SendBirds()
        {
            // A roll of 5 or less sends the flock left to right, from X -10 to 330. Otherwise it
            // flies from 330 to -10, and the sprites are flipped horizontally.
            bool left = DiceBag.Dice10.Roll() <= 5;
            int totalBirds = GameHelper.RandomNext(1, MaxBirds);
            for (int i = 0; i < totalBirds; i++)
            {
                int from = left ? -10 : 330;
                int to = left ? 330 : -10;
                // Each slot i chooses the small or big bird at the same index by another roll, so
                // one flock can mix sizes.
                AnimatedSprite bird = DiceBag.Dice10.Roll() <= 5 ? smallBirds[i] : birds[i];
                var xTween = new FloatTween();
                xTween.Start(TweenStyle.Linear, from, to, GameHelper.RandomNext(4000, 7000));
                bird.Tweens.PositionXTween = xTween;
                // Y is set before the bobbing tween is built, so that tween starts at the chosen
                // height and moves up by 1 to 2 units.
                bird.PositionY = GameHelper.RandomNext(10, 30);
                var yTween = new FloatTween();
                yTween.Start(TweenStyle.Linear, bird.PositionY, bird.PositionY - GameHelper.RandomNext(1, 2), GameHelper.RandomNext(100, 300), -1);
                bird.Tweens.PositionYTween = yTween;
                bird.Effects = left ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            }
            // The far-birds sound plays once per flock, not once per bird.
            SoundHelper.Play(SoundCueName.FarBirds);
        }

        private void UpdateBirds(GameTime gameTime)
        {
            for (int i = 0; i < smallBirds.Length; i++)
                smallBirds[i].Update(gameTime);
            for (int i = 0; i < birds.Length; i++)
                birds[i].Update(gameTime);
        }

        /// <summary>
        /// Arming and advancing the timer are exclusive per call: a stopped timer is only started,
        /// with a random 25000 to 90000 delay and SendBirds as its callback, and it advances from
        /// the next tick on.
        /// </summary>
        private void UpdateClearSky(GameTime gameTime)
        {
            // If the Birds timer isn't triggered, launch it
            if (birdsTimer.State == RunningState.Stopped) birdsTimer.Start(GameHelper.RandomNext(25000, 90000), SendBirds);
            else birdsTimer.Update(gameTime);

            // Moons, stars and birds are updated every tick even while HideMoons hides the moons,
            // so their tweens keep running.
            moon.Update(gameTime);
            darkMoon.Update(gameTime);
            for (int i = 0; i < smallStars.Length; i++) smallStars[i].Update(gameTime);
            for (int i = 0; i < bigStars.Length; i++) bigStars[i].Update(gameTime);

            // Update the birds
            UpdateBirds(gameTime);
        }

        #endregion

        #region Protected methods

        // Overrides
        protected override void OnDraw(GameTime gameTime)
        {
            // The sky and stars are drawn first, so the birds appear in front of them.
            DrawSky(gameTime);
            DrawBirds(gameTime);
        }

        // Overrides
        protected override void OnUpdate(GameTime gameTime)
        {
            // UpdateClearSky also runs the birds timer.
            UpdateClearSky(gameTime);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Fades the dark moon in.
        /// </summary>
        public void FadeInDarkMoon()
        {
            darkMoon.FadeIn();
        }

        /// <summary>
        /// Fades the dark moon out.
        /// </summary>
        public void FadeOutDarkMoon()
        {
            darkMoon.FadeOut();
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the moons of the sky (dark and white moon) should be hidden.
        /// </summary>
        public bool HideMoons { get; set; }

        #endregion
    }
}
