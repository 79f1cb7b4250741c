/*
 * Lists three parallax modes: Manual, Auto and Disabled.
 */
namespace SylaTo
{
	public enum ParallaxMode
	{
		Manual,
		Auto,
		Disabled,
	}
}
