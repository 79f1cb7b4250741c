/*
 * Two entity lifetimes, scoped to Session or to Room.
 */
namespace SylaTo
{
	public enum EntityLifetime
	{
		Session,
		Room,
	}
}
