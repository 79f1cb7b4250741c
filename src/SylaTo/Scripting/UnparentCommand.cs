/*
 * Detaches one or more things from their parents. This happens at once, or, with the deferred
 * flag, through the session's UnparentThingOnExitRoom.
 */
using System.Collections.Generic;

namespace SylaTo.Scripting
{
	[TinyStatement("unparent", CodingContext.Any)]
	internal sealed class UnparentCommand : NonAwaitableCommand
	{
		internal UnparentCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 1, new string[] { DeferredFlag })
		{
			CheckEntities<Thing>(0);
		}

		protected override void OnExecute()
		{
			var deferred = HasFlag(DeferredFlag);

			// Copy of the list, because the queue can change during the iteration
			var sources = new List<Thing>(Parser.ParseEntities<Thing>(this, Args.Clauses[0]));

			for (var i = 0; i < sources.Count; i++)
			{
				// Entries that parse to null are skipped rather than failing the command.
				if (sources[i] != null)
				{
					if (deferred)
					{
						GameSession.Current.UnparentThingOnExitRoom(sources[i]);
					}
					else
					{
						sources[i].Unparent();
					}
				}
			}
		}
	}
}
