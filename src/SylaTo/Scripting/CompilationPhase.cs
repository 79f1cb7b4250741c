/*
 * Compilation phases, None first, then declarations, dynamic things, routines and outcomes.
 */
namespace SylaTo.Scripting
{
	public enum CompilationPhase
	{
		None,
		Declarations,
		DynamicThings,
		Routines,
		Outcomes,
	}
}
