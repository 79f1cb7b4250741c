/*
 * Two kinds of water: distant and near, with Distant as zero.
 */
namespace NineWitches.Environment
{
	public enum WaterKind
	{
		Distant,
		Near,
	}
}
