/*
 * Implements a room declaration statement that registers a named weather polygon on the owning
 * location. The syntax is a name, the keyword polygon and a point list, all handled in the
 * constructor with no OnExecute override.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the declare-weather-area Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("declare-weather-area", SylaTo.Scripting.CodingContext.RoomDeclaration)]
    internal sealed class DeclareWeatherAreaCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        internal DeclareWeatherAreaCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 3)
        {
            Location location = CheckEntity<Location>(Script.EntityName);
            CheckName(0);
            CheckKeyword(1, "polygon");
            Vector2[] points = Parser.ParseVector2Array(this, 2);
            // Clause 0 becomes the area name.
            location.DeclareWeatherArea(args.Clauses[0], points);
        }
        #endregion Lifecycle
    }
}
