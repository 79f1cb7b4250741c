/*
 * Builds a ranged-weapon combat controller on the first combat and reuses it afterwards. It uses
 * an AttackRate range of 1 to 3, an escape health ratio of 0.3, and evasion after three hits.
 */
using NineWitches.AI.Controllers;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Characters
{
	[TinyEntity]
	public class Hermann : Character
	{
		public Hermann(string name) : base(name)
		{
		}

		private RangedWeaponCombatController combatController;

		protected override void OnBeginCombat()
		{
			if (combatController == null)
			{
				combatController = new RangedWeaponCombatController(this)
				{
					AttackRate = new Int32Range(1, 3),
					EscapeHealthRatio = 0.3F,
					HitCountToleranceBeforeEvasion = 3
				};
			}

			Controller = combatController;
		}
	}
}
