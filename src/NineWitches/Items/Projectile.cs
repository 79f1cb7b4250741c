using Microsoft.Xna.Framework;
using SylaTo;
using TinyEngine;

namespace NineWitches.Items
{
	/// <summary>
	/// Represents a shot fired by a <see cref="RangedWeapon"/>, taken from <see cref="NWSession.Projectiles"/>. It flies
	/// straight at its wielder's depth until it hits an enemy or leaves the room, then goes back to the pool.
	/// </summary>
	public sealed class Projectile : ImageSprite, IPoolable
	{
		private float depth;
		private bool isFlying;
		private Room room;

		public Projectile()
		{
			PivotOrigin = RectanglePoint.Middle;
		}

		/// <summary>
		/// Gets or sets a value indicating whether a hit can ricochet off hard materials.
		/// </summary>
		public bool AllowRicochets { get; set; }

		public bool IsReusable => !isFlying;

		public RangedWeapon Weapon { get; private set; }

		/// <summary>
		/// Gets the character that fired the projectile.
		/// </summary>
		public Character WeaponWielder { get; private set; }

		/// <summary>
		/// Determines whether the projectile flies at the depth of a target: within the rows of its collision box, or
		/// near its depth when it has none.
		/// </summary>
		public bool IsAdjacentTo(DamageableThing target)
		{
			if (target == null)
			{
				return false;
			}

			if (target.CollisionArea.IsEmpty)
			{
				return GameHelper.IsBetween(depth, target.Depth - 5, target.Depth + 5);
			}

			var bounds = target.CollisionBox;
			return GameHelper.IsBetween(depth, bounds.Top, bounds.Bottom - 1);
		}

		/// <summary>
		/// Sets the projectile off from the weapon's muzzle in the direction the weapon faces.
		/// </summary>
		internal void Launch(float speed)
		{
			Velocity = new Vector2(Weapon.IsFacingRight ? speed : -speed, 0f);
			room = NWGame.Session.Room;
			isFlying = true;
		}

		/// <summary>
		/// Readies the projectile to be fired by a weapon.
		/// </summary>
		/// <param name="weapon">The weapon that fires it.</param>
		/// <param name="imageName">The name of its image in the environment atlas.</param>
		public void Prepare(RangedWeapon weapon, string imageName)
		{
			Weapon = weapon ?? throw new System.ArgumentNullException(nameof(weapon));
			WeaponWielder = weapon.Wielder;
			Image = NWGame.EnvironmentAtlas.GetImage(imageName);
			Position = weapon.ProjectileSpawnPosition;
			Effects = weapon.Effects;
			depth = WeaponWielder != null ? WeaponWielder.Depth : Position.Y;
			AllowRicochets = false;
		}

		public void ResetForReuse()
		{
			isFlying = false;
			room = null;
			Velocity = Vector2.Zero;
			Weapon = null;
			WeaponWielder = null;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			if (!isFlying)
			{
				return;
			}

			base.OnUpdate(gameTime);

			// A room change, or leaving both the room and the screen, ends the flight.
			if (NWGame.Session.Room != room || (!room.BoundingBox.Contains(Position) && !NWGame.Session.RoomCamera.BoundingBox.Contains(Position)))
			{
				Finish();
				return;
			}

			var target = LocationService.HitTestProjectile(this);
			if (target != null)
			{
				target.GetHit(DamageableThing.CalculateDamage(WeaponWielder, Weapon), Position, AllowRicochets);
				Finish();
			}
		}

		private void Finish()
		{
			isFlying = false;
			NWGame.Session.Projectiles.ReleaseObject(this);
		}
	}
}
