/*
 * Action verbs with None as zero; the others count upward in declared order.
 */
namespace NineWitches
{
	public enum Verb
	{
		None,
		Activate,
		Back,
		CalculatePosition,
		Close,
		Dial,
		Equip,
		Enter,
		Exit,
		Float,
		Go,
		GoDown,
		LookAt,
		Open,
		OpenDoor,
		Pull,
		Push,
		Spread,
		Take,
		Talk,
		Unequip,
		Use,
		UseWith,
	}
}
