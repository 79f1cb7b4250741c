/*
 * Shows an empty HUD scene bound to an input binding, optionally with a background shade and a
 * hidden button. The script keeps waiting as long as the session reports no active scene.
 */
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
	[TinyStatement("show-empty-scene", CodingContext.Any),
		ForceAwait]
	internal sealed class ShowEmptySceneCommand : AwaitableCommand
	{
		private const string BackgroundShadeFlag = "#background-shade";
		private const string HideButtonFlag = "#hide-button";

		internal ShowEmptySceneCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 1, BackgroundShadeFlag, HideButtonFlag)
		{
			// This parse only validates the binding name at load time.
			Parser.ParseEnum<GameInputBinding>(this, 0);
		}

		protected override void OnExecute()
		{
			UI.HUD.ShowEmptyScene(Parser.ParseEnum<GameInputBinding>(this, 0), HasFlag(BackgroundShadeFlag), HasFlag(HideButtonFlag));
		}

		/// <summary>
		/// The wait is tied to the session's scene-active state, not to this command's own state.
		/// </summary>
		public override bool IsAwaiting => !NWGame.Session.IsSceneActive;
	}
}
