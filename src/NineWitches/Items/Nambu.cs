/*
 * Defines a handgun that can jam. When ForceJam is set, every third jam test jams. Otherwise a jam
 * happens on a dice roll of 2 or less. Each jam starts a 7000 ms cooldown, counted down in
 * OnUpdate, during which further jams are suppressed.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;

namespace NineWitches.Items
{
	[TinyEntity]
	public sealed class Nambu : Handgun
	{
		public Nambu(string name)
			: base(name)
		{
		}

		private int jamCooldown;
		private int jamTestCount;

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			if (jamCooldown > 0)
			{
				// Only the Milliseconds component of the elapsed time is subtracted.
				jamCooldown -= gameTime.ElapsedGameTime.Milliseconds;
			}
		}

		protected override bool TestJammedCore()
		{
			var result = false;
			if (ForceJam)
			{
				jamTestCount++;
				// With ForceJam set, the first two tests return false and the third jams and
				// clears the flag.
				if (jamTestCount >= 3)
				{
					ForceJam = false;
					jamTestCount = 0;
					result = true;
				}
			}
			else
			{
				result = TinyEngine.DiceBag.Dice10.Roll() <= 2;
			}
			if (result)
			{
				if (jamCooldown > 0)
				{
					// For example, a roll of 2 during the cooldown is treated as no jam.
					result = false;
				}
				else
				{
					jamCooldown = 7000;
				}
			}
			return result;
		}

		[TinyProperty(CodingContext.Any)]
		public bool ForceJam { get; set; }
	}
}
