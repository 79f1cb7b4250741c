/*
 * Gives this character a ranged-weapon combat controller when combat begins and, from then on,
 * calls Fart on a repeating timer that OnUpdate counts down.
 */
using System;
using Microsoft.Xna.Framework;
using NineWitches.AI.Controllers;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Characters
{
	[TinyEntity]
	public class Captain : Character
	{
		public Captain(string name) : base(name)
		{
		}

		private RangedWeaponCombatController combatController;
		/// <summary>
		/// Milliseconds left until the next Fart. A value of zero or less leaves the timer idle,
		/// which is its state until combat first begins.
		/// </summary>
		private Int32 fartCooldown;

		private Int32 GetFartCooldown()
		{
			return GameHelper.RandomNext(10000, 20000);
		}

		protected override void OnBeginCombat()
		{
			if (combatController == null)
			{
				combatController = new RangedWeaponCombatController(this);
			}

			Controller = combatController;
			fartCooldown = (Controller == null) ? 0 : GetFartCooldown();
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			if (fartCooldown > 0)
			{
				fartCooldown -= gameTime.ElapsedGameTime.Milliseconds;

				if (fartCooldown <= 0)
				{
					Fart(true);
					fartCooldown = GetFartCooldown();
				}
			}
		}
	}
}
