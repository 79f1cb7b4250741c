/*
 * Makes a character fart, optionally long. When Fart returns a positive duration, the character
 * plays the fart animation and the script waits for that duration to run down. On completion the
 * character ends acting and stops moving.
 */
using Microsoft.Xna.Framework;
using NineWitches.Characters;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "fart", CodingContext.Execution )]
    internal sealed class FartCommand:AwaitableCommand
    {
        private const string LongFlag = "#long";
        /// <summary>
        /// Remaining wait from Fart, counted down by elapsed milliseconds; for example, 1500
        /// becomes 1483 after a 17 ms frame.
        /// </summary>
        private int duration;

        public FartCommand( Script script,string source,StatementArgs args )
            :base( script, source, args, 1,LongFlag )
        {
            CheckEntity<Character>( 0 );
        }

        protected override void OnExecutionCompleted()
        {
            base.OnExecutionCompleted();
            // The character is resolved again here; ?. skips both calls when it can't be found.
            CheckEntity<Character>( 0 )?.EndActing();
            CheckEntity<Character>( 0 )?.StopMoving();
        }

        protected override void OnExecute()
        {
            var character = CheckEntity<Character>( 0 );
            // A missing character, or one not in the room, leaves duration unset, so there is no
            // wait.
            if (character == null || !character.IsInRoom) return;
            duration = character.Fart( HasFlag( LongFlag ) );
            
            if (duration > 0)
            {
                character.BeginActing();
                character.PlayAnimation( AnimationNames.Fart );
            }
        }

        protected override void OnUpdate( GameTime gameTime )
        {
            base.OnUpdate( gameTime );

            if (duration > 0) duration -= gameTime.ElapsedGameTime.Milliseconds;
        }

        public override bool IsAwaiting => duration > 0;
    }
}
