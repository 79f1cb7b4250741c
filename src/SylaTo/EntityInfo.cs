/*
 * Tags an entity as static, dynamic or anonymous.
 */
namespace SylaTo
{
	public enum EntityInfo
	{
		Static,
		Dynamic,
		Anonymous,
	}
}
