/*
 * Defines the base for script statements that produce a boolean through Evaluate. It also provides
 * a helper that splits an "entity.property" expression into the resolved entity and its registered
 * TinyProperty. While the session is still initializing, an entity macro name may stand in for the
 * entity; it resolves to the first entity of the macro's type.
 */
namespace SylaTo.Scripting
{
    using System;

    public abstract class SelectionStatement : Statement
    {
        public abstract bool Evaluate();

        protected SelectionStatement(Script script, StatementType statementType, string source, StatementArgs args, int clauseCount)
            : base(script, statementType, source, args, clauseCount)
        {
        }

        /// <summary>
        /// The expression needs exactly one dot, so "door.Open" gives two tokens, while "a.b.c" or
        /// "door" is reported through ScriptExceptionBuilder. If no entity can be resolved, both
        /// outputs except the null entity stay null and the method returns without error. An
        /// unknown property on a resolved entity is reported.
        /// </summary>
        protected void ParsePropertyExpression(string expression, out Entity entity, out TinyProperty property)
        {
            if (expression == null)
                throw new ArgumentNullException(nameof(expression));

            // Starts null so callers get a null property whenever the entity lookup fails and the
            // method returns early.
            property = null;
            string[] tokens = expression.Split('.');
            if (tokens.Length != 2)
                ScriptExceptionBuilder.ThrowInvalidPropertyExpressionError(this, expression);

            string entityName = tokens[0];
            string propertyName = tokens[1];

            entity = CheckEntity<Entity>(entityName);
            if (entity == null)
            {
                // The macro fallback is tried only during session initialization and only for
                // names the syntax treats as entity macros.
                if (GameSession.Current.State == GameSessionState.Initializing && TinyScriptSyntax.IsEntityMacroName(tokens[0]))
                {
                    var entityMacro = GameSession.Current.TinyScript.GetEntityMacro(tokens[0]);
                    entity = GameSession.Current.GetFirstEntity(entityMacro.EntityMacroType);
                }
            }

            if (entity == null)
                return;

            property = GameSession.Current.TinyScript.GetProperty(entity.GetType(), propertyName);
            if (property == null)
                ScriptExceptionBuilder.ThrowUnrecognizedPropertyError(this, propertyName);
        }
    }
}
