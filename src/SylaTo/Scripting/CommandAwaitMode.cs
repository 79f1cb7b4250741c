/*
 * Command await modes: await by flag, or always await.
 */
namespace SylaTo.Scripting
{
	public enum CommandAwaitMode
	{
		AwaitFlag,
		AlwaysAwait,
	}
}
