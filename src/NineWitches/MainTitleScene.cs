/*
 * Runs the main title screen: a layered backdrop of sprites with looping tweens, an animated
 * submarine, a UFO that flies in and out at random intervals, drifting dust, version text, help
 * text and the main menu. OnLoadContent reloads the save slots and starts the transition, a looped
 * ambient sound, the particles and the UFO timer. OnUpdate advances every element, and OnDraw
 * renders them back to front across separate sprite batches. Input goes only to the menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using NineWitches.UI;
using SylaTo;
using TinyEngine;

namespace NineWitches
{
    public sealed class MainTitleScene : Scene
    {
        private readonly ImageSprite background;
        private readonly ImageSprite beam = new ImageSprite(NWGame.MenuAtlas.Beam) { PivotOrigin = RectanglePoint.Top, Position = new Vector2(220, 27) };
        private readonly ImageSprite cratesShadow = new ImageSprite(NWGame.MenuAtlas.CratesShadow) { PivotOrigin = RectanglePoint.Bottom, Position = new Vector2(89, 171) };
        private readonly DustParticles dustParticles = new DustParticles();
        private readonly ImageSprite largeCrate = new ImageSprite(NWGame.MenuAtlas.LargeCrate) { PivotOrigin = RectanglePoint.LeftBottom, Position = new Vector2(59, 161) };
        private readonly UIMenu menu;
        private readonly UIMenuHelp menuHelp = new UIMenuHelp();
        private readonly ImageSprite moonLight = new ImageSprite(NWGame.MenuAtlas.Moonlight) { PivotOrigin = RectanglePoint.Middle, Position = new Vector2(214, 33) };
        private readonly ImageSprite smallCrate = new ImageSprite(NWGame.MenuAtlas.SmallCrate) { PivotOrigin = RectanglePoint.LeftBottom, Position = new Vector2(100, 158) };
        private readonly TinyTimer songTimer = new TinyTimer();
        private readonly AnimatedSprite submarine = new AnimatedSprite() { Atlas = NWGame.MenuAtlas, Position = new Vector2(174, 126) };
        private readonly AnimatedSprite ufo = new AnimatedSprite() { Atlas = NWGame.MenuAtlas, PivotOrigin = RectanglePoint.Middle };
        private readonly TinyTimer ufoShowTimer = new TinyTimer();
        /// <summary>
        /// NextUFOStep runs these in order; ufoStepIndex is -1 while waiting on ufoShowTimer, 0
        /// during the fly-in and 1 during the fly-out.
        /// </summary>
        private readonly Action[] ufoSteps;
        private int ufoStepIndex;
        /// <summary>
        /// Not readonly because OnInvalidate replaces it with a newly built text sprite.
        /// </summary>
        private TextSprite version = MenuUtils.CreateVersionInfoText(RectanglePoint.RightTop);
        private readonly ImageSprite waterReflection = new ImageSprite(NWGame.MenuAtlas.WaterReflection) { PivotOrigin = RectanglePoint.Top, Position = new Vector2(225, 146) };

        internal MainTitleScene()
            : base(SceneSettings.Background | SceneSettings.Menu)
        {
            menu = new UIMenu(this, MenuStyle.Main);
            background = new ImageSprite(NWGame.MenuAtlas.Background);

            // The moonlight pulses between 10% and 7% of white; the water reflection and the beam
            // pulse the same way within their own ranges.
            moonLight.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.White * 0.1f, Color.White * 0.07f, 70, -1);
            waterReflection.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.White, Color.White * 0.95f, 70, -1);
            beam.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.White, Color.White * 0.6f, 80, -1);

            // The crates bob by half a pixel at different rates, while the shadow's vertical scale
            // eases between 1.01 and 1.
            largeCrate.Tweens.PositionYTween = FloatTween.StartNew(TweenStyle.Linear, 161, 161.5f, 800, -1);
            smallCrate.Tweens.PositionYTween = FloatTween.StartNew(TweenStyle.Linear, 158, 158.5f, 1500, -1);
            cratesShadow.Tweens.ScaleTween = Vector2Tween.StartNew(TweenStyle.CubicEaseInOut, new Vector2(1, 1.01f), new Vector2(1), 2000, - 1);

			submarine.Animations.Add("").Frames.AddSequence("Sub", 1000, 1, 2, "00");

            ScreenTransition = new FadeTransition();

            // The UFO cycles through four frames and holds the last one twice as long.
            var sprite = ufo.Animations.Add("");
            sprite.Frames.Add("UFO01", 100);
            sprite.Frames.Add("UFO02", 100);
            sprite.Frames.Add("UFO03", 100);
            sprite.Frames.Add("UFO04", 200);

            ufoSteps = new Action[] { UFOIn, UFOOut };

			// A constant one-pixel vertical hover; the fly-in and fly-out steps only replace the X
			// tween.
			ufo.Tweens.PositionYTween = ufo.Tweens.PositionYTween = FloatTween.StartNew(TweenStyle.Linear, 70, 69, 300, -1);
        }

        private void ActiveUserChangedEventHandler(object sender, EventArgs e)
        {
            // Do nothing.
        }

        /// <summary>
        /// Trace: ResetUFOTimer sets -1, and the timer calls this, giving 0 and UFOIn. When that X
        /// tween ends, OnUpdate calls it again, giving 1 and UFOOut. The next call reaches 2, equal
        /// to the step count, and rearms the timer instead of indexing past the array.
        /// </summary>
        private void NextUFOStep()
        {
            ufoStepIndex++;

            if (ufoStepIndex == ufoSteps.Length)
            {
                ResetUFOTimer();
                return;
            }

            ufoSteps[ufoStepIndex]();
        }

        private void PlayBackgroundSong()
        {
            SoundEngine.PlaySong(SongName.Sundae.ToString(), true);
        }

        private void UFOIn()
        {
			// Enters from x 350 and settles at a random x between 140 and 200.
			ufo.Tweens.PositionXTween = FloatTween.StartNew(TweenStyle.CubicEaseOut, 350, GameHelper.RandomNext(140, 200), 3000);
        }

        private void UFOOut()
        {
			// Starts from wherever the UFO currently is and leaves toward x 400.
			ufo.Tweens.PositionXTween = FloatTween.StartNew(TweenStyle.CubicEaseIn, ufo.PositionX, 400, 2000);
        }

        private void ResetUFOTimer()
        {
            ufoStepIndex = -1;
            // Waits a random 15000 to 40000 before the next fly-in.
            ufoShowTimer.Start(GameHelper.RandomNext(15000, 40000), NextUFOStep);
        }

        protected override void OnActivate()
        {
            // Music that is already playing is left alone; otherwise the song starts after a 2000
            // delay.
            if (SoundEngine.MusicState != MediaState.Playing)
                songTimer.Start(2000, PlayBackgroundSong);

            base.OnActivate();
        }

        protected override void OnDraw(GameTime gameTime)
        {
            // Background
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);

            // Drawn back to front, so the UFO sits behind the moonlight glow and the shadow over
            // the crates.
            background.Draw(gameTime);
            beam.Draw(gameTime);
            ufo.Draw(gameTime);
            moonLight.Draw(gameTime);
            waterReflection.Draw(gameTime);
            submarine.Draw(gameTime);
            largeCrate.Draw(gameTime);
            smallCrate.Draw(gameTime);
            cratesShadow.Draw(gameTime);

            SpriteBatchHelper.End();

            // Version info
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp, (BlendState)null);

            version.Draw(gameTime);

            SpriteBatchHelper.End();

            // Help and menu are drawn between the batches opened here, and the dust comes last so
            // it lies over the menu.
            menuHelp.Draw(gameTime);
            menu.Draw(gameTime);

            // Particles
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);

            dustParticles.Draw(gameTime);

            SpriteBatchHelper.End();
        }

        protected override void OnDrawScreenTransition(GameTime gameTime)
        {
            base.OnDrawScreenTransition(gameTime);

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);

            // Drawn after the base transition, in its own point-sampled UI batch.
            ScreenTransition.Draw(gameTime);

            SpriteBatchHelper.End();
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            return menu.HandleInput(gameTime);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The scene is sized to the base game resolution.
            Width = GameConfig.BaseWidth;
            Height = GameConfig.BaseHeight;
        }

        protected override void OnInvalidate()
        {
            menu.Invalidate();
            menuHelp.Invalidate();
            version = MenuUtils.CreateVersionInfoText(RectanglePoint.RightTop);

            base.OnInvalidate();
        }

        protected override void OnLoadContent()
        {
            SaveSlotsScene.InvalidateSlots();
            SaveSlotsScene.ReloadAllSlots();

            GameSession.LocalizableCommandSource = LocalizableCommandSource.TextRepository;

            ScreenTransition.Start(TransitionMode.In, 0);
            ScreenTransition.Start(TransitionMode.Out, 1000, TransitionAudioBehaviors.FadeSounds);

            var sci = NWGame.GetMenuSoundInstance(MenuSoundName.Maschinen);

            if (sci != null)
            {
                // The ambient loop is kept at 3% volume and panned to the right; it is skipped if
                // no instance is returned.
                sci.Pan = .7f;
                sci.Volume = .03f;
                sci.IsLooped = true;
                sci.Play();
            }

            menu.Prepare();

            dustParticles.Start();

			// Parked far off-screen so it stays hidden until the first fly-in sets its x, while
			// the Y hover tween keeps running.
			ufo.Position = new Vector2(1000, 1000);
            ResetUFOTimer();

            // Subscribed here and removed in OnUnloadContent, so each load and unload pair stays
            // balanced.
            NWGame.ActiveUserChanged += ActiveUserChangedEventHandler;
            Invalidate();
        }

        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();
            NWGame.ActiveUserChanged -= ActiveUserChangedEventHandler;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            menuHelp.Update(gameTime);
            menu.Update(gameTime);

            background.Update(gameTime);
            submarine.Update(gameTime);
            moonLight.Update(gameTime);
            waterReflection.Update(gameTime);
            beam.Update(gameTime);
            largeCrate.Update(gameTime);
            smallCrate.Update(gameTime);
            cratesShadow.Update(gameTime);

            dustParticles.Update(gameTime);
            songTimer.Update(gameTime);

			ufo.Update(gameTime);

            // While waiting, only the show timer runs; during a flight the next step fires as soon
            // as the UFO no longer has an X tween.
            if (ufoStepIndex == -1)
            {
                ufoShowTimer.Update(gameTime);
                return;
            }

			if (!ufo.Tweens.HasPositionXTween)
				NextUFOStep();
        }
    }
}
