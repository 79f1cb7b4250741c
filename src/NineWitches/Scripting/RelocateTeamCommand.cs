/*
 * Script statement that moves the team to a given position with an optional orientation, Default
 * when the flag is absent. The position is checked when the script is built and parsed again when
 * it runs.
 */
using SylaTo;
using SylaTo.Scripting;
using Microsoft.Xna.Framework;

namespace NineWitches.Scripting;

[TinyStatement("relocate-team")]
internal sealed class RelocateTeamCommand : NonAwaitableCommand
{
    public RelocateTeamCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 1, Statement.OrientationFlag)
    {
        Parser.ParseVector2(this, 0);
        Parser.ParseEnumFlag<LocationOrientation>(this, Statement.OrientationFlag);
    }

    protected override void OnExecute()
    {
        Vector2 position = Parser.ParseVector2(this, 0);
        LocationOrientation orientation = Parser.ParseEnumFlag(this, Statement.OrientationFlag, LocationOrientation.Default);

        NWGame.Session.RelocateTeam(position, orientation);
    }
}
