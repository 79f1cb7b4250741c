/*
 * Draw order choice with explicit values: Over is zero, Behind is one.
 */
using Microsoft.Xna.Framework;

namespace NineWitches {
	public enum DrawOrder {
		Over = 0,
		Behind = 1
	}
}
