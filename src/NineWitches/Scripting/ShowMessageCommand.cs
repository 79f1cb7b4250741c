/*
 * Shows a HUD message from quoted text, with an optional duration, an image from the UI atlas, an
 * image scale and a highlight colour.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
	[TinyStatement("show-message", CodingContext.Any)]
	internal sealed class ShowMessageCommand : NonAwaitableCommand
	{
		private const string ImageScaleFlag = "#image-scale";
		private const string HighlightFlag = "#highlight";

		/// <summary>
		/// The constructor parses every argument only so that malformed values are reported at load
		/// time. The same values are parsed again on execution.
		/// </summary>
		internal ShowMessageCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 1, DurationFlag, ImageFlag, ImageScaleFlag, HighlightFlag)
		{
			Parser.ParseQuotedString(this, 0);
			Parser.ParseInt32Flag(this, DurationFlag);
			Parser.ParseAtlasImageFlag(this, ImageFlag, NWGame.UIAtlas);
			Parser.ParseVector2Flag(this, ImageScaleFlag);
		}

		protected override void OnExecute()
		{
			var text = Parser.ParseQuotedString(this, 0);
			var duration = Parser.ParseInt32Flag(this, DurationFlag);
			var img = Parser.ParseAtlasImageFlag(this, ImageFlag, NWGame.UIAtlas);
			// An absent scale flag falls back to Vector2.One. Duration and image use the parser's
			// defaults.
			var scale = Parser.ParseVector2Flag(this, ImageScaleFlag, Vector2.One);
			// The #highlight flag swaps the message colour for the highlighted text colour.
			NWGame.Session.HUD.Message.Show(text, duration, img, scale, HasFlag(HighlightFlag) ? ColorPalette.HighlightedText : ColorPalette.Message);
		}
	}
}
