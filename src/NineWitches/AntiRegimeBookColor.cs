/*
 * Lists the possible anti-regime book colors, including a None value.
 */
namespace NineWitches {
	public enum AntiRegimeBookColor {
		None,
		Red,
		Purple,
		Green
	}
}
