/*
 * Defines a floating soul that belongs to the astral plane and stays transparent on Earth. When
 * AppearanceControl is Auto, OnUpdate fades it to the soul color while the astral plane is
 * entering or active. It fades to transparent while the plane is exiting or inactive. Appear and
 * Disappear do the same fades on demand, through one shared color tween with a random 800 to 2000
 * ms duration. The soul can only be interacted with once no fade is running and the avatar is on
 * the astral plane.
 */
using System;
using Microsoft.Xna.Framework;
using NineWitches.Environment;
using NineWitches.VisualEffects;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Characters
{
	[TinyEntity]
	public class Soul : Character
	{
		public Soul(string name) : base(name)
		{
			AllowFastSpeed = true;
			Color = ColorPalette.Soul;
			DepthOffset = 10000;
			DisplayName = "Nouns.Soul";
			IgnoreObstacles = true;
			IgnoreWalkArea = true;
			Verb = InteractionVerb.Talk;
			IsTerrainSensitive = false;
			MaximumHealth = 0;
			MovementStyle = MovementStyle.Floating;
			MoveSound = null;
			ShadowSize = 0;
			Speed = 40F;
			SpeedTweenDuration = 1000;
			FastSpeed = 80F;
			VoiceSound = SoundHelper.GetSoundCue(SoundCueName.SoulVoice2);

			hereafterState = new SoulHereafterState(this);
		}

		private static readonly Int32Range colorTweenDuration = new Int32Range(800, 2000);

		private readonly SoulHereafterState hereafterState;
		private SoulKind soulKind;

		private readonly AstralDustEffect astralDust = new AstralDustEffect()
		{
			DrawOrder = VisualEffectDrawOrder.Back
		};

		private readonly ColorTween colorTween = new ColorTween();

		private void Appear(Boolean immediate)
		{
			if (immediate)
			{
				Color = ColorPalette.Soul;
				return;
			}

			if (Color != ColorPalette.Soul)
			{
				colorTween.Start(TweenStyle.QuadraticEaseIn, Color, ColorPalette.Soul, colorTweenDuration.Random());
				Tweens.ColorTween = colorTween;
			}
		}

		private void Disappear(Boolean immediate)
		{
			if (immediate)
			{
				Color = Color.Transparent;
				return;
			}

			if (Color != Color.Transparent)
			{
				colorTween.Start(TweenStyle.QuadraticEaseIn, Color, Color.Transparent, colorTweenDuration.Random());
				Tweens.ColorTween = colorTween;
			}
		}

		protected override void OnLoadContent()
		{
			base.OnLoadContent();

			// A soul loaded outside the astral plane starts out invisible at once.
			if (NWGame.Session.CurrentPlane != Plane.Astral)
			{
				Disappear(true);
			}

			astralDust.Start(this);
			AddVisualEffect(astralDust);
		}

		protected override void OnParentChanged()
		{
			base.OnParentChanged();

			// Entering a location hides the soul immediately. In Auto mode, the appearance logic
			// fades it back in while the astral plane is entering or active.
			if (Location != null)
			{
				Color = Color.Transparent;
			}
		}

		protected override void OnUnloadContent()
		{
			base.OnUnloadContent();

			if (NWGame.Session.CurrentPlane == Plane.Earth)
			{
				Disappear(true);
			}
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			if (AppearanceControl == ControlMode.Auto)
			{
				if (NWGame.Session.AstralPlane.State == AstralPlaneState.Entering || NWGame.Session.AstralPlane.State == AstralPlaneState.Active)
				{
					// Checking the tween's target keeps a fade that is already heading the right
					// way from restarting every frame. A fade heading the other way is replaced.
					if (Color != ColorPalette.Soul && (!colorTween.IsRunning || colorTween.EndValue != ColorPalette.Soul))
					{
						Appear(false);
					}
				}
				else if (NWGame.Session.AstralPlane.State == AstralPlaneState.Exiting || NWGame.Session.AstralPlane.State == AstralPlaneState.Inactive)
				{
					if (!colorTween.IsRunning || colorTween.EndValue != Color.Transparent)
					{
						Disappear(false);
					}
				}
			}

			base.OnUpdate(gameTime);
		}

		[TinyMethod(CodingContext.Execution)]
		public void Appear()
		{
			Appear(false);
		}

		[TinyProperty(CodingContext.Any)]
		public ControlMode AppearanceControl
		{
			get;
			set;
		}

		public override Boolean CanInteract
		{
			get { return NWGame.Session.Avatar.Plane == Plane.Astral && !colorTween.IsRunning && base.CanInteract; }
		}

		[TinyMethod(CodingContext.Execution)]
		public void Disappear()
		{
			Disappear(false);
		}

		public void GoToTheHereafter()
		{
			ChangeState(hereafterState);
		}

		public override Plane Plane => Plane.Astral;

		[TinyProperty(CodingContext.Any)]
		public SoulKind SoulKind
		{
			get { return soulKind; }
			// The dust effect is given the same kind whenever it changes.
			set { soulKind = value; astralDust.SoulKind = value; }
		}
	}
}
