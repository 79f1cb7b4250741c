/*
 * Standard dice names by number of faces, d4 through d100.
 */
namespace TinyEngine
{
	public enum DiceName
	{
		d4,
		d6,
		d8,
		d10,
		d12,
		d20,
		d100,
	}
}
