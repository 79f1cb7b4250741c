namespace SylaTo.Scripting
{
	/// <summary>
	/// Represents the execution context for scripted elements.
	/// </summary>
	public enum CodingContext
	{
		/// <summary>
		/// The element is allowed to be used everywhere.
		/// </summary>
		Any,

		/// <summary>
		/// The element is allowed during the session initialization phase.
		/// </summary>
		Session,

		/// <summary>
		/// The element is allowed during the session initialization and while playing the game.
		/// </summary>
		SessionOrExecution,

		/// <summary>
		/// The element is allowed during the declaration of one or more entities (rooms, things or dynamic things).
		/// </summary>
		EntityDeclaration,

		/// <summary>
		/// The element is allowed during the declaration of a room.
		/// </summary>
		RoomDeclaration,

		/// <summary>
		/// The element is allowed during the declaration of a thing.
		/// </summary>
		ThingDeclaration,

		/// <summary>
		/// The element is allowed during the declaration of one or more dynamically generated things.
		/// </summary>
		DynamicThings,

		/// <summary>
		/// The element is allowed while playing the game.
		/// </summary>
		Execution,
	}
}
