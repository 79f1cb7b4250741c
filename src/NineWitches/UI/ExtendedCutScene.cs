/*
 * Clears the screen to a fixed colour and draws an animated cat from the menu atlas walking
 * between X 60 and 260 at Y 90. The cat's facing follows the tween, a laugh sound plays on load,
 * and the base scene draws over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;
using SylaTo;

namespace NineWitches.UI
{
	/// <summary>
	/// Shows a cutscene with a cat walking back and forth.
	/// </summary>
	public sealed class ExtendedCutScene : MenuScreenScene
	{
		private Color backgroundColor = new Color(34, 78, 97);
		private readonly AnimatedSprite cat = new AnimatedSprite
		{
			Atlas = NWGame.MenuAtlas,
			PivotOrigin = RectanglePoint.Bottom
		};
		public ExtendedCutScene()
		{
			// The animation has an empty name and 4 frames from the ExtendedCat sequence, each
			// lasting 100.
			cat.Animations.Add("").Frames.AddSequence("ExtendedCat", 100, 1, 4, "00");
			cat.PositionY = 90f;
			// The tween runs linearly from 60 to 260 over 5000, and -1 is passed as its repeat
			// argument.
			cat.Tweens.PositionXTween = FloatTween.StartNew(TweenStyle.Linear, 60f, 260f, 5000, -1);
		}

		protected override void OnDraw(GameTime gameTime)
		{
			TinyGame.Instance.GraphicsDevice.Clear(backgroundColor);
			SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
			cat.Draw(gameTime);
			SpriteBatchHelper.End();
			// The base scene is drawn after the cat, so its output lands on top.
			base.OnDraw(gameTime);
		}

		protected override void OnLoadContent()
		{
			base.OnLoadContent();
			NWGame.PlayMenuSound(MenuSoundName.Laughs2);
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);
			cat.Update(gameTime);
			// The facing is recomputed every update: unflipped when EndValue is greater than
			// StartValue (for example 60 to 260), and flipped otherwise.
			cat.Effects = cat.Tweens.PositionXTween.EndValue > cat.Tweens.PositionXTween.StartValue ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
		}
	}
}
