/*
 * Interaction verbs, with None as the zero default.
 */
namespace NineWitches {
	public enum InteractionVerb {
		None,
		LookAt,
		Close,
		Enter,
		Climb,
		Open,
		Talk,
		Use
	}
}
