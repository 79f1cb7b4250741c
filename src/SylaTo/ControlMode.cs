namespace SylaTo
{
	/// <summary>
	/// Auto is the zero value, so a default mode has the manager drive session state.
	/// </summary>
	public enum ControlMode
	{
		Auto,   // This GameManager should control the GameSession's state.
		Manual  // The Scene using this GameManager takes care of it.
	}
}
