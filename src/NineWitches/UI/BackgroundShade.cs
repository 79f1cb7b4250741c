/*
 * Each draw fills the base area with Color in its own UI sprite batch. The colour defaults to the
 * palette's background shade and can be changed at any time.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.UI
{
	/// <summary>
	/// Draws a semi-transparent rectangle that covers the full virtual area.
	/// </summary>
	public sealed class BackgroundShade : GameObject
	{
		public BackgroundShade()
			: this(ColorPalette.BackgroundShade)
		{
		}

		public BackgroundShade(Color color) =>
			Color = color;

		protected override void OnDraw(GameTime gameTime)
		{
			SpriteBatchHelper.Begin(SpriteBatchCamera.UI, Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp);
			// The rectangle is GameConfig.BaseArea, so the shade covers that area whatever the
			// window size.
			TinyGame.Instance.DrawRectangle(GameConfig.BaseArea, Color);
			SpriteBatchHelper.End();
		}

		public Color Color { get; set; }
	}
}
