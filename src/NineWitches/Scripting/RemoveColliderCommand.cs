/*
 * Removes a named collider from a location's walk area. Both arguments are checked when the script
 * is parsed.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
	[TinyStatement("remove-collider", CodingContext.Any)]
	internal sealed class RemoveColliderCommand : NonAwaitableCommand
	{
		internal RemoveColliderCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 2)
		{
			CheckEntity<Location>(0);
			CheckName(1);
		}

		/// <summary>
		/// If the location lookup yields null, the call is skipped and nothing is removed.
		/// </summary>
		protected override void OnExecute() =>
			CheckEntity<Location>(0)?.WalkArea.RemoveCollider(Args.Clauses[1]);
	}
}
