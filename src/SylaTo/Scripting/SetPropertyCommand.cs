/*
 * Handles "target = value", "target += value" and "target -= value". At construction it finds the
 * target's type from an entity, the session, or a "$" entity macro. It then checks that the
 * property exists and is allowed in the script's coding context, and passes the right-hand clause
 * to SetValue with a null instance. At execution it resolves the instance again. For += and -= on
 * int or float properties, it reads the current value, applies the number, and writes the result
 * back as text through SetValue.
 */
namespace SylaTo.Scripting
{
    using System;
    using System.Globalization;

    [TinyStatement("=>", CodingContext.Any)]
    internal sealed class SetPropertyCommand : NonAwaitableCommand
    {
        internal SetPropertyCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 3)
        {
            // Clause 0 is the target, clause 1 must be one of the three operators, and clause 2 is
            // the value.
            CheckKeyword(1, "=", "+=", "-=");
            object instance;
            string propertyName;
            ParseProperty(args.Clauses[0], true, out instance, out propertyName);
            Type instanceType = null;
            // When no entity resolves yet, a "$"-prefixed target supplies the type through its
            // macro. For example, "$hero.Speed" looks up the type of "$hero".
            if (instance != null)
            {
                instanceType = instance.GetType();
            }
            else if (args.Clauses[0].StartsWith("$", StringComparison.OrdinalIgnoreCase))
            {
                // Entity macros: the text up to the first dot
                string entityMacroName = args.Clauses[0].Substring(0, args.Clauses[0].IndexOf(".", StringComparison.OrdinalIgnoreCase));
                instanceType = GameSession.Current.TinyScript.GetTypeFromEntityMacro(entityMacroName);
            }

            TinyProperty progValue = GameSession.Current.TinyScript.GetProperty(instanceType, propertyName);
            if (progValue == null)
                ScriptExceptionBuilder.ThrowUnrecognizedPropertyError(this, propertyName);

            TinyScript.CheckCodingContext(progValue.Name, progValue.Context, script.ScriptType);
            progValue.SetValue(this, null, args.Clauses[2]);
        }

        /// <summary>
        /// Splits a property reference. "Session.Volume" yields GameSession.Current and "Volume",
        /// and "door.Open" yields the entity door and "Open". Text starting with "-", ".", a quote
        /// or a digit returns false, so numbers and strings are not read as paths. A dotless left
        /// operand refers to the script's own entity. Only the first two dot segments are used.
        /// </summary>
        private bool ParseProperty(string value, bool isLeftOperand, out object instance, out string propertyName)
        {
            instance = null;
            propertyName = null;
            if (value.Contains("."))
            {
                if (value.StartsWith("-", StringComparison.Ordinal) || value.StartsWith(".", StringComparison.Ordinal))
                    return false;

                if (value.StartsWith("\"", StringComparison.Ordinal) || Char.IsNumber(value, 0))
                    return false;

                string[] vals = value.Split('.');
                // The nameof expression is the text "Session", so that word selects the game
                // session instead of an entity.
                if (vals[0] == nameof(CodingContext.Session))
                    instance = GameSession.Current;
                else
                    instance = CheckEntity<Entity>(vals[0]);

                propertyName = vals[1];
            }
            else if (isLeftOperand)
            {
                instance = CheckEntity<Entity>(Script.EntityName);
                propertyName = value;
            }
            else
            {
                // A dotless right operand is not a property reference.
                return false;
            }

            return true;
        }

        protected override void OnExecute()
        {
            object instance;
            string propertyName;
            ParseProperty(Args.Clauses[0], true, out instance, out propertyName);
            // An entity that no longer resolves at run time makes the statement a silent no-op.
            if (instance == null)
                return;

            TinyProperty progValue = GameSession.Current.TinyScript.GetProperty(instance.GetType(), propertyName);

            string operatorValue = Args.Clauses[1];
            string rhs = Args.Clauses[2];

            // a += 10
            if (operatorValue != "=")
            {
                // Compound operators combine values only for int and float properties. For any
                // other type, rhs stays the raw clause.
                if (progValue.PropertyType == typeof(int))
                {
                    int value = (int)progValue.GetValue(instance);
                    if (operatorValue == "-=")
                        value -= Parser.ParseInt32(this, 2);
                    else
                        value += Parser.ParseInt32(this, 2);

                    // Example: current value 7 with "-= 3" gives 4, passed on as "4".
                    rhs = value.ToString(CultureInfo.InvariantCulture);
                }
                else if (progValue.PropertyType == typeof(float))
                {
                    float value = (float)progValue.GetValue(instance);
                    if (operatorValue == "-=")
                        value -= Parser.ParseFloat(this, 2);
                    else
                        value += Parser.ParseFloat(this, 2);

                    // Invariant culture makes the text use a dot decimal separator whatever the
                    // current culture is, for example "1.5".
                    rhs = value.ToString(CultureInfo.InvariantCulture);
                }
            }

            progValue.SetValue(this, instance, rhs);
        }
    }
}
