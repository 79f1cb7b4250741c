using SylaTo.Scripting;

namespace NineWitches.Items
{
	/// <summary>
	/// Represents a weapon that hits the enemy its hit box touches when it is swung.
	/// </summary>
	[TinyEntity]
	public class MeleeWeapon : Weapon
	{
		public MeleeWeapon(string name)
			: base(name)
		{
		}

		public override ArmAnimation ArmAnimation => NineWitches.ArmAnimation.Swing;

		public override bool Melee => true;

		/// <summary>
		/// A swing counts as an attack whether or not it hits.
		/// </summary>
		protected override bool Attack()
		{
			var target = LocationService.HitTestMeleeWeapon(this);
			target?.GetHit(DamageableThing.CalculateDamage(Wielder, this), HitBox.Center);
			return true;
		}
	}
}
