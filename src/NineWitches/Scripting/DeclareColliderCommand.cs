/*
 * Implements a room declaration statement that adds a named polygon collider, with an optional
 * level flag, to the owning location's walk area. The syntax is a name, the keyword polygon, then
 * the point list. All of it runs in the constructor.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the declare-collider Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("declare-collider", SylaTo.Scripting.CodingContext.RoomDeclaration)]
    internal sealed class DeclareColliderCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        internal DeclareColliderCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 3, SylaTo.Scripting.Statement.LevelFlag)
        {
            Location location = CheckEntity<Location>(Script.EntityName);
            // The walk area must already exist, so this statement has to come after its
            // declaration; otherwise a parse error names the location.
            if (location.WalkArea == null) ScriptExceptionBuilder.ThrowParseError(this, "The location '" + location.Name + "' has no walk area declared.");
            CheckName(0);
            CheckKeyword(1, "polygon");
            int level = Parser.ParseInt32Flag(this, SylaTo.Scripting.Statement.LevelFlag);
            Vector2[] points = Parser.ParseVector2Array(this, 2);
            // Clause 0, already validated by CheckName, is used directly as the collider name.
            location.WalkArea.AddCollider(args.Clauses[0], level, points);
        }
        #endregion Lifecycle
    }
}
