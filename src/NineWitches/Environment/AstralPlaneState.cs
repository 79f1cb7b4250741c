/*
 * Four astral plane states: inactive, active, and entering or exiting.
 */
namespace NineWitches.Environment
{
	public enum AstralPlaneState
	{
		Inactive,
		Active,
		Entering,
		Exiting,
	}
}
