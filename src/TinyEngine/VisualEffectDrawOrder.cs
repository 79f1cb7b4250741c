/*
 * Draw order for visual effects: in front or behind.
 */
namespace TinyEngine
{
	public enum VisualEffectDrawOrder
	{
		Front,
		Back,
	}
}
