/*
 * Five text sizes, declared smallest first, so values rise 0 to 4 with size.
 */
namespace NineWitches
{
	public enum TextSize
	{
		Tiny,
		Small,
		Medium,
		Large,
		ExtraLarge,
	}
}
