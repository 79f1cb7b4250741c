/*
 * Gives a dog two AI controllers and swaps between them. The default controller is created at
 * construction, and an attack controller is built on the first combat and reused in later ones.
 */
using NineWitches.AI;
using NineWitches.AI.Controllers;
using SylaTo.Scripting;

namespace NineWitches
{
	[TinyEntity]
	public sealed class GermanDog : Dog
	{
		private DogAttackController combatController;
		private readonly GermanDogController defaultController;

		public GermanDog(string name) : base(name)
		{
			defaultController = new GermanDogController(this);
			Controller = defaultController;
			UseTerrainSounds = false;
			SpeedTweenDuration = 500;
		}

		protected override void OnBeginCombat()
		{
			if (combatController == null)
			{
				combatController = new DogAttackController(this);
			}

			Controller = combatController;
		}

		protected override void OnDie(DamageStats damageStats)
		{
			base.OnDie(damageStats);
			PlaySoundCue(SoundCueName.BodyFallSmall);
		}

		protected override void OnEndCombat()
		{
			// When combat ends, a dead dog is left with no controller, while a living one goes
			// back to its default controller.
			Controller = IsAlive ? defaultController : null;
		}
	}
}
