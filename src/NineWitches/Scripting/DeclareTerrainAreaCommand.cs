/*
 * Implements a room declaration statement that defines a named terrain polygon on the owning
 * location. The syntax is a name, the keyword terrain, a terrain kind, the keyword polygon, then
 * the points. It runs entirely in the constructor, and flags can set a speed factor or start the
 * area disabled.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the declare-terrain-area Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("declare-terrain-area", SylaTo.Scripting.CodingContext.RoomDeclaration)]
    internal sealed class DeclareTerrainAreaCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        internal DeclareTerrainAreaCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 5, SylaTo.Scripting.Statement.DisabledFlag, SylaTo.Scripting.Statement.SpeedFactorFlag)
        {
            Location location = CheckEntity<Location>(Script.EntityName);
            CheckName(0);
            CheckKeyword(1, "terrain");
            TerrainKind terrainKind = Parser.ParseEnum<TerrainKind>(this, 2);
            CheckKeyword(3, "polygon");
            Vector2[] points = Parser.ParseVector2Array(this, 4);
            // Without the flag the speed factor defaults to 1f.
            float speedFactor = Parser.ParseFloatFlag(this, SylaTo.Scripting.Statement.SpeedFactorFlag, 1f);
            TerrainArea terrainArea = location.DeclareTerrainArea(args.Clauses[0], terrainKind, speedFactor, points);
            // The area is enabled unless the disabled flag is present, and this is set on the area
            // that DeclareTerrainArea returns.
            terrainArea.IsEnabled = !HasFlag(SylaTo.Scripting.Statement.DisabledFlag);
        }
        #endregion Lifecycle
    }
}
