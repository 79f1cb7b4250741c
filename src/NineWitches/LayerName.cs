/*
 * Names seven layers, from the astral plane to the overlay, in declared order.
 */
namespace NineWitches {
	public enum LayerName {
		AstralPlane,
		Landscape,
		BackgroundMerged,
		BackgroundThings,
		Foreground,
		OverForeground,
		Overlay,
	}
}
