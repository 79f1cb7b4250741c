/*
 * Three script enums: script types, statement types including If, Else and Endif markers, and
 * outcome types Default, Compound and State.
 */
namespace SylaTo.Scripting
{
	public enum ScriptType
	{
		Session,
		DynamicThings,
		Room,
		Thing,
		LoadThing,
		EnterRoom,
		ExitRoom,
		Outcome,
		Routine,
	}

	public enum StatementType
	{
		If,
		Else,
		Endif,
		Restart,
		Return,
		AwaitableCommand,
		NonAwaitableCommmand,
	}

	public enum OutcomeType
	{
		Default,
		Compound,
		State,
	}
}
