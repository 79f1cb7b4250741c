/*
 * Creates a dynamic thing from a name containing "*" and optionally sets its atlas folder, facing,
 * position, parent and child inventory. The creation runs in the constructor through ExecuteCore,
 * so the thing is made when the statement is built, in a DynamicThings script. Each class that is
 * created, including each inventory child, is first checked by AssertEntityClassCreation.
 */
using Microsoft.Xna.Framework;
using System;

namespace SylaTo.Scripting
{
    [TinyStatement("new-thing", CodingContext.DynamicThings)]
    internal sealed class NewThingCommand : NonAwaitableCommand
    {
        internal NewThingCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1, Statement.AtlasFolderFlag, Statement.FlipFlag, Statement.InventoryFlag, Statement.ParentFlag, Statement.PositionFlag, Statement.TransientFlag)
        {
            // A dynamic name must contain "*". TinyScriptSyntax.GetBaseName derives the class name
            // from it.
            if (!args.Clauses[0].Contains("*"))
            {
                ScriptExceptionBuilder.ThrowInvalidOperationError(this, "Invalid dynamic name.");
            }

            ExecuteCore();
        }

        /// <summary>
        /// Checks three things about the class: it is declared in the script library, it is
        /// instantiable, and the current script is a DynamicThings script. Otherwise it throws a
        /// parse or operation error.
        /// </summary>
        private void AssertEntityClassCreation(string baseName)
        {
            var baseDeclaration = GameSession.Current.ScriptLibrary.GetDeclarationScript(baseName);
            if (baseDeclaration == null)
            {
                ScriptExceptionBuilder.ThrowInvalidOperationError(this, "The entity class '" + baseName + "' is not declared.");
            }

            if (!baseDeclaration.IsInstantiable)
            {
                ScriptExceptionBuilder.ThrowNotInstantiableError(this, baseName);
            }

            if (Script.ScriptType != ScriptType.DynamicThings)
            {
                string msg = "Dynamic entites can only be declared in [DynamicThings] scripts.";
                ScriptExceptionBuilder.ThrowParseError(this, msg);
            }
        }

        private void ExecuteCore()
        {
            AssertEntityClassCreation(TinyScriptSyntax.GetBaseName(Args.Clauses[0]));

            // The transient flag applies to the new thing and also to every child created from the
            // inventory flag.
            Thing t = GameSession.Current.CreateDynamicThing(Args.Clauses[0], HasFlag(Statement.TransientFlag));

            StatementFlag flag;
            flag = Args.Flags.GetFlag(Statement.AtlasFolderFlag);
            if (flag != null)
            {
                t.AtlasFolder = flag.Value;
            }

            if (HasFlag(Statement.FlipFlag))
            {
                t.FaceLeft();
            }
            // The position is assigned whether or not the position flag is present.
            // ParseVector2Flag supplies the value when the flag is absent.
            t.Position = Parser.ParseVector2Flag(this, Statement.PositionFlag);

            flag = Args.Flags.GetFlag(Statement.ParentFlag);
            if (flag != null)
            {
                var parent = CheckEntity<Entity>(flag.Value);
                // The parent is resolved by name, and the new thing is added to its inventory.
                parent.Inventory.Add(t);
            }

            flag = Args.Flags.GetFlag(Statement.InventoryFlag);
            if (flag != null)
            {
                // The inventory flag is a comma-separated list of class names. For example,
                // "key,coin" creates and adds two children in that order.
                string[] entities = flag.Value.Split(',');
                for (int i = 0; i < entities.Length; i++)
                {
                    AssertEntityClassCreation(entities[i]);
                    Thing child = GameSession.Current.CreateDynamicThing(entities[i], HasFlag(Statement.TransientFlag));
                    t.Inventory.Add(child);
                }
            }
        }
    }
}
