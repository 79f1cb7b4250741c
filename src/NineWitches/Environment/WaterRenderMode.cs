/*
 * Chooses whether water is drawn as foam or as water.
 */
namespace NineWitches.Environment
{
	public enum WaterRenderMode
	{
		Foam,
		Water,
	}
}
