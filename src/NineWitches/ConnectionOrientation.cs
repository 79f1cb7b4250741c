/*
 * Orientations a connection can take: front, lateral or downward.
 */
using Microsoft.Xna.Framework;

namespace NineWitches {
	public enum ConnectionOrientation {
		Front,
		Lateral,
		Downward
	}
}
