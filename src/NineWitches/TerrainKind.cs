/*
 * Terrain kinds with None as zero, followed by ground surfaces and puddle types.
 */
namespace NineWitches
{
	public enum TerrainKind
	{
		None,
		Carpet,
		Concret,
		Grass,
		GrassLong,
		Dirt,
		Gravel,
		Piss,
		WaterPuddle,
		Wood,
		Vomit,
		Metal,
	}
}
