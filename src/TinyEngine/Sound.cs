using System;

namespace TinyEngine
{
	public enum SoundCategory
	{
		FX,
		Voice,
		Ambience,
	}

	/// <summary>
	/// Cyclic is the zero value and the default pop mode.
	/// </summary>
	public enum SoundCuePopMode
	{
		Cyclic,

		/// <summary>
		/// A random SoundEffect instance is selected among the
		/// ones in the SoundCue's InstancePool.
		/// </summary>
		Random,
	}
}
