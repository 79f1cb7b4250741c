namespace SylaTo.Scripting
{
    /// <summary>
    /// "constant %Name value": later lines of every script read the value wherever a clause (or a
    /// whole flag value) is %Name.
    /// </summary>
    [TinyStatement("constant", CodingContext.Session)]
    internal sealed class DeclareConstantCommand : NonAwaitableCommand
    {
        internal DeclareConstantCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 2)
        {
            var name = args.Clauses[0];
            if (!TinyScript.IsConstant(name) || name.Length < 2)
            {
                ScriptExceptionBuilder.ThrowInvalidConstantNameError(this, name);
            }

            if (GameSession.Current.TinyScript.IsConstantDefined(name))
            {
                ScriptExceptionBuilder.ThrowParseError(this, "The constant '" + name + "' is already declared.");
            }

            GameSession.Current.TinyScript.DeclareConstant(name, args.Clauses[1]);
        }
    }
}
