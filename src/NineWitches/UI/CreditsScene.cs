/*
 * On load, starts a looping song and shows the closing credits text. When the credits stop being
 * visible, it starts a 2500 transition that fades the music and pops this scene at the end. The
 * song is stopped when content unloads.
 */
using System;
using Microsoft.Xna.Framework;

namespace NineWitches.UI
{
	/// <summary>
	/// Shows the end credits.
	/// </summary>
	public sealed class CreditsScene : MenuScreenScene
	{
		private ClosingCredits credits;
		/// <summary>
		/// This flag guards against starting the exit transition more than once, since Update keeps
		/// running during the transition.
		/// </summary>
		private bool exiting;

		public CreditsScene()
		{
		}

		protected override void OnDraw(GameTime gameTime)
		{
			base.OnDraw(gameTime);
			credits?.Draw(gameTime);
		}

		protected override void OnLoadContent()
		{
			base.OnLoadContent();
			TinyEngine.SoundEngine.PlaySong(SongName.KeepMoving.ToString(), true);
			credits = new ClosingCredits();
			credits.Show(TinyEngine.TextRepository.GetValue("Misc.ClosingCredits"));
			// The flag is reset so a reloaded scene can exit again.
			exiting = false;
		}

		protected override void OnUnloadContent()
		{
			TinyEngine.SoundEngine.StopSong();
			base.OnUnloadContent();
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);
			// The credits object is created in OnLoadContent, so updates assume the content has
			// been loaded.
			credits.Update(gameTime);
			if (!credits.IsVisible && !exiting)
			{
				exiting = true;
				ScreenTransition.Start(TinyEngine.TransitionMode.In, 2500, TinyEngine.TransitionAudioBehaviors.FadeMusic, new Action(() =>
				{
					PopScene();
				}));
			}
		}
	}
}
