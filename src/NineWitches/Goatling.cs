/*
 * Makes a goatling wander. Each update counts down a random 5 to 10 second idle interval, then
 * moves it a short random step inside its walk area and sometimes plays a bleat.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	[TinyEntity]
	public sealed class Goatling : LivingThing
	{
		private int idleInterval;

		public Goatling(string name) : base(name)
		{
			Atlas = NWGame.CharactersAtlas;
			IsTerrainSensitive = false;
			ShadowSize = 10;
			Speed = 40.0f;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			// idleInterval starts at zero, so the first update moves the goatling at once.
			if (idleInterval <= 0)
			{
				idleInterval = GameHelper.RandomNext(5000, 10000);

				MoveRandomlyWithinWalkArea(30, 60);

				// The Goatling don't bleat much...

				if (DiceBag.Dice10.Roll() < 3)
				{
					PlaySoundCue(SoundCueName.Goatling);
				}
			}
			else
			{
				idleInterval -= gameTime.ElapsedGameTime.Milliseconds;
			}
		}
	}
}
