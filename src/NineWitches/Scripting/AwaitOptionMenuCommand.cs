/*
 * Script statement that opens the HUD option menu with a localizable prompt from clause 0, and
 * waits while the option menu is pushed.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
	[TinyStatement("await-option-menu", CodingContext.Any),
		ForceAwait]
	internal sealed class AwaitOptionMenuCommand : LocalizableCommand
	{
		internal AwaitOptionMenuCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 1, LocalizationIdFlag)
		{
		}

		protected override void OnExecute()
		{
			// With an empty current block nothing is shown, so the wait depends only on whether
			// the menu is already pushed.
			if (!NWGame.Session.HUD.OptionMenu.CurrentBlock.IsEmpty)
				NWGame.Session.HUD.ShowOptionMenu(GetDisplayText());
		}

		protected override int TextClauseIndex => 0;

		public override bool IsAwaiting => NWGame.Session.HUD.OptionMenu.IsPushed;
	}
}
