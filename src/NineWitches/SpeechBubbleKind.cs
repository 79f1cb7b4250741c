namespace NineWitches
{
	/// <summary>
	/// The first member is the enum's default, so an unset field of this type reads as Speech.
	/// </summary>
	public enum SpeechBubbleKind
	{
		Speech,
		Thought,
	}

	/// <summary>
	/// A fresh bubble starts Hidden because it is the zero value; Typing then Idle follow in
	/// declaration order.
	/// </summary>
	public enum SpeechBubbleState
	{
		/// <summary>
		/// The bubble is not showing yet and waiting for activation.
		/// </summary>
		Hidden,

		/// <summary>
		/// A message is being typed.
		/// </summary>
		Typing,

		/// <summary>
		/// The bubble is shown and the message is displayed completely.
		/// </summary>
		Idle,
	}
}
