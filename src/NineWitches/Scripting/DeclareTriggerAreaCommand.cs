/*
 * Implements a room declaration statement that defines a named polygon on the owning location,
 * tied to a routine script. The syntax is a name, the keyword routine, the routine, the keyword
 * polygon, then the points. The constructor builds the trigger through DeclareTrigger and then
 * sets its switch state and once behavior from flags.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the declare-trigger-area Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("declare-trigger-area", SylaTo.Scripting.CodingContext.RoomDeclaration)]
    internal sealed class DeclareTriggerAreaCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Constants

        /// <summary>
        /// This flag selects the plane the trigger belongs to.
        /// </summary>
        private const string PlaneFlag = "#plane";

        #endregion Constants

        #region Lifecycle

        internal DeclareTriggerAreaCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 5, SylaTo.Scripting.Statement.NoAwaitFlag, SylaTo.Scripting.Statement.OnceFlag, PlaneFlag, SylaTo.Scripting.Statement.StateFlag)
        {
            Location location = CheckEntity<Location>(Script.EntityName);
            CheckName(0);
            CheckKeyword(1, "routine");
            // CheckRoutine resolves clause 2 to the script the trigger will run.
            Script routine = CheckRoutine(2);
            CheckKeyword(3, "polygon");
            Vector2[] points = Parser.ParseVector2Array(this, 4);
            // The plane defaults to Earth and the state to On when their flags are absent.
            Plane plane = Parser.ParseEnumFlag<Plane>(this, PlaneFlag, Plane.Earth);
            TinyEngine.SwitchState state = Parser.ParseEnumFlag<SwitchState>(this, SylaTo.Scripting.Statement.StateFlag, SwitchState.On);
            // The fourth argument is true unless the no-await flag is given, so by default the
            // routine is awaited.
            TriggerArea trigger = location.DeclareTrigger(args.Clauses[0], plane, routine, !HasFlag(SylaTo.Scripting.Statement.NoAwaitFlag), points);
            trigger.State = state;
            // Once is true only when the once flag is present.
            trigger.Once = HasFlag(SylaTo.Scripting.Statement.OnceFlag);
        }
        #endregion Lifecycle
    }
}
