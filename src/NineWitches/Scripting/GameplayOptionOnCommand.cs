/*
 * Turns on a gameplay option by OR-ing the parsed enum value into the session's GameplayOptions,
 * which leaves other set bits as they are.
 */
using SylaTo.Scripting;
using SylaTo;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "[+]", CodingContext.Any )]
    internal sealed class GameplayOptionOnCommand : NonAwaitableCommand
    {
        internal GameplayOptionOnCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 1 )
        {
            Parser.ParseEnum<GameplayOptions>( this, 0 );
        }

        protected override void OnExecute()
        {
            // Turning on an option that is already set changes nothing.
            NWGame.Session.GameplayOptions |= Parser.ParseEnum<GameplayOptions>(this,0);
        }
    }
}
