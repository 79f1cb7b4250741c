using TinyEngine;

namespace SylaTo
{
	/// <summary>
	/// Script is the default source, being the zero value.
	/// </summary>
	public enum LocalizableCommandSource
	{
		Script,
		TextRepository,
	}

	public enum MoveToLimit
	{
		Default,
		AnyEnd,
		Anywhere,
	}

	public enum ParallaxMode
	{
		Manual,
		Auto,
		Disabled,
	}
}
