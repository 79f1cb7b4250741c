/*
 * Supported verbs; None comes first, so default(SupportedVerb) is None.
 */
namespace NineWitches
{
	public enum SupportedVerb
	{
		None,
		LookAt,
		Refuse
	}
}
