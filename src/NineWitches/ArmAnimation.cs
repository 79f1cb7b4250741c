namespace NineWitches {
	/// <summary>
	/// Defines the type of arm animation a character is performing.
	/// </summary>
	public enum ArmAnimation {
		/// <summary>
		/// No animation.
		/// </summary>
		None,
		/// <summary>
		/// Stands.
		/// </summary>
		Stand,
		/// <summary>
		/// Holds item.
		/// </summary>
		Hold,
		/// <summary>
		/// Holds large item.
		/// </summary>
		HoldLarge,
		/// <summary>
		/// Thrusts item.
		/// </summary>
		Pierce,
		/// <summary>
		/// Swings item.
		/// </summary>
		Swing,
		/// <summary>
		/// Shoots item.
		/// </summary>
		Shoot,
		/// <summary>
		/// Shoots large item.
		/// </summary>
		ShootLarge,
	}
}
