namespace SylaTo
{
	/// <summary>
	/// The internal state of a GameSession.
	/// </summary>
	public enum GameSessionState
	{
		/// <summary>
		/// Idle is the zero value, so a new session reads as idle.
		/// </summary>
		Idle,
		Initializing,
		Loading,

		/// <summary>
		/// The state of a GameSession being currently handling a GameOutcome.
		/// </summary>
		DoingOutcome,
	}
}
