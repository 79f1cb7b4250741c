/*
 * Zoom state: none, zooming in or zooming out.
 */
namespace SylaTo
{
	public enum ZoomState
	{
		None,
		In,
		Out,
	}
}
