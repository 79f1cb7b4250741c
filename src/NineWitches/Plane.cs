/*
 * Two planes, earth and astral; Earth is the default.
 */
namespace NineWitches {
	public enum Plane {
		Earth,
		Astral
	}
}
