/*
 * Two team modes; Separate is first, so it is default(TeamMode).
 */
namespace NineWitches
{
	public enum TeamMode
	{
		Separate,
		Group,
	}
}
