/*
 * Name validation results; None is zero and the others each name a failure.
 */
namespace SylaTo.Scripting
{
	public enum NameValidationError
	{
		None,
		Null,
		Empty,
		InvalidCharacters,
		ReservedWord
	}
}
