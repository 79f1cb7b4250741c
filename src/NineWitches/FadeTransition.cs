/*
 * Fades the whole base-resolution screen to or from black by tweening one colour and drawing it as
 * a full-screen rectangle. OnStart picks the tween direction, and OnUpdate advances it and copies
 * the value out. State reads both the tween and a short cooldown to report progress.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches
{
	public sealed class FadeTransition : Transition
	{
		public FadeTransition()
		{
			DefaultDuration = 300;
		}

		private int cooldown;
		private Color color = Color.Transparent;
		private readonly ColorTween colorTween = new ColorTween();
		private readonly Rectangle rect = new Rectangle(0, 0, GameConfig.BaseWidth, GameConfig.BaseHeight);

		public TweenStyle TweenStyle { get; set; } = TweenStyle.QuadraticEaseIn;

		private void Reset(TransitionMode mode)
		{
			colorTween.Stop();
			color = mode == TransitionMode.In ? Color.Black : Color.Transparent;
		}

		private void ResetCooldown()
		{
			// After a tween finishes, State keeps reporting TowardIn or TowardOut for 150 ms more;
			// at about 16 ms per frame that is roughly ten frames.
			cooldown = 150;
		}

		protected override void OnDraw(GameTime gameTime)
		{
			if (color != Color.Transparent)
				NWGame.Instance.DrawRectangle(rect, color);
		}

		protected override void OnStart(TransitionMode mode, int duration, TransitionAudioBehaviors audioBehaviors)
		{
			// A zero duration skips the tween and jumps straight to the final colour: black for
			// In, transparent for Out.
			if (duration == 0)
			{
				Reset(mode);
				return;
			}

			if (mode == TransitionMode.Out)
				colorTween.Start(TweenStyle, Color.Black, Color.Transparent, duration, ResetCooldown);
			else
				colorTween.Start(TweenStyle, Color.Transparent, Color.Black, duration, ResetCooldown);
			cooldown = 0;
		}

		protected override void OnStop()
		{
			colorTween.Stop(StopTweenBehavior.ForceComplete);
			color = colorTween.CurrentValue;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			colorTween.Update(gameTime);
			color = colorTween.CurrentValue;
			if (cooldown > 0)
				cooldown -= gameTime.ElapsedGameTime.Milliseconds;
		}

		public override TransitionState State
		{
			get
			{
				if (colorTween.IsRunning || cooldown > 0)
				{
					return (colorTween.EndValue == Color.Transparent) ? TransitionState.TowardOut : TransitionState.TowardIn;
				}
				return color != Color.Transparent ? TransitionState.In : TransitionState.Out;
			}
		}
	}
}
