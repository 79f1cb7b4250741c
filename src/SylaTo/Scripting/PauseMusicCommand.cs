/*
 * Script command "pause-music", allowed in any coding context, that pauses the music through
 * SoundEngine when it executes; its constructor only forwards its arguments to the base command.
 */
using TinyEngine;

namespace SylaTo.Scripting {

    #region PauseMusicCommand

    [TinyStatement("pause-music", CodingContext.Any)]
    internal sealed class PauseMusicCommand : NonAwaitableCommand {

        #region Constructors

        internal PauseMusicCommand(Script script, string source, StatementArgs args) : base(script, source, args, 0) {
        }

        #endregion

        #region Override Methods

        protected override void OnExecute() {
            SoundEngine.PauseMusic();
        }

        #endregion
    }

    #endregion
}
