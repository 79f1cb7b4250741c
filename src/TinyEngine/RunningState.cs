/*
 * Running states: stopped, running or paused.
 */
namespace TinyEngine
{
	public enum RunningState
	{
		Stopped,
		Running,
		Paused,
	}
}
