/*
 * Three build kinds: full, demo and extended demo.
 */
namespace NineWitches
{
	public enum VersionKind
	{
		Full,
		Demo,
		ExtendedDemo,
	}
}
