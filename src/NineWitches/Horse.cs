/*
 * Defines a horse whose tail is a separate animated sprite drawn before the body. Each update
 * copies the horse's position and flip effects onto the tail. The atlas and image path are copied
 * to the tail whenever they change and when the horse is instantiated, so both sprites read from
 * the same images. The tail stops updating and drawing once the horse is dead.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	[TinyEntity]
	public sealed class Horse : LivingThing
	{
		private readonly AnimatedSprite tailSprite = new AnimatedSprite { PivotOrigin = RectanglePoint.Bottom };

		public Horse(string name) : base(name)
		{
			Atlas = NWGame.CharactersAtlas;
			AtlasFolder = "Horse";
			CollisionArea = new Rectangle(13, 32, 32, 5);
			InteractionArea = new Rectangle(5, 20, 46, 17);
			DisplayName = "Nouns.Horse";
			MovementStyle = MovementStyle.Walk;
			MoveSound = SoundHelper.GetSoundCue(SoundCueName.HorseFootsteps);
			IsTerrainSensitive = false;
			ShadowImageName = "Shadow";
			ShadowOffset = new Vector2(0, 5);
			InteractionMarkerSize = MarkerSize.Large;
			UseTerrainSounds = false;

			var tailAnimation = tailSprite.Animations.Add(string.Empty);
			// The first frame holds for a random 1 to 2 seconds chosen per horse, so several
			// horses do not swish in step. The eight frames after it add a fixed 1800 ms flick.
			tailAnimation.Frames.Add("Tail01", GameHelper.RandomNext(1000, 2000));
			tailAnimation.Frames.Add("Tail02", 100);
			tailAnimation.Frames.Add("Tail03", 350);
			tailAnimation.Frames.Add("Tail02", 100);
			tailAnimation.Frames.Add("Tail04", 350);
			tailAnimation.Frames.Add("Tail02", 100);
			tailAnimation.Frames.Add("Tail03", 350);
			tailAnimation.Frames.Add("Tail02", 100);
			tailAnimation.Frames.Add("Tail04", 350);
		}

		[TinyProperty(CodingContext.Any)]
		public bool IsTailVisible { get; set; } = true;

		protected override void OnAtlasChanged()
		{
			base.OnAtlasChanged();
			tailSprite.Atlas = Atlas;
		}

		protected override void OnAtlasFolderChanged()
		{
			base.OnAtlasFolderChanged();
			tailSprite.ImagePath = ImagePath;
		}

		protected override void OnDraw(GameTime gameTime)
		{
			if (!IsDead && IsTailVisible)
			{
				if (IsMoving)
				{
					// While walking, the tail is lifted by the body's bob offset for this draw
					// only. It is then put back, so the stored position still matches the position
					// copied in OnUpdate.
					tailSprite.PositionY -= MoveTweenOffset;
				}

				tailSprite.Draw(gameTime);

				// restore for correct shadow position

				if (IsMoving)
				{
					tailSprite.PositionY += MoveTweenOffset;
				}
			}

			base.OnDraw(gameTime);
		}

		protected override void OnInstantiated(bool fromSaveFile)
		{
			base.OnInstantiated(fromSaveFile);
			tailSprite.ImagePath = ImagePath;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			if (!IsDead)
			{
				tailSprite.Update(gameTime);
				tailSprite.Position = Position;
				tailSprite.Effects = Effects;
			}
		}
	}
}
