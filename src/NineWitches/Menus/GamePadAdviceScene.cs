/*
 * Shows the gamepad image 10 units above the virtual center, with localized gamepad advice text
 * placed 10 units below the image, for a Duration of 3000. The base scene draws the image first,
 * then this scene draws the text on top in its own UI sprite batch.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.Menus
{
	public sealed class GamePadAdviceScene : SplashImageScene
	{
		private readonly TextSprite textSprite = new TextSprite(SpriteFonts.Regular)
		{
			Color = ColorPalette.Text,
			PivotOrigin = RectanglePoint.Top,
			Scale = ScaleInfo.TextMedium * SpriteFonts.ScaleFactor,
			Text = TextRepositoryHelper.GamePadAdvice
		};

		public GamePadAdviceScene()
			: base(NWGame.MenuAtlas.GamePad, GameConfig.VirtualCenter - new Vector2(0f, 10f), 1f)
		{
			Duration = 3000;
			IsPixelImage = true;
			// This runs in the constructor body because Image is only available after the base
			// constructor has run, and the text is anchored to its bounding box bottom point plus
			// 10 on Y.
			textSprite.Position = Image.BoundingBox.GetPoint(RectanglePoint.Bottom, 0f, 10f);
		}

		protected override void OnDraw(GameTime gameTime)
		{
			base.OnDraw(gameTime);
			// The text gets its own batch with linear sampling, while the image is flagged as a
			// pixel image.
			SpriteBatchHelper.Begin(SpriteBatchCamera.UI, Microsoft.Xna.Framework.Graphics.SamplerState.LinearClamp);
			textSprite.Draw(gameTime);
			SpriteBatchHelper.End();
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);
			textSprite.Update(gameTime);
		}
	}
}
