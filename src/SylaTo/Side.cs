/*
 * Two sides with Right first, so default(Side) is Right.
 */
namespace SylaTo
{
	public enum Side
	{
		Right,
		Left
	}
}
