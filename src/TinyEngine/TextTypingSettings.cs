namespace TinyEngine
{
	/// <summary>
	/// Global settings of the typewriter effect of <see cref="TextSprite"/>.
	/// </summary>
	public static class TextTypingSettings
	{
		/// <summary>The TypingSpeed a new TextSprite starts with.</summary>
		public static int TypingSpeed { get; set; } = 20;
	}
}
