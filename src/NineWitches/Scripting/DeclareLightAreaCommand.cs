/*
 * Room declaration statement that creates a light area on the script's own location from a name, a
 * direction, a color and a polygon. All of its work is done in the constructor, while the script
 * is built, with no execution step. The area starts visible unless the hidden flag is given.
 */
#nullable disable

using SylaTo.Scripting;
using Microsoft.Xna.Framework;

namespace NineWitches.Scripting;

[TinyStatement("declare-light-area", CodingContext.RoomDeclaration)]
internal sealed class DeclareLightAreaCommand : NonAwaitableCommand
{
    internal DeclareLightAreaCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 7, Statement.HiddenFlag)
    {
        var location = CheckEntity<Location>(Script.EntityName);

        CheckName(0);
        CheckKeyword(1, "direction");
        var direction = Parser.ParseEnum<LightDirection>(this, 2);

        CheckKeyword(3, "color");
        var color = Parser.ParseColor(this, 4);

        CheckKeyword(5, "polygon");
        var polygon = Parser.ParseVector2Array(this, 6);

        var lightArea = location.DeclareLightArea(args.Clauses[0], direction, color, polygon);
        lightArea.IsVisible = !HasFlag(Statement.HiddenFlag);
    }
}
