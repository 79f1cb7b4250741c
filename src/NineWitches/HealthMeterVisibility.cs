/*
 * Health meter visibility: hidden, or shown on hit.
 */
namespace NineWitches {
	public enum HealthMeterVisibility {
		Hidden,
		OnHit
	}
}
