/*
 * Scripting coding contexts, with Any first as the zero default.
 */
namespace SylaTo.Scripting
{
	public enum CodingContext
	{
		Any,
		Session,
		SessionOrExecution,
		EntityDeclaration,
		ThingDeclaration,
		RoomDeclaration,
		Execution,
		DynamicThings,
	}
}
