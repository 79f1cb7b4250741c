/*
 * Search direction: forward or backward.
 */
namespace TinyEngine
{
	public enum SearchDirection
	{
		Forward,
		Backward,
	}
}
