/*
 * Muzzle flash styles, with None as the zero default.
 */
namespace NineWitches {
	public enum MuzzleFlashStyle {
		None,
		HandgunSmall,
		HandgunLarge,
		MachineGun,
		Shotgun
	}
}
