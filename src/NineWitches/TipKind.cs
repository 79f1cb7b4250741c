/*
 * Six tip kinds, one per topic such as journal or doors.
 */
namespace NineWitches
{
	public enum TipKind
	{
		LookAt,
		Journal,
		Perception,
		Talk,
		Doors,
		FirearmsDamage,
	}
}
