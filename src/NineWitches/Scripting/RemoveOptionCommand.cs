/*
 * Removes an option, given by an integer argument, from the option menu's current block. The
 * integer is validated at parse time.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
	[TinyStatement("remove-option", CodingContext.Any)]
	internal sealed class RemoveOptionCommand : NonAwaitableCommand
	{
		internal RemoveOptionCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 1)
		{
			Parser.ParseInt32(this, 0);
		}

		protected override void OnExecute() =>
			NWGame.Session.HUD.OptionMenu.CurrentBlock.Remove(Parser.ParseInt32(this, 0));
	}
}
