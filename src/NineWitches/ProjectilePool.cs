/*
 * A pool of Projectile objects that adds nothing to the base ObjectPool.
 */
using NineWitches.Items;
using TinyEngine;

namespace NineWitches
{
	public sealed class ProjectilePool : ObjectPool<Projectile>
	{
		public ProjectilePool()
		{
		}
	}
}
