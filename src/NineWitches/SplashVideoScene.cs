/*
 * Plays one video from content as a splash screen, stretching each frame to the base resolution.
 * It moves to the next scene as soon as the player is no longer in the Playing state. Playback
 * starts in OnLoadContent, and the played flag lets GoToNextScene fire only once. The player,
 * video and last texture are disposed both when content unloads and through Dispose.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TinyEngine;
namespace NineWitches
{
    /// <summary>
    /// Represents a splash scene with a single video.
    /// </summary>
    public sealed class SplashVideoScene : SplashScene, IDisposable
    {
        private bool played;
        private Video video;
        private Texture2D texture;
        /// <summary>
        /// Playback volume is 0.30 of full.
        /// </summary>
        private readonly VideoPlayer videoPlayer = new VideoPlayer()
        {
            Volume = .30f,
        };

        public SplashVideoScene(string videoName)
        {
            // Null, empty and whitespace-only names are rejected.
            if (string.IsNullOrWhiteSpace(videoName))
            {
                throw new ArgumentException("Invalid asset name.");
            }
            VideoName = videoName;
        }

        /// <summary>
        /// Gets the name of the video in the Content/Videos folder.
        /// </summary>
        public string VideoName { get; private set; }

        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);
            // Any state other than Playing, including paused or stopped, triggers the move to the
            // next scene.
            if (videoPlayer.State == MediaState.Playing)
            {
                try
                {
                    // If GetTexture throws, the exception is swallowed and the previously fetched
                    // texture, if any, is drawn instead.
                    texture = videoPlayer.GetTexture();
                }
                catch
                {
                }
                if (texture != null)
                {
                    SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
                    // The frame is stretched to BaseWidth by BaseHeight at the origin; the white
                    // tint leaves its colors unchanged.
                    TinyGame.Instance.SpriteBatch.Draw(texture, new Rectangle(0, 0, GameConfig.BaseWidth, GameConfig.BaseHeight), Color.White);
                    SpriteBatchHelper.End();
                }
            }
            else if (!played)
            {
                played = true;
                GoToNextScene();
            }
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // The asset path is built from VideoName by PathInfo.EncodeVideoPath.
            video = TinyGame.Instance.Content.Load<Video>(PathInfo.EncodeVideoPath(VideoName));
            videoPlayer.Play(video);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();
            videoPlayer?.Dispose();
            video?.Dispose();
            texture?.Dispose();
        }

        public void Dispose()
        {
            texture?.Dispose();
            video?.Dispose();
            videoPlayer?.Dispose();
        }
    }
}
