/*
 * Two sprite batch cameras: Room, the zero default, and UI.
 */
namespace NineWitches
{
	public enum SpriteBatchCamera
	{
		Room,
		UI,
	}
}
