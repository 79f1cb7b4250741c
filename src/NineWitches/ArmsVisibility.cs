/*
 * Two-valued setting for whether arms are visible or hidden.
 */
namespace NineWitches {
	public enum ArmsVisibility {
		Visible,
		Hidden
	}
}
