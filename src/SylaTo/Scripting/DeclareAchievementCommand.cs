namespace SylaTo.Scripting
{
    /// <summary>
    /// "achievement Name" in a session script; achievements are numbered in declaration order.
    /// </summary>
    [TinyStatement("achievement", CodingContext.Session)]
    internal sealed class DeclareAchievementCommand : NonAwaitableCommand
    {
        internal DeclareAchievementCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1)
        {
            var name = CheckName(0);
            if (GameSession.Current.GetAchievement(name) != null)
            {
                ScriptExceptionBuilder.ThrowParseError(this, "The achievement '" + name + "' is already declared.");
            }

            GameSession.Current.DeclareAchievement(name);
        }
    }
}
