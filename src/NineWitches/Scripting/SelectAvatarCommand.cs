/*
 * Implements a runtime statement that makes a player character the session avatar, or clears the
 * avatar when the clause is the literal null.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the select-avatar Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("select-avatar", SylaTo.Scripting.CodingContext.Execution)]
    internal sealed class SelectAvatarCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Constants

        private const string DoNotFollowFlag = "#do-not-follow";

        #endregion Constants

        #region Lifecycle

        internal SelectAvatarCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1, DoNotFollowFlag) => CheckEntity<PlayerCharacter>(0);
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            // The literal null clears the avatar without a follow argument. Otherwise the second
            // argument is true unless the do-not-follow flag is given.
            if (Args.Clauses[0] == "null") NWGame.Session.SelectAvatar(null);
            else NWGame.Session.SelectAvatar(CheckEntity<PlayerCharacter>(0), !HasFlag(DoNotFollowFlag));
        }
        #endregion Protected methods
    }
}
