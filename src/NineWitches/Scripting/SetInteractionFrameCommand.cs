/*
 * Implements a thing declaration statement that sets the interaction rectangle of the thing owning
 * the script. It works entirely in the constructor: clause 0 is parsed as a rectangle, and the
 * absolute flag chooses how its coordinates are read.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the set-interaction-frame Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("set-interaction-frame", SylaTo.Scripting.CodingContext.ThingDeclaration)]
    internal sealed class SetInteractionFrameCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        internal SetInteractionFrameCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1, SylaTo.Scripting.Statement.AbsoluteFlag)
        {
            InteractiveThing thing = CheckEntity<InteractiveThing>(Script.EntityName);
            Microsoft.Xna.Framework.Rectangle frame = Parser.ParseRectangle(this, 0);
            thing.InteractionFrameArea = frame;
            // Without the flag the origin is Relative.
            thing.InteractionFrameOrigin = HasFlag(SylaTo.Scripting.Statement.AbsoluteFlag) ? CoordinateOrigin.Absolute : CoordinateOrigin.Relative;
        }
        #endregion Lifecycle
    }
}
