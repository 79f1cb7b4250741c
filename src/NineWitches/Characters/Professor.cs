/*
 * Implements the wheelchair player character, with a trance state and a goosebumps sense. Setting
 * IsInTrance runs EnterTranceCore or AwakeCore, which play the three-frame trance animation
 * forwards or backwards and add or remove astral particles. While that animation plays or the
 * trance holds, OnDraw shows the trance sprite instead of the body. With the Sensitivity option
 * on, UpdateGoosebumps checks every three seconds on Earth for newly visible souls, then flashes a
 * chill sprite, shakes the body and plays a sound.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NineWitches.Input;
using NineWitches.VisualEffects;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Characters
{
	[TinyEntity]
	public sealed class Professor : PlayerCharacter
	{
		public Professor(string name) : base(name)
		{
			MoveSound = SoundHelper.GetSoundCue(SoundCueName.Wheelchair);
			MovementStyle = MovementStyle.None;
			UseTerrainSounds = false;
			wheel = new Wheel(this, NWGame.EnvironmentAtlas.WheelchairWheel)
			{
				Position = new Vector2(11, 24)
			};
			InputHandler = new ProfessorInputHandler(this);
			Marker = NWGame.UIAtlas.AvatarMarkerBlue;
		}

		private Int32 goosebumpsTestCooldown;

		/// <summary>
		/// InstantAwake sets this so the next AwakeCore returns at once. That skips its sound,
		/// particle removal, reverse animation and pending OnAwakeEvent.
		/// </summary>
		private Boolean immediateAwake;
		private Boolean isInTrance;
		private Boolean isTestingGoosebumps;
		private readonly Wheel wheel;

		private readonly AstralParticlesEffect astralParticles = new AstralParticlesEffect()
		{
			DrawOrder = VisualEffectDrawOrder.Front
		};

		private readonly HashSet<Soul> detectedSouls = new HashSet<Soul>();
		private readonly ColorTween goosebumpsColorTween = new ColorTween();

		private readonly ImageSprite goosebumpsSprite = new ImageSprite()
		{
			PivotOrigin = RectanglePoint.Bottom
		};

		private readonly FloatTween shakeTween = new FloatTween();
		private readonly AnimatedSprite tranceSprite = new AnimatedSprite()
		{
			PivotOrigin = RectanglePoint.Bottom
		};

		private void AwakeCore()
		{
			if (immediateAwake)
			{
				immediateAwake = false;
				return;
			}

			// No awakening sound plays in the first room or while booting.
			if (!NWGame.Session.IsFirstRoom && !NWGame.Session.IsBooting && NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Trance))
			{
				PlaySoundCue(SoundCueName.AbsorbSoul);
			}

			if (NWGame.Session.Soul != null && NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Trance))
			{
				RemoveVisualEffects<AstralParticlesEffect>();
			}

			tranceSprite.PlayAnimation("", false, AnimationDirection.Reverse);

			// OnAwakeEvent runs once: it is cleared after being handed to the session, so a later
			// awakening needs a new script.
			if (OnAwakeEvent != null)
			{
				NWGame.Session.AwaitScript(OnAwakeEvent);
				OnAwakeEvent = null;
			}
		}

		/// <summary>
		/// A null tween on the chill sprite means no detection is showing. ResetGoosebumps sets it
		/// to null to hide the effect.
		/// </summary>
		private Boolean CanShowGoosebumpsEffect => goosebumpsSprite.Tweens.ColorTween != null && !NWGame.Session.Location.IsMap && !IsInTrance && !IsTranceInProgress;

		private void EnterTranceCore()
		{
			if (!NWGame.Session.IsFirstRoom && !NWGame.Session.IsBooting)
			{
				PlaySoundCue(SoundCueName.ExpelSoul);

				if (NWGame.Session.Soul != null)
				{
					RemoveVisualEffects<AstralParticlesEffect>();
					astralParticles.Start(BoundingBox, NWGame.Session.Soul);
					AddVisualEffect(astralParticles);
				}
			}

			tranceSprite.PlayAnimation("", false);
		}

		private void ResetGoosebumps()
		{
			detectedSouls.Clear();
			ResetGoosebumpsCooldown();
			goosebumpsSprite.Tweens.ColorTween = null;
		}

		private void ResetGoosebumpsCooldown()
		{
			goosebumpsTestCooldown = 3000;
		}

		private void TestGoosebumpsCore()
		{
			isTestingGoosebumps = false;
			Boolean flag = false;

			// A soul only counts when its position lies inside the viewport and it was not already
			// detected. Each soul therefore triggers goosebumps once, until ResetGoosebumps clears
			// the set on reparenting.
			for (Int32 i = 0; i < Room.Inventory.Count; i++)
			{
				if (NWGame.Session.Viewport.Contains(Room.Inventory[i].Position))
				{
					if (Room.Inventory[i] is Soul soul && !detectedSouls.Contains(soul))
					{
						detectedSouls.Add(soul);
						flag = true;
					}
				}
			}

			if (flag)
			{
				// When the flash finishes, the tween calls ResetGoosebumpsCooldown again, so the
				// next check comes three seconds after the flash ends.
				goosebumpsColorTween.Start(TweenStyle.Linear, Color.White * 0.2F, Color.White * 0.9F, 600, 4, ResetGoosebumpsCooldown);
				goosebumpsSprite.Tweens.ColorTween = goosebumpsColorTween;
				GoosebumpsShake();
				PlaySoundCue(SoundCueName.Goosebumps);
			}

			ResetGoosebumpsCooldown();
		}

		private void UpdateGoosebumps(GameTime gameTime)
		{
			if (!NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Sensitivity))
			{
				return;
			}

			goosebumpsSprite.Update(gameTime);

			// The countdown is frozen off the Earth plane. When it expires, the test only runs if
			// interactions are allowed or TestGoosebumps forced it; otherwise it waits another
			// three seconds.
			if (goosebumpsTestCooldown > 0 && NWGame.Session.CurrentPlane == Plane.Earth)
			{
				goosebumpsTestCooldown -= gameTime.ElapsedGameTime.Milliseconds;

				if (goosebumpsTestCooldown <= 0)
				{
					if (NWGame.Session.AllowInteractions || isTestingGoosebumps)
					{
						TestGoosebumpsCore();
					}
					else
					{
						ResetGoosebumpsCooldown();
					}
				}
			}
		}

		protected override Script GetCustomOutcomeScript(InteractiveThing target)
		{
			// The lookup tries a script for this target and character first. It falls back to the
			// refusal routine for targets that need physical action, then to the base lookup.
			Script script = NWGame.Session.ScriptLibrary.GetCompoundOutcome(target.BaseName, Name);

			if (script == null && target.RequiresPhysicalAction)
			{
				script = NWGame.Session.ScriptLibrary.GetRoutine("Professor-Outcome-Refusal");
			}

			if (script == null)
			{
				script = base.GetCustomOutcomeScript(target);
			}

			return script;
		}

		protected override void OnAtlasChanged()
		{
			base.OnAtlasChanged();
			tranceSprite.Atlas = Atlas;
		}

		protected override void OnAtlasFolderChanged()
		{
			base.OnAtlasFolderChanged();
			goosebumpsSprite.Image = Atlas?.GetImage(ImagePath + "Chill");
			tranceSprite.ImagePath = ImagePath;
		}

		protected override void OnDraw(GameTime gameTime)
		{
			if (IsInTrance || IsTranceInProgress)
			{
				astralParticles.Draw(gameTime);
				tranceSprite.Color = OnGetDrawColor();
				tranceSprite.Scale = Scale;
				tranceSprite.Position = Position;
				tranceSprite.Effects = Effects;
				tranceSprite.Draw(gameTime);
			}
			else
			{
				if (CanShowGoosebumpsEffect)
				{
					goosebumpsSprite.Effects = Effects;
					goosebumpsSprite.Position = Position;
					goosebumpsSprite.Draw(gameTime);
				}

				// The shake offset is added only for the base draw and subtracted right after, so
				// the stored position is left unchanged.
				if (shakeTween.IsRunning) PositionX += shakeTween.CurrentValue;
				base.OnDraw(gameTime);
				if (shakeTween.IsRunning) PositionX -= shakeTween.CurrentValue;
			}

			if (!IsMiniatureActive)
			{
				// The wheel is hidden in miniature mode and while acting with the Back animation.
				if (!IsActing || CurrentAnimation?.Name != AnimationNames.Back)
				{
					wheel.Draw(gameTime);
				}
			}
		}

		protected override void OnInstantiated(Boolean fromSaveFile)
		{
			base.OnInstantiated(fromSaveFile);

			tranceSprite.ImagePath = ImagePath;
			SpriteAnimation animation = tranceSprite.Animations.Add("");
			animation.Frames.Add("Trance01", 500);
			animation.Frames.Add("Trance02", 400);
			animation.Frames.Add("Trance03", 400);
			tranceSprite.StopAnimation();
			// The stopped animation is placed by the persisted IsInTrance value, so a loaded
			// trance shows without replaying its entry.
			tranceSprite.CurrentAnimation.GoTo((FramePosition)(IsInTrance ? 3 : 0));
			tranceSprite.InvalidateFrames();
		}

		protected override void OnInvalidateInteractionArea()
		{
			// The current avatar off the map gets a tall, narrow area. Otherwise a low, wide strip
			// is used.
			if (IsCurrentAvatar && (Location == null || !Location.IsMap))
			{
				InteractionArea = new Rectangle(9, 2, 12, 26);
			}
			else
			{
				InteractionArea = new Rectangle(0, 18, 30, 10);
			}
		}

		protected override void OnParentChanged()
		{
			base.OnParentChanged();
			ResetGoosebumps();
		}

		protected override void OnScaleChanged()
		{
			base.OnScaleChanged();
			wheel.Scale = Scale;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);
			shakeTween.Update(gameTime);
			tranceSprite.Update(gameTime);

			if (IsMoving)
			{
				wheel.RotationSpeed = 10F;

				// Rotation is scaled by current speed over fast speed. For example, CurrentSpeed
				// 40 with FastSpeed 80 turns the wheel at 5.
				if (FastSpeed >= Speed)
				{
					wheel.RotationSpeed *= (CurrentSpeed / FastSpeed);
				}
			}

			wheel.Update(gameTime);
			UpdateGoosebumps(gameTime);
			astralParticles.Update(gameTime);
		}

		public override Boolean CanDodge => false;
		public override Boolean CanDrawShadow => base.CanDrawShadow && !IsDodging;
		public override Boolean CanEnterTrance => NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Trance) && !NWGame.Session.Location.IsMap;
		public override Boolean CanMove => !IsInTrance && base.CanMove;
		public override Boolean CanScream => base.CanScream && !IsInTrance;

		/// <inheritdoc />
		public override PlayerCharacter Follower => IsFollower(NWGame.Session.Akiro) ? NWGame.Session.Akiro : null;

		public override GameInputBinding GetBindingB()
		{
			return NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Trance) ? GameInputBinding.AvatarEnterTrance : GameInputBinding.AvatarEmptyCommandB;
		}

		[TinyMethod(CodingContext.Execution)]
		public void GoosebumpsShake()
		{
			shakeTween.Start(TweenStyle.Linear, -0.1F, 0.1F, 50, 8);
		}

		public void InstantAwake()
		{
			immediateAwake = true;
			// The flag must be set before IsInTrance changes, because the setter calls AwakeCore,
			// which consumes it.
			IsInTrance = false;
		}

		[TinyProperty(CodingContext.Any)]
		[PersistentProperty]
		public Boolean IsInTrance
		{
			get
			{
				return isInTrance;
			}
			set
			{
				// The side effects run only on a real change. A trance also makes the professor
				// unselectable, and any change restarts the goosebumps countdown.
				if (value != isInTrance)
				{
					isInTrance = value;
					IsSelectable = !isInTrance;

					if (isInTrance)
					{
						EnterTranceCore();
					}
					else
					{
						AwakeCore();
					}

					ResetGoosebumpsCooldown();
				}
			}
		}

		/// <summary>
		/// True while the entry or awakening animation is still playing.
		/// </summary>
		public Boolean IsTranceInProgress => tranceSprite.IsPlayingAnimation;

		[TinyProperty(CodingContext.Execution)]
		[PersistentProperty]
		public Script OnAwakeEvent
		{
			get;
			set;
		}

		[TinyProperty(CodingContext.Execution)]
		public Script OnPreventTranceEvent
		{
			get;
			set;
		}

		[TinyMethod(CodingContext.Execution)]
		public void TestGoosebumps()
		{
			// A one-millisecond cooldown makes the next Earth-plane update run the test.
			// isTestingGoosebumps lets it skip the interaction check.
			goosebumpsTestCooldown = 1;
			isTestingGoosebumps = true;
		}

		[TinyMethod(CodingContext.Execution)]
		public void WheelchairShake()
		{
			// Same shake as GoosebumpsShake, but five times wider.
			shakeTween.Start(TweenStyle.Linear, -0.5F, 0.5F, 50, 8);
		}
	}
}
