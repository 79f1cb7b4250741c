/*
 * Names the three closeup views: journal, passports and reliquary.
 */
namespace NineWitches {
	public enum Closeup {
		Journal,
		Passports,
		Reliquary
	}
}
