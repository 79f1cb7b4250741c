/*
 * Shows a named overlay text at a position for a duration, with optional colour, font, pivot,
 * size, velocity and width settings. When the statement is awaited and a positive typing speed is
 * given, the text is typed out and the script waits until typing stops. The waitText field links
 * execution, IsAwaiting and completion.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
	[TinyStatement("show-overlay-text", CodingContext.Any)]
	internal sealed class ShowOverlayTextCommand : LocalizableCommand
	{
		/// <summary>
		/// This holds the shown sprite only while the command is awaiting. Null means there is
		/// nothing to wait for.
		/// </summary>
		private TextSprite waitText;
		private const string HighlightFlag = "#highlight";
		private const string RegularFontFlag = "#regular-font";
		private const string TypingSpeedFlag = "#typing-speed";

		internal ShowOverlayTextCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 7, HighlightFlag, LocalizationIdFlag, MaximumWidthFlag, PivotFlag, RegularFontFlag, SizeFlag, TypingSpeedFlag, VelocityFlag)
		{
			// The expected clauses are: name, at, position, text, quoted text, duration, and the
			// duration value. The parses that follow only validate at load time.
			CheckName(0);
			CheckKeyword(1, "at");
			Parser.ParseVector2(this, 2);
			CheckKeyword(3, "text");
			Parser.ParseQuotedString(this, 4);
			CheckKeyword(5, "duration");
			Parser.ParseInt32(this, 6);
			Parser.ParseInt32Flag(this, MaximumWidthFlag);
			Parser.ParseEnumFlag<RectanglePoint>(this, PivotFlag);
			Parser.ParseEnumFlag<TextSize>(this, SizeFlag);
			Parser.ParseVector2Flag(this, VelocityFlag);
			Parser.ParseVector2Flag(this, ScaleFlag);
			Parser.ParseInt32Flag(this, TypingSpeedFlag);
		}

		protected override void OnExecute()
		{
			var name = Args.Clauses[0];
			var position = Parser.ParseVector2(this, 2);
			var duration = Parser.ParseInt32(this, 6);
			var color = HasFlag(HighlightFlag) ? ColorPalette.ChapterText : ColorPalette.Text;
			// Defaults when a flag is absent: maximum width 320, pivot LeftTop and size Medium.
			var maximumWidth = Parser.ParseInt32Flag(this, MaximumWidthFlag, 320);
			var pivot = Parser.ParseEnumFlag(this, PivotFlag, RectanglePoint.LeftTop);
			var velocity = Parser.ParseVector2Flag(this, VelocityFlag);
			// The size enum is mapped to a scale, so the flag selects a preset size rather than a
			// raw factor.
			var scale = ScaleInfo.GetTextScale(Parser.ParseEnumFlag(this, SizeFlag, TextSize.Medium));
			var font = HasFlag(RegularFontFlag) ? SpriteFonts.Regular : SpriteFonts.Outlined;
			var typingSpeed = Parser.ParseInt32Flag(this, TypingSpeedFlag);
			var text = GetDisplayText();
			waitText = NWGame.Session.OverlayTexts.Show(name, text, font, pivot, position, color, duration, velocity, scale, maximumWidth);
			// For a statement that is not awaited, the reference is dropped, so IsAwaiting is
			// false at once and any typing speed is ignored.
			if (!Args.Await)
			{
				waitText = null;
				return;
			}
			if (typingSpeed > 0)
			{
				// The speed is multiplied by the typing factor and truncated. For example, with a
				// factor of 1.5, a speed of 10 becomes 15.
				waitText.TypingSpeed = (int)(typingSpeed * SpriteFonts.TextTypingFactor);
				waitText.StartTyping();
			}
		}

		/// <summary>
		/// Clearing the reference stops a finished command from reporting that it is awaiting, and
		/// releases the sprite.
		/// </summary>
		protected override void OnExecutionCompleted()
		{
			base.OnExecutionCompleted();
			waitText = null;
		}

		protected override int TextClauseIndex => 4;

		/// <summary>
		/// Waiting lasts while a kept sprite's typing state is anything other than Stopped.
		/// </summary>
		public override bool IsAwaiting => waitText != null && waitText.TypingState != RunningState.Stopped;
	}
}
