/*
 * Draws one shared shadow image centred on a text or rectangle, stretched horizontally with its
 * bounds and scale. The static sprite is changed on every call.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.UI
{
	internal static class SingleFontShadow
	{
		private static readonly ImageSprite fontShadow = new ImageSprite(NWGame.UIAtlas.SingleFontShadow)
		{
			Color = Color.White * 0.7f,
			PivotOrigin = RectanglePoint.Middle
		};

		internal static void Draw(GameTime gameTime, TextSprite sprite)
		{
			// Empty text draws no shadow.
			if (!sprite.IsEmpty)
				Draw(gameTime, sprite.BoundingBox, sprite.Scale);
		}

		internal static void Draw(GameTime gameTime, RectangleF bounds, Vector2 scale)
		{
			// For example, a bounds width of 100 with scale.X 2 gives ScaleX 100.
			fontShadow.ScaleX = bounds.Width * scale.X * 0.5f;
			fontShadow.Position = bounds.GetPoint(RectanglePoint.Middle);
			fontShadow.Draw(gameTime);
		}
	}
}
