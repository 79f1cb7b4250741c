using System;

namespace SylaTo.Scripting
{
    /// <summary>
    /// The generic condition: "if Owner.Property op value", where the owner is an entity, an
    /// entity macro or Session and op one of == != &lt; &lt;= &gt; &gt;= (the value is written as
    /// for "=>"), or "if Thing in|not-in Entity", true when the thing is (not) in the entity's
    /// inventory.
    /// </summary>
    [TinyStatement("if", CodingContext.Any)]
    internal sealed class IfStatement : ConditionalStatement
    {
        internal IfStatement(Script script, string source, StatementArgs args)
            : base(script, StatementType.If, source, args)
        {
            if (TinyScript.IsMembershipOp(args.Clauses[1]))
            {
                CheckEntity<Thing>(0);
                CheckEntity<Entity>(2);
                return;
            }

            var op = Parser.ParseComparisonOperator(this, args.Clauses[1]);
            if (!TinyScriptSyntax.IsPropertyExpression(args.Clauses[0]))
            {
                ScriptExceptionBuilder.ThrowInvalidPropertyExpressionError(this, args.Clauses[0]);
            }

            if (Parser.TryParsePropertyExpression(this, args.Clauses[0], out var instance, out var property))
            {
                property.ParseValue(this, null, args.Clauses[2]);
                if (op != ComparisonOperator.Equality && op != ComparisonOperator.Inequality
                    && !typeof(IComparable).IsAssignableFrom(property.PropertyType))
                {
                    ScriptExceptionBuilder.ThrowUnrecognizedConditionalOperatorError(this, args.Clauses[1]);
                }
            }
            else if (instance != null)
            {
                ScriptExceptionBuilder.ThrowUnrecognizedPropertyError(this, args.Clauses[0].Split('.')[1]);
            }
        }

        /// <summary>
        /// An owner that resolves to null at execution makes the condition false.
        /// </summary>
        public override bool Evaluate()
        {
            if (TinyScript.IsMembershipOp(Args.Clauses[1]))
            {
                var thing = CheckEntity<Thing>(0);
                var owner = CheckEntity<Entity>(2);
                var isIn = thing != null && owner != null && owner.Inventory.Contains(thing);
                return isIn == (Args.Clauses[1] == "in");
            }

            if (!Parser.TryParsePropertyExpression(this, Args.Clauses[0], out var instance, out var property))
            {
                return false;
            }

            var left = property.GetValue(instance);
            var right = property.ParseValue(this, instance, Args.Clauses[2]);
            var op = Parser.ParseComparisonOperator(this, Args.Clauses[1]);
            if (op == ComparisonOperator.Equality || op == ComparisonOperator.Inequality)
            {
                return Equals(left, right) == (op == ComparisonOperator.Equality);
            }

            // A null value orders before any other.
            var order = left == null ? (right == null ? 0 : -1) : ((IComparable)left).CompareTo(right);
            switch (op)
            {
                case ComparisonOperator.Less:
                    return order < 0;
                case ComparisonOperator.LessThan:
                    return order <= 0;
                case ComparisonOperator.Greater:
                    return order > 0;
                default:
                    return order >= 0;
            }
        }
    }
}
