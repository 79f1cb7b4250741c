/*
 * Shows a speech or thought bubble over an entity with localizable quoted text, and keeps the
 * script waiting while a speech bubble scene is current.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
	[TinyStatement("say", CodingContext.Execution),
		ForceAwait]
	internal sealed class SayCommand : LocalizableCommand
	{
		private const string ThoughtFlag = "#thought";

		public SayCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 2, AnimationFlag, LiteralFlag, FlipFlag, LocalizationIdFlag, TagsFlag, ThoughtFlag)
		{
			CheckEntity<InteractiveThing>(0);
			Parser.ParseQuotedString(this, 1);
			Parser.ParseTagsFlag(this, TagsFlag);
		}

		protected override void OnExecute()
		{
			var character = CheckEntity<InteractiveThing>(0);
			// A missing entity, or one that cannot show a bubble, makes the statement do nothing
			// instead of failing.
			if (character == null || !character.CanShowSpeechBubble)
				return;

			// When tags are given, the bubble only appears if the session evaluates them as true.
			if (HasFlag(TagsFlag))
			{
				var tags = Parser.ParseTagsFlag(this, TagsFlag);
				if (!NWGame.Session.EvaluateTags(tags))
					return;
			}

			if (!NWGame.Session.CanShowSpeechBubble)
				return;

			// A bubble that is already showing is never replaced or stacked.
			if (NWGame.Instance.CurrentScene is UI.UISpeechBubble)
				return;

			var text = GetDisplayText();
			// Property values are substituted after localization, so translated text can contain
			// them too.
			text = Parser.ParsePropertyValues(text);

			var kind = HasFlag(ThoughtFlag) ? SpeechBubbleKind.Thought : SpeechBubbleKind.Speech;
			var animation = Args.Flags.GetFlag(AnimationFlag)?.Value;
			if (HasFlag(FlipFlag))
				character.FlipHorizontally();
			// The speaker is halted so the bubble is shown for a standing character.
			if (character.IsMoving)
				character.StopMoving();
			NWGame.Session.HUD.ShowSpeechBubble(character, text, kind, animation);
		}

		protected override int TextClauseIndex => 1;

		/// <summary>
		/// Execution is delayed while the speaker is moving. A missing entity does not block the
		/// start.
		/// </summary>
		internal override bool CanBeginExecution()
		{
			var character = CheckEntity<InteractiveThing>(0);
			return character == null || !character.IsMoving;
		}

		/// <summary>
		/// The emitter is the raw entity name from clause 0.
		/// </summary>
		internal override string GetTextEmitter() => Args.Clauses[0];

		public override bool IsAwaiting => NWGame.Instance.CurrentScene is UI.UISpeechBubble;
	}
}
