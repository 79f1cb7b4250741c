using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NineWitches.Effects;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Items
{
	/// <summary>
	/// Represents a weapon that fires projectiles. The weapon moves, hit-tests and draws the projectiles it fired.
	/// </summary>
	public abstract class RangedWeapon : Weapon
	{
		private readonly List<Projectile> projectiles = new List<Projectile>();
		private readonly MuzzleFlashEffect muzzleFlash;

		protected RangedWeapon(string name)
			: base(name)
		{
			muzzleFlash = new MuzzleFlashEffect(this, MuzzleFlashStyle.None);
		}

		public override bool Melee => false;

		/// <summary>
		/// Gets or sets the flash drawn at the muzzle on each shot.
		/// </summary>
		[TinyProperty(CodingContext.ThingDeclaration)]
		public MuzzleFlashStyle MuzzleFlashStyle
		{
			get => muzzleFlash.Style;
			set => muzzleFlash.Style = value;
		}

		/// <summary>
		/// Gets or sets the sound played when the weapon is used with no ammo left.
		/// </summary>
		public SoundCue NoAmmoSound { get; set; }

		/// <summary>
		/// Gets or sets the speed of the projectiles, in pixels per second.
		/// </summary>
		[TinyProperty(CodingContext.ThingDeclaration)]
		public float ProjectileSpeed { get; set; } = 600f;

		/// <summary>
		/// Gets the point where projectiles leave the weapon: the muzzle, on the side the weapon faces.
		/// </summary>
		public Vector2 ProjectileSpawnPosition
		{
			get
			{
				// A weapon with no image of its own fires from its holder's side.
				var box = IsEmpty && Wielder != null ? Wielder.BoundingBox : BoundingBox;
				return box.GetPoint(IsFacingRight ? RectanglePoint.Right : RectanglePoint.Left);
			}
		}

		/// <summary>
		/// Gets the projectiles of one shot, each prepared by <see cref="Projectile.Prepare"/>.
		/// </summary>
		protected abstract Projectile[] CreateProjectiles();

		/// <summary>
		/// Tests whether the weapon jams on this use.
		/// </summary>
		public bool TestJammed() => TestJammedCore();

		/// <summary>
		/// Weapons that can jam decide it here; by default a weapon never jams.
		/// </summary>
		protected virtual bool TestJammedCore() => false;

		protected override bool Attack()
		{
			foreach (var projectile in CreateProjectiles())
			{
				projectile.Launch(ProjectileSpeed);
				// A projectile the pool handed out again after a room change may still be listed.
				if (!projectiles.Contains(projectile))
				{
					projectiles.Add(projectile);
				}
			}

			// The shot sound carries the weapon's base name, e.g. "Nambu".
			Wielder?.PlaySoundCue(SoundHelper.GetSoundCue(BaseName));
			muzzleFlash.Show();

			var shell = NWGame.Session.BulletShells.Pop();
			if (shell != null && Wielder != null)
			{
				shell.Start(Wielder, ProjectileSpawnPosition, NWGame.EnvironmentAtlas.Shell);
				Wielder.AddVisualEffect(shell);
			}

			return true;
		}

		protected override void OnDraw(GameTime gameTime)
		{
			base.OnDraw(gameTime);

			muzzleFlash.Draw(gameTime);
			for (int i = 0; i < projectiles.Count; i++)
			{
				projectiles[i].Draw(gameTime);
			}
		}

		protected override void OnEmpty()
		{
			Wielder?.PlaySoundCue(NoAmmoSound);
			if (Wielder != null && Wielder == NWGame.Session.Avatar)
			{
				NWGame.Session.HUD.Message.Show(TextRepositoryHelper.MessageNoAmmo, 2000);
			}
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			muzzleFlash.Update(gameTime);
			// Backwards, because a projectile that hits or leaves the room is dropped.
			for (int i = projectiles.Count - 1; i >= 0; i--)
			{
				projectiles[i].Update(gameTime);
				if (projectiles[i].IsReusable)
				{
					projectiles.RemoveAt(i);
				}
			}
		}
	}
}
