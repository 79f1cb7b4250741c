/*
 * Whether a dark radiation emitter expels or absorbs.
 */
namespace NineWitches {
	public enum DarkRadiationEmitterMode {
		Expel,
		Absorb
	}
}
