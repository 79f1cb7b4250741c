namespace NineWitches {
	/// <summary>
	/// Defines the positions used during melee attacks.
	/// </summary>
	public enum ApproachPosition {
		FaceToFace,
		Back,
		Front,
		Over,
	}
}
