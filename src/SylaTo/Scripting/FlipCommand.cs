/*
 * Flips every thing named by the single clause horizontally. This is allowed in any coding
 * context.
 */
using System.Linq;

namespace SylaTo.Scripting
{
    [TinyStatement("flip", CodingContext.Any)]
    internal sealed class FlipCommand : NonAwaitableCommand
    {
        internal FlipCommand(Script script, string source, StatementArgs args)
            : base(script, source, args, 1)
        {
            CheckEntities<Thing>(args.Clauses[0]);
        }

        protected override void OnExecute()
        {
            Thing[] things = CheckEntities<Thing>(Args.Clauses[0]);
            foreach (Thing t in things)
            {
                // Entries that resolve to null are skipped, so the other things still flip.
                t?.FlipHorizontally();
            }
        }
    }
}
