/*
 * Combat difficulty options; Challenging comes first, so it is the zero default.
 */
namespace SylaTo
{
	public enum CombatDifficulty
	{
		Challenging,
		Easy,
	}
}
