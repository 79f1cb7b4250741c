/*
 * Implements a declaration statement for a thing's script that registers one arm-animation frame
 * on the character owning that script. All the work happens in the constructor, so the frame is
 * recorded when the statement is built; the class has no OnExecute override.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the declare-arm-frame Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("declare-arm-frame", SylaTo.Scripting.CodingContext.ThingDeclaration)]
    internal sealed class DeclareArmFrameCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        internal DeclareArmFrameCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 1, SylaTo.Scripting.Statement.GripFlag, SylaTo.Scripting.Statement.DurationFlag)
        {
            // The character is looked up by the owning script's entity name, not by a clause.
            Character actor = CheckEntity<Character>(Script.EntityName);
            ArmAnimation animation = Parser.ParseEnum<ArmAnimation>(this, 0);
            // Clause 0 selects the arm animation, while the duration and the grip point come from
            // flags.
            int duration = Parser.ParseInt32Flag(this, SylaTo.Scripting.Statement.DurationFlag);
            Vector2 grip = Parser.ParseVector2Flag(this, SylaTo.Scripting.Statement.GripFlag);
            actor.DeclareArmFrame(animation, duration, grip);
        }
        #endregion Lifecycle
    }
}
