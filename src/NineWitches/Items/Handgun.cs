/*
 * Defines a ranged weapon that fires a single bullet per shot, taken from the session's shared
 * projectile pool and allowed to ricochet, with a no-ammo sound cue.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;

namespace NineWitches.Items
{
	[TinyEntity]
	public class Handgun : RangedWeapon
	{
		public Handgun(string name)
			: base(name)
		{
			NoAmmoSound = SoundHelper.GetSoundCue(SoundCueName.NoAmmo);
			DrawOrder = ItemDrawOrder.BehindArms;
		}

		protected override Projectile[] CreateProjectiles()
		{
			// The projectile is reused from the pool rather than created.
			var projectile = NWGame.Session.Projectiles.Pop();
			projectile.Prepare(this, "Bullet");
			projectile.AllowRicochets = true;
			return new[] { projectile };
		}

		public override ArmAnimation ArmAnimation => NineWitches.ArmAnimation.Shoot;
	}
}
