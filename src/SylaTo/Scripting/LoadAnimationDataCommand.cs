/*
 * Loads animation data for the thing whose declaration script contains this statement. It is
 * allowed only in thing declarations and takes no clauses.
 */
namespace SylaTo.Scripting
{
    [TinyStatement("load-animation-data", CodingContext.ThingDeclaration)]
    internal sealed class LoadAnimationDataCommand : NonAwaitableCommand
    {
        internal LoadAnimationDataCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 0, Statement.FileFlag)
        {
            // The target is always the script's own entity, named by Script.EntityName.
            CheckEntity<Thing>(Script.EntityName);
        }

        protected override void OnExecute()
        {
            Thing t = CheckEntity<Thing>(Script.EntityName);
            string file = string.Empty;

            StatementFlag flag = Args.Flags.GetFlag(Statement.FileFlag);
            if (flag != null)
            {
                // Without the file flag the file name stays empty, and the animation data loader
                // decides what an empty name means.
                file = flag.Value;
            }

            GameSession.Current.AnimationData.Load(t, file);
        }
    }
}
