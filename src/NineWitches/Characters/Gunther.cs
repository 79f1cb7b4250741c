/*
 * Gives this character a default ranged-weapon combat controller, created on the first combat and
 * reused for every later one.
 */
using NineWitches.AI.Controllers;
using SylaTo.Scripting;

namespace NineWitches.Characters
{
	[TinyEntity]
	public sealed class Gunther : Character
	{
		public Gunther(string name) : base(name)
		{
		}

		private RangedWeaponCombatController combatController;

		protected override void OnBeginCombat()
		{
			if (combatController == null)
			{
				combatController = new RangedWeaponCombatController(this);
			}

			Controller = combatController;
		}
	}
}
