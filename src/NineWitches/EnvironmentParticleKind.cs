/*
 * Environment particle kinds, with None as the zero default.
 */
namespace NineWitches {
	public enum EnvironmentParticleKind {
		None,
		Dust,
		Rain,
		Ritual
	}
}
