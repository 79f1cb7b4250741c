/*
 * Three wind intensities in rising order: none, low and high.
 */
namespace NineWitches.Environment
{
	public enum WindIntensity
	{
		None,
		Low,
		High,
	}
}
