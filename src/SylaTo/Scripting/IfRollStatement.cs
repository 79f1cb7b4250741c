/*
 * Rolls a named die and compares the result with an integer using a comparison operator. Every
 * evaluation rolls again, so repeated tests of the same statement can disagree.
 */
using TinyEngine;

namespace SylaTo.Scripting
{
    [TinyStatement("if-roll", CodingContext.Any)]
    internal sealed class IfRollStatement : ConditionalStatement
    {
        internal IfRollStatement(Script script, string source, StatementArgs args)
            : base(script, StatementType.If, source, args)
        {
            // Clauses are the die name, the operator and the integer to compare against.
            Parser.ParseEnum<DiceName>(this, 0);
            Parser.ParseComparisonOperator(this, args.Clauses[1]);
            Parser.ParseInt32(this, 2);
        }

        /// <summary>
        /// Maps each operator to a comparison of the roll (left) against the script value (right).
        /// For example, a roll of 4 with GreaterThan and 4 gives 4 &gt;= 4, which is true. With
        /// Greater the same roll is false.
        /// </summary>
        private bool EvaluateCore(ComparisonOperator op, int leftOperand, int rightOperand)
        {
            switch (op)
            {
                case ComparisonOperator.Inequality:
                    return leftOperand != rightOperand;
                case ComparisonOperator.Greater:
                    return leftOperand > rightOperand;
                case ComparisonOperator.GreaterThan:
                    return leftOperand >= rightOperand;
                case ComparisonOperator.Less:
                    return leftOperand < rightOperand;
                case ComparisonOperator.LessThan:
                    return leftOperand <= rightOperand;
                // Any operator not listed above, including equality, falls back to an equality
                // test.
                default:
                    return leftOperand == rightOperand;
            }
        }

        public override bool Evaluate()
        {
            DiceName diceName = Parser.ParseEnum<DiceName>(this, 0);

            var dice = DiceBag.GetDice(diceName);

            ComparisonOperator op = Parser.ParseComparisonOperator(this, Args.Clauses[1]);
            // The roll happens here, after the operator has been parsed.
            return EvaluateCore(op, dice.Roll(), Parser.ParseInt32(this, 2));
        }
    }
}
