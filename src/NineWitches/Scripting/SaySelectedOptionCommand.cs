/*
 * Implements a runtime statement that shows the text of the currently selected menu option as a
 * speech bubble. It is marked ForceAwait, and IsAwaiting stays true while the current scene is a
 * UISpeechBubble, so the script waits while the bubble is shown.
 */
using NineWitches.UI;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the say-selected-option Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("say-selected-option", SylaTo.Scripting.CodingContext.Execution)]
    [SylaTo.Scripting.ForceAwait]
    internal sealed class SaySelectedOptionCommand : SylaTo.Scripting.AwaitableCommand
    {
        #region Lifecycle

        internal SaySelectedOptionCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 0) { }
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            Option option = NWGame.Session.HUD.OptionMenu.SelectedOption;
            // With no selected option, nothing is shown.
            if (option == null) return;
            // An option without an emitter is spoken by the session avatar.
            InteractiveThing emmiter = option.Emitter ?? NWGame.Session.Avatar;
            NWGame.Session.HUD.ShowSpeechBubble(emmiter, option.Text, SpeechBubbleKind.Speech);
        }
        #endregion Protected methods

        #region Public properties

        /// <summary>
        /// This checks the type of the current scene, not the specific bubble shown above.
        /// </summary>
        public override bool IsAwaiting => NWGame.Instance.CurrentScene is UISpeechBubble;
        #endregion Public properties
    }
}
