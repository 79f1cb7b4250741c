/*
 * Names four avatar commands after the letters A, B, X and Y.
 */
namespace NineWitches {
	public enum AvatarCommand {
		A,
		B,
		X,
		Y
	}
}
