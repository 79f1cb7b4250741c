// Stand-in for MonoGame's Video: DesktopGL's content reader loads no Video, so this type (shadowing the
// referenced one inside the game's assembly) is read from a placeholder XNB by VideoReader
// (stubs/VideoReader.cs). It holds only what the video's playback needs: no frames, just its size and
// duration.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
	public sealed class Video : IDisposable
	{
		internal Video(GraphicsDevice graphicsDevice, TimeSpan duration, int width, int height, float framesPerSecond)
		{
			GraphicsDevice = graphicsDevice;
			Duration = duration;
			Width = width;
			Height = height;
			FramesPerSecond = framesPerSecond;
		}

		public TimeSpan Duration { get; }

		public float FramesPerSecond { get; }

		public int Height { get; }

		public bool IsDisposed { get; private set; }

		public int Width { get; }

		internal GraphicsDevice GraphicsDevice { get; }

		public void Dispose()
		{
			IsDisposed = true;
		}
	}
}
