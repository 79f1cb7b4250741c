/*
 * Loads the game's post-processing effects from content once, at construction, and exposes them as
 * read-only properties.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NineWitches
{
	public sealed class ShaderInfo
	{
		internal ShaderInfo(ContentManager content)
		{
			AstralPlane = content.Load<Effect>("Effects/PlaneDeformation");
			Brightness = content.Load<Effect>("Effects/Brightness");
			ColorReduction = content.Load<Effect>("Effects/ColorReduction");
			ColorSaturation = content.Load<Effect>("Effects/ColorSaturation");
			GrayScale = content.Load<Effect>("Effects/GrayScale");
			// Loads the same asset as AstralPlane. The ContentManager caches by asset name, so
			// both properties hold one Effect instance, and parameters set through one apply to
			// the other.
			HellPlane = content.Load<Effect>("Effects/PlaneDeformation");
		}

		public Effect AstralPlane { get; private set; }

		public Effect Brightness { get; private set; }

		public Effect ColorReduction { get; private set; }

		public Effect ColorSaturation { get; private set; }

		public Effect GrayScale { get; private set; }

		public Effect HellPlane { get; private set; }
	}
}
