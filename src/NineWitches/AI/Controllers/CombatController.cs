/*
 * Base for controllers whose damageable host fights its Enemy. It offers movement helpers: a
 * standing spot beside the enemy's hitbox for melee or ranged attacks, a charge to that spot, and
 * retreats away from or around the enemy. Each update watches the host's health and calls
 * OnHealthChanged on any change. Once the host has no enemy, it removes itself by clearing the
 * host's Controller.
 */
using System;

using Microsoft.Xna.Framework;

using NineWitches.Items;

using SylaTo;

using TinyEngine;

namespace NineWitches.AI.Controllers
{
	public abstract class CombatController<T> : ThingController<T>
		where T : DamageableThing
	{
		/// <summary>
		/// Last health value seen; seeded in OnStart so the first update doesn't report a change.
		/// </summary>
		private int hostHealth;

		protected CombatController(T host) : base(host)
		{
		}

		// gets a position next to the enemy to attack from.
		private Vector2? GetAttackPosition(int minimumDistance)
		{
			// A distance of zero or less falls back to the host's hitbox width. The point is
			// pushed that far outward from the enemy's bottom-right or bottom-left corner, so a
			// 16-wide host stands 16 units clear of the enemy's side.
			Vector2 CalculatePosition(Side enemySide, RectangleF hostHitBox, RectangleF enemyHitBox)
			{
				var distance = minimumDistance <= 0 ? hostHitBox.Width : minimumDistance;
				return enemySide == Side.Right
					? enemyHitBox.GetPoint(RectanglePoint.RightBottom, distance, 0)
					: enemyHitBox.GetPoint(RectanglePoint.LeftBottom, -distance, 0);
			}
			var enemy = Host.Enemy;
			if (enemy != null)
			{
				// A Character holding a melee weapon measures from the weapon's bounding box, so
				// its reach counts.
				var item = Host is Character character ? character.Item as MeleeWeapon : null;
				var hostHitBox = item != null ? item.BoundingBox : Host.HitBox;
				var enemyHitBox = enemy.HitBox;
				Vector2 boundsCenterPosition;
				// Prefers the side the host is already on, comparing bottom-centre X values.
				if (hostHitBox.GetPoint(RectanglePoint.Bottom).X < enemyHitBox.GetPoint(RectanglePoint.Bottom).X)
				{
					boundsCenterPosition = CalculatePosition(Side.Left, hostHitBox, enemyHitBox);
				}
				else
				{
					boundsCenterPosition = CalculatePosition(Side.Right, hostHitBox, enemyHitBox);
				}
				// If that spot is outside the walk area, the opposite side is tried once, and that
				// result is returned without a second check.
				if (Host.Location.WalkArea != null && !Host.Location.WalkArea.Polygon.Contains(boundsCenterPosition))
				{
					if (hostHitBox.X < enemyHitBox.X)
					{
						boundsCenterPosition = CalculatePosition(Side.Right, hostHitBox, enemyHitBox);
					}
					else
					{
						boundsCenterPosition = CalculatePosition(Side.Left, hostHitBox, enemyHitBox);
					}
				}
				return boundsCenterPosition;
			}
			// Null when there is no enemy.
			return null;
		}

		protected bool Charge()
		{
			if (Host.Enemy == null)
				return false;
			var destination = this.GetMeleeAttackPosition();
			if (destination == null)
				return false;
			// Returns what MoveTo returns; FaceToEnemy is passed along so the host ends up facing
			// the enemy.
			return Host.MoveTo(destination.Value, MoveToLimit.Default, this.Host.FaceToEnemy);
		}

		/// <summary>
		/// Needs Host.Enemy to be set. Both axes get their own random draw from the range, so the
		/// retreat is diagonal.
		/// </summary>
		protected void EscapeFromEnemy(Int32Range distanceRange)
		{
			Vector2 destination;
			var randomDistance = new Vector2(distanceRange.Random(), distanceRange.Random());
			if (Host.Enemy.PositionX > Host.PositionX)
			{
				destination = this.Host.Position - randomDistance;
			}
			else
			{
				destination = this.Host.Position + randomDistance;
			}

			// If X leaves the location's width, the sign is flipped. Example: host at X 10 with
			// the enemy to the right and a draw of 30 gives -20, so +30 is used instead, giving
			// 40.
			if (!destination.X.IsBetween(0, Host.Location.BoundingBox.Width))
			{
				if (Host.Enemy.PositionX < Host.PositionX)
				{
					destination = this.Host.Position - randomDistance;
				}
				else
				{
					destination = this.Host.Position + randomDistance;
				}
			}
			Host.MoveWithinWalkArea(destination);
		}

		protected void MoveAwayFromEnemy(Int32Range distance)
		{
			MoveAwayFromEnemy(distance.Minimum, distance.Maximum);
		}

		/// <summary>
		/// Picks a random point between the two radii around the enemy's position, not the host's,
		/// and then moves within the walk area.
		/// </summary>
		protected void MoveAwayFromEnemy(int minimumRadius, int maximumRadius)
		{
			var destination = GameHelper.Random(this.Host.Enemy.Position, minimumRadius, maximumRadius);
			this.Host.MoveWithinWalkArea(destination);
		}

		protected virtual void OnHealthChanged()
		{
		}

		protected override void OnStart()
		{
			base.OnStart();
			this.hostHealth = Host.Health;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);
			if (Host.Enemy == null)
			{
				// Detaches this controller from the host once the fight has no enemy.
				this.Host.Controller = null;
			}

			// Fires on any change, damage or healing, at most once per update.
			if (Host.Health != hostHealth)
			{
				hostHealth = Host.Health;
				this.OnHealthChanged();
			}
		}

		protected Vector2? GetMeleeAttackPosition()
		{
			return GetAttackPosition(0);
		}

		protected Vector2? GetRangedAttackPosition(int minimumDistance)
		{
			return GetAttackPosition(minimumDistance);
		}
	}
}
