/*
 * Sources for interaction detection: feet box, area or position.
 */
namespace NineWitches {
	public enum InteractionDetectionSource {
		FeetBox,
		Area,
		Position
	}
}
