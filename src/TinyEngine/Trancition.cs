/*
 * Transition mode, plus a four-step state: In, TowardIn, TowardOut, Out.
 */
namespace TinyEngine
{
	public enum TransitionMode
	{
		In,
		Out,
	}

	public enum TransitionState
	{
		In,
		TowardIn,
		TowardOut,
		Out,
	}
}
