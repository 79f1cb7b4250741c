/*
 * Edge from which terrain particles start: bottom, left or right.
 */
namespace NineWitches
{
	public enum TerrainParticleOrigin
	{
		Bottom,
		Left,
		Right,
	}
}
