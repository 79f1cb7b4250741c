/*
 * Implements a script statement that shows or hides the HUD control help for one input binding. A
 * binding of None hides the help. Any other binding is turned into a control-help text key and
 * shown with an optional duration, gameplay option, avatar and display switches. The constructor
 * parses the binding, gameplay option and avatar once as checks, and execution parses them again.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the set-control-help Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("set-control-help", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class SetControlHelpCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Constants

        private const string AlwaysVisibleFlag = "#always-visible";
        private const string AvatarFlag = "#avatar";
        private const string GameplayOptionFlag = "#gameplay-option";
        private const string UseBindingNameFlag = "#use-binding-name";

        #endregion Constants

        #region Lifecycle

        internal SetControlHelpCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1, AlwaysVisibleFlag, AvatarFlag, SylaTo.Scripting.Statement.BottomFlag, SylaTo.Scripting.Statement.DurationFlag, GameplayOptionFlag, UseBindingNameFlag)
        {
            Parser.ParseEnum<GameInputBinding>(this, 0);
            Parser.ParseEnumFlag<GameplayOptions>(this, GameplayOptionFlag);
            Parser.ParseEntityFlag<PlayerCharacter>(this, AvatarFlag);
        }

        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            // The duration defaults to 0 when the flag is absent.
            int duration = Parser.ParseInt32Flag(this, SylaTo.Scripting.Statement.DurationFlag, 0);
            GameInputBinding binding = Parser.ParseEnum<GameInputBinding>(this, 0);
            // None stops here: the help is hidden and every remaining flag is ignored.
            if (binding == GameInputBinding.None)
            {
                NWGame.Session.HUD.ControlHelp.Hide();
                return;
            }
            // Show receives the text key built from the binding, not the binding itself.
            string controlHelp = TextRepositoryHelper.GetControlHelpKey(binding);
            // The gameplay option defaults to None and the avatar to null.
            GameplayOptions gameplayOption = Parser.ParseEnumFlag(this, GameplayOptionFlag, GameplayOptions.None);
            PlayerCharacter avatar = Parser.ParseEntityFlag<PlayerCharacter>(this, AvatarFlag, null);
            // Bottom, always-visible and use-binding-name are passed as booleans, each true only
            // when its flag is present.
            NWGame.Session.HUD.ControlHelp.Show(controlHelp, duration, gameplayOption, HasFlag(SylaTo.Scripting.Statement.BottomFlag), avatar, HasFlag(AlwaysVisibleFlag), HasFlag(UseBindingNameFlag));
        }
        #endregion Protected methods
    }
}
