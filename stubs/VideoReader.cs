// Stand-in content reader for the placeholder video XNBs (written by src/Content/Content.targets, which
// names this type in them): duration in milliseconds, width, height (Int32 each) and frames per second
// (Single). It reads them into the stand-in Video (stubs/Video.cs).
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
	public sealed class VideoReader : ContentTypeReader<Video>
	{
		protected override Video Read(ContentReader input, Video existingInstance)
		{
			var duration = TimeSpan.FromMilliseconds(input.ReadInt32());
			int width = input.ReadInt32();
			int height = input.ReadInt32();
			float framesPerSecond = input.ReadSingle();
			var graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
			return new Video(graphics?.GraphicsDevice, duration, width, height, framesPerSecond);
		}
	}
}
