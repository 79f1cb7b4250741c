/*
 * Shows a damage number that pops in and floats up from a spawn point. Start sets the text and its
 * blood-kind color. OnStart then takes a horizontal offset from a static cycle shared by all
 * instances, so numbers spawned one after another spread apart. It then attaches a 2000 movement
 * tween and a 100 scale tween to the text sprite. The effect completes when the movement tween
 * stops running.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TinyEngine;
using System.Globalization;

namespace NineWitches.VisualEffects
{
	public sealed class HitPointEffect : VisualEffect
	{
		private readonly Vector2Tween movementTween = new Vector2Tween();
		private readonly Vector2Tween scaleTween = new Vector2Tween();
		private readonly TextSprite textSprite = new TextSprite(SpriteFonts.Outlined) { IsLocalizable = false, PivotOrigin = RectanglePoint.Middle, Scale = ScaleInfo.HitPoint };

		/// <summary>
		/// Shared by every instance, so consecutive hits rotate through the three offsets whatever
		/// effect shows them.
		/// </summary>
		private static readonly int[] offsetValues = new int[] { -5, 0, 5 };
		private static int offsetValueIndex = 0;

		private Vector2 spawnPosition = new Vector2();

		protected override bool IsCompleted()
		{
			return !movementTween.IsRunning;
		}

		protected override void OnDraw(GameTime gameTime)
		{
			textSprite.Draw(gameTime);
		}

		protected override void OnStart()
		{
			base.OnStart();

			int offsetValue = HitPointEffect.offsetValues[HitPointEffect.offsetValueIndex];

			HitPointEffect.offsetValueIndex++;
			// Wraps back to 0 after the third value, keeping the index inside the array.
			if (HitPointEffect.offsetValueIndex == HitPointEffect.offsetValues.Length)
				HitPointEffect.offsetValueIndex = 0;

			textSprite.Position = spawnPosition;
			// The target is spawnPosition minus (offset, 20): 20 px up, and for offset -5 five px
			// right, 0 straight up, and 5 five px left.
			movementTween.Start(TweenStyle.CubicEaseOut, spawnPosition, spawnPosition - new Vector2(offsetValue, 20), 2000);
			// Pops the text from 10 percent to full size in 100, while the movement runs for 2000.
			scaleTween.Start(TweenStyle.Linear, ScaleInfo.HitPoint * 0.1f, ScaleInfo.HitPoint, 100);

			textSprite.Tweens.ScaleTween = scaleTween;
			textSprite.Tweens.PositionTween = movementTween;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			// Updating the sprite advances the tweens attached in OnStart.
			textSprite.Update(gameTime);
		}

		public void Start(Vector2 spawnPosition, BloodKind bloodKind, int value)
		{
			this.spawnPosition = spawnPosition;

			textSprite.Color = ColorPalette.GetHitPointColor(bloodKind);
			textSprite.Text = value.ToString(CultureInfo.InvariantCulture);

			Start();
		}
	}
}
