/*
 * Impact types, with None as the zero default.
 */
namespace NineWitches {
	public enum ImpactType {
		None,
		Light,
		High,
		Energy
	}
}
