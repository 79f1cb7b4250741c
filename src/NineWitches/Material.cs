/*
 * Materials, with None as the zero default.
 */
namespace NineWitches {
	public enum Material {
		None,
		Flesh,
		Metal,
		Wood,
		Leaf
	}
}
