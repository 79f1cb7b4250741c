/*
 * Shows a HUD subtitle from a quoted-string clause, with an optional localization id.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "show-subtitle", CodingContext.Execution )]
    internal sealed class ShowSubtitleCommand : LocalizableCommand
    {
        internal ShowSubtitleCommand( Script script, string source, StatementArgs args )
            : base( script, source, args, 1, LocalizationIdFlag ) => Parser.ParseQuotedString( this, 0 );

        protected override int TextClauseIndex => 0;

        protected override void OnExecute()
        {
            // Rechecks the quoted string; GetDisplayText reads the text through TextClauseIndex,
            // which is 0.
            Parser.ParseQuotedString( this, 0 );
            NWGame.Session.HUD.Subtitle.Show( GetDisplayText() );
        }
    }
}
