/*
 * Marks a save file operation as load or save.
 */
namespace SylaTo
{
	public enum SaveFileAction
	{
		Load,
		Save,
	}
}
