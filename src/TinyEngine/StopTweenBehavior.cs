/*
 * What stopping a tween does: leave it as is, or force completion.
 */
namespace TinyEngine
{
	public enum StopTweenBehavior
	{
		AsIs,
		ForceComplete,
	}
}
