/*
 * Pause menu that, while loaded, pauses all sounds and resets the master volumes, then resumes the
 * sounds and restores the saved volumes when it unloads. Drawing, input and updates are handed to
 * a pause-style UIMenu and its help bar.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;
using NineWitches.UI;
using SylaTo;

namespace NineWitches
{
    /// <summary>
    /// Represents the pause menu.
    /// </summary>
    public sealed class PauseMenuScene : Scene
    {
        /// <summary>
        /// These hold the volumes in effect when the menu loaded, and they are written back on
        /// unload.
        /// </summary>
        private float previousFXVolume;
        private float previousMusicVolume;
        private readonly UIMenu menu;
        private readonly UIMenuHelp menuHelp = new UIMenuHelp();
        private TextSprite version;

        public PauseMenuScene()
            : base(SceneSettings.Background | SceneSettings.Menu | SceneSettings.PauseMusic)
        {
            menu = new UIMenu(this, MenuStyle.Pause);
        }

        protected override void OnDraw(GameTime gameTime)
        {
            menu.Draw(gameTime);
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            version.Draw(gameTime);
            SpriteBatchHelper.End();

            menuHelp.Draw(gameTime);
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            return menu.HandleInput(gameTime);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The scene is sized to the base resolution each time it initializes.
            Width = GameConfig.BaseWidth;
            Height = GameConfig.BaseHeight;
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            previousFXVolume = SoundEngine.SoundMasterVolume;
            previousMusicVolume = SoundEngine.MusicMasterVolume;
            // The volumes are read before this reset; otherwise the restore on unload would write
            // back the reset values.
            SoundEngine.ResetMasterVolumes();

            // The version text is built on the first load only and reused on later loads.
            if (version == null)
            {
                version = MenuUtils.CreateVersionInfoText(RectanglePoint.RightTop);
            }
            
            SoundEngine.PauseAll();
            menu.Prepare();
        }

        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();
            SoundEngine.ResumeAll();
            SoundEngine.SoundMasterVolume = previousFXVolume;
            SoundEngine.MusicMasterVolume = previousMusicVolume;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            menu.Update(gameTime);
            menuHelp.Update(gameTime);
        }

        public override bool HasAudioControl
        {
            get { return true; }
        }
    }
}
