/*
 * Splits volume settings into two categories, FX and Music.
 */
using TinyEngine;

namespace NineWitches
{
	public enum VolumeCategory
	{
		FX,
		Music,
	}
}
