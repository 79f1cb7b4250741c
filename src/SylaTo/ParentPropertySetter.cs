/*
 * Delegate for callbacks that receive a target entity and its new parent.
 */
namespace SylaTo
{
	public delegate void ParentPropertySetter(Entity targetEntity, Entity newParent);
}
