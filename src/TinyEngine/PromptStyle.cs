/*
 * Prompt styles: default, or one using a display name.
 */
namespace TinyEngine
{
	public enum PromptStyle
	{
		Default,
		UseDisplayName,
	}
}
