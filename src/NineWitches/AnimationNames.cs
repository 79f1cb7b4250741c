namespace NineWitches
{
	/// <summary>
	/// Names of the character animations (as declared in the animation data) that the code plays itself.
	/// </summary>
	public static class AnimationNames
	{
		public const string Back = "Back";
		public const string Bark = "Bark";
		public const string Burp = "Burp";
		public const string Death = "Death";
		public const string Dodge = "Dodge";
		public const string Fart = "Fart";
		public const string GetHit = "GetHit";
		public const string Heil = "Heil";
		public const string Hereafter = "Hereafter";
		public const string Move = "Move";
		public const string MoveFast = "MoveFast";
		public const string ReturnToHost = "ReturnToHost";
		public const string Scream = "Scream";
		public const string Stand = "Stand";
		public const string Talk = "Talk";
		public const string Vanish = "Vanish";
		public const string VanishBack = "VanishBack";
	}
}
