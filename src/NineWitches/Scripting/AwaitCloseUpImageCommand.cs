/*
 * Shows a close-up image on the HUD and makes the script wait while the close-up scene is current.
 */
using NineWitches.UI;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "await-close-up-image", CodingContext.Execution )]
    [ForceAwait]
    internal sealed class AwaitCloseUpImageCommand : AwaitableCommand
    {
        internal AwaitCloseUpImageCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 1, RoomAtlasFlag ) {}

        protected override void OnExecute()
        {
            // With the room atlas flag, the image is looked up in the current location's atlas;
            // otherwise it comes from the UI atlas.
            AtlasImage image = ( HasFlag( RoomAtlasFlag ) ? NWGame.Session.Location.Atlas : NWGame.UIAtlas ).GetImage( Args.Clauses[0] );
            NWGame.Session.HUD.ShowCloseupImage( image );
        }

        public override bool IsAwaiting => TinyGame.Instance.CurrentScene is UICloseupImageScene;
    }
}
