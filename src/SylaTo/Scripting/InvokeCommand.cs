/*
 * Lets a script call a parameterless method on an entity, on the session, or on the script's own
 * entity. The constructor checks the "()" suffix and resolves the target type. It then confirms
 * the method exists, using the entity's runtime type or, for a "$" macro, the type the macro
 * stands for. Execution resolves the target again through ParseMethod and invokes the method. It
 * returns quietly if the target is null.
 */
using System;

namespace SylaTo.Scripting
{
    [TinyStatement("invoke", CodingContext.Any)]
    internal sealed class InvokeCommand : NonAwaitableCommand
    {
        internal InvokeCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1)
        {
            if (!args.Clauses[0].EndsWith("()", StringComparison.Ordinal))
            {
                string msg = "Not a valid method name. You can only call parameterless methods. The name of the method must end with '()'";
                ScriptExceptionBuilder.ThrowParseError(this, msg);
            }

            // ParseMethod strips the "()" from the method name. The lookups below therefore use
            // the bare name.
            ParseMethod(out object instance, out string methodName);

            Type type = null;
            if (instance != null)
            {
                type = instance.GetType();
            }
            else if (args.Clauses[0].StartsWith("$", StringComparison.OrdinalIgnoreCase))
            {
                // null type, but an entity macro has been passed, so get the type of the macro
                string macroname;
                // The macro name is the text before the first "."; for example "$hero.Jump()"
                // gives "$hero".
                macroname = args.Clauses[0].Substring(0, args.Clauses[0].IndexOf(".", StringComparison.OrdinalIgnoreCase));
                type = GameSession.Current.TinyScript.GetTypeFromEntityMacro(macroname);
            }

            // A null type is passed when the target resolves to null and is not a "$" macro.
            if (GameSession.Current.TinyScript.GetMethod(type, methodName) == null)
            {
                ScriptExceptionBuilder.ThrowUnrecognizedPropertyError(this, methodName);
            }
        }

        /// <summary>
        /// Splits "target.Method()" into a target and a method name. With a dot, the part before it
        /// is either the session (when it equals the Session enum name) or an entity name. Without
        /// a dot, the script's own entity is the target. For example, "door.Open()" gives the door
        /// entity and "Open".
        /// </summary>
        private void ParseMethod(out object instance, out string methodName)
        {
            if (Args.Clauses[0].Contains("."))
            {
                string[] parts = Args.Clauses[0].Split('.');
                if (parts[0] == CodingContext.Session.ToString())
                {
                    instance = GameSession.Current;
                }
                else
                {
                    instance = CheckEntity<Entity>(parts[0]);
                }
                // Only the first two dot-separated parts are used.
                methodName = parts[1];
            }
            else
            {
                instance = CheckEntity<Entity>(Script.EntityName);
                methodName = Args.Clauses[0];
            }

            // removes '()' from method name
            methodName = methodName.Substring(0, methodName.Length - 2);
        }

        protected override void OnExecute()
        {
            ParseMethod(out object instance, out string methodName);

            // An unresolved target is not an error at execution; the call is simply skipped.
            if (instance == null)
            {
                return;
            }

            // The method is looked up on the instance's runtime type, which may differ from the
            // type checked at build time.
            var method = GameSession.Current.TinyScript.GetMethod(instance.GetType(), methodName);
            if (method == null)
            {
                ScriptExceptionBuilder.ThrowUnrecognizedPropertyError(this, methodName);
                return;
            }
            method.Invoke(instance);
        }
    }
}
