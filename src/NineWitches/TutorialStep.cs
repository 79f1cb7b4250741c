/*
 * Tutorial steps with None as zero; the fourteen others take values 1 to 14 in declared order.
 */
namespace NineWitches
{
	public enum TutorialStep
	{
		None,
		SpeechBubble,
		Move,
		Inventory,
		UseInventoryObject,
		SwitchCharacter,
		EnterTrance,
		ExitTrance,
		Sensitivity,
		Perception,
		Doors,
		Dodge,
		Suggest,
		PlantThought,
		JournalShortcut,
	}
}
