/*
 * Builds a ranged-weapon combat controller on the first combat and reuses it afterwards. It uses
 * an approach distance of 120 to 200, an AttackRate range of 2 to 3, an escape ratio of 0.3, and
 * evasion after three hits.
 */
using NineWitches.AI.Controllers;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Characters
{
	[TinyEntity]
	public class Lundgren : Character
	{
		public Lundgren(string name) : base(name)
		{
		}

		private RangedWeaponCombatController combatController;

		protected override void OnBeginCombat()
		{
			if (combatController == null)
			{
				combatController = new RangedWeaponCombatController(this)
				{
					ApproachDistanceRange = new Int32Range(120, 200),
					AttackRate = new Int32Range(2, 3),
					EscapeHealthRatio = 0.3F,
					HitCountToleranceBeforeEvasion = 3
				};
			}

			Controller = combatController;
		}
	}
}
