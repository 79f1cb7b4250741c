/*
 * Lists the two sources a localizable command can come from.
 */
namespace SylaTo
{
	public enum LocalizableCommandSource
	{
		Script,
		TextRepository,
	}
}
