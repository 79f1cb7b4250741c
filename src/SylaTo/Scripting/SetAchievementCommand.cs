namespace SylaTo.Scripting
{
    /// <summary>
    /// "set-achievement Name to true|false" completes (or clears) a declared achievement; the
    /// SynchronizeAchievements routine uses it to rebuild achievement state from tags.
    /// </summary>
    [TinyStatement("set-achievement", CodingContext.Any)]
    internal sealed class SetAchievementCommand : NonAwaitableCommand
    {
        internal SetAchievementCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 3)
        {
            var name = CheckName(0);
            if (GameSession.Current.GetAchievement(name) == null)
            {
                ScriptExceptionBuilder.ThrowUnrecognizedAchievementError(this, name);
            }

            CheckKeyword(1, "to");
            Parser.ParseBoolean(this, 2);
        }

        protected override void OnExecute()
        {
            GameSession.Current.GetAchievement(Args.Clauses[0]).IsCompleted = Parser.ParseBoolean(this, 2);
        }
    }
}
