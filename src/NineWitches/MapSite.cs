/*
 * Adds a glow to a connection that fades in when the site is activated and fades out when it is
 * deactivated. Both fades run a one-second cubic tween starting from the glow's current color, so
 * a reversal mid-fade continues smoothly. Loading content stops any tween and hides the glow.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	[TinyEntity]
	public sealed class MapSite : Connection
	{
		private const int glowTweenDuration = 1000;
		private readonly ColorTween colorTween = new ColorTween();
		private readonly ImageSprite glow = new ImageSprite(NWGame.UIAtlas.SiteGlow) { PivotOrigin = RectanglePoint.Middle };
		private float glowIntensity = 0.9f;

		public MapSite(string name) : base(name)
		{
			InteractionDetectionSource = InteractionDetectionSource.Area;
			PromptAlignment = PromptAlignment.Top;
			Verb = InteractionVerb.Enter;
		}

		protected override void OnDraw(GameTime gameTime)
		{
			glow.Draw(gameTime);
		}

		protected override void OnLoadContent()
		{
			base.OnLoadContent();
			colorTween.Stop();
			glow.Color = Color.Transparent;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);
			glow.Update(gameTime);
		}

		public override void Activate()
		{
			base.Activate();

			// GlowIntensity is read only here, so a change made while the site is active takes
			// effect at the next activation. At the default 0.9 the target is white at 90 percent.
			colorTween.Start(TweenStyle.CubicEaseInOut, glow.Color, Color.White * GlowIntensity, glowTweenDuration);
			glow.Tweens.ColorTween = colorTween;
		}

		public override bool AllowCompoundInteraction => false;

		public override void Deactivate()
		{
			base.Deactivate();

			colorTween.Start(TweenStyle.CubicEaseInOut, glow.Color, Color.Transparent, glowTweenDuration);
			glow.Tweens.ColorTween = colorTween;
		}

		[TinyProperty(CodingContext.ThingDeclaration)]
		public float GlowIntensity
		{
			get => glowIntensity;
			// Values are clamped, so 1.5 stores 1 and -0.2 stores 0.
			set => glowIntensity = MathHelper.Clamp(value, 0.0f, 1.0f);
		}

		[TinyProperty(CodingContext.ThingDeclaration)]
		public Vector2 GlowPosition
		{
			get => glow.Position;
			set => glow.Position = value;
		}
	}
}
