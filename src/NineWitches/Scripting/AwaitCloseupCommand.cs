/*
 * Script statement that shows a closeup image on the HUD and keeps the script waiting for as long
 * as that closeup's scene is the game's current scene.
 */
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
	[TinyStatement("await-closeup", CodingContext.Execution),
		ForceAwait]
	internal sealed class AwaitCloseupCommand : AwaitableCommand
	{
		private HUDScene scene;

		internal AwaitCloseupCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 1)
		{
			// The parse result is discarded here, so a bad enum name is reported when the script
			// loads. It is parsed again on execution.
			Parser.ParseEnum<Closeup>(this, 0);
		}

		protected override void OnExecute()
		{
			var img = Parser.ParseEnum<Closeup>(this, 0);
			scene = NWGame.Session.HUD.ShowCloseUp(img);
		}

		/// <summary>
		/// Awaiting ends as soon as any other scene becomes current.
		/// </summary>
		public override bool IsAwaiting => NWGame.Instance.CurrentScene == scene;
	}
}
