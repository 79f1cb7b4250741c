// Stand-in for MonoGame's VideoPlayer, whose DesktopGL constructor throws NotImplementedException. It
// plays a Video (stubs/Video.cs) for the video's duration on the wall clock: State is Playing until
// then, Stopped afterwards; GetTexture gives a blank frame of the video's size. No sound is played.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
	public sealed class VideoPlayer : IDisposable
	{
		private readonly Stopwatch clock = new Stopwatch();
		private Texture2D frame;
		private Video video;

		public MediaState State
		{
			get { return video != null && clock.IsRunning && clock.Elapsed < video.Duration ? MediaState.Playing : MediaState.Stopped; }
		}

		public float Volume { get; set; } = 1f;

		public void Dispose()
		{
			clock.Stop();
			frame?.Dispose();
			frame = null;
			video = null;
		}

		/// <summary>Gets the current frame: a blank texture of the video's size.</summary>
		public Texture2D GetTexture()
		{
			if (video == null)
				throw new InvalidOperationException("No video is playing.");
			if (frame == null || frame.IsDisposed || frame.Width != video.Width || frame.Height != video.Height)
				frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
			return frame;
		}

		public void Play(Video video)
		{
			this.video = video ?? throw new ArgumentNullException(nameof(video));
			clock.Restart();
		}
	}
}
