/*
 * Holds routine name strings as constants visible only inside this assembly, so callers share one
 * spelling instead of repeating literals. Several values use hyphens and differ in wording from
 * their constant names, so when tracing a routine search for the string value as well as the
 * constant.
 */
namespace NineWitches {
	internal static class RoutineNames {
		internal const string AkiroEmptyInventory = "Akiro-EmptyInventory";
		internal const string CannotAbsorbSoul = "CannotAbsorbSoul";
		internal const string CannotExpelSoul = "CannotExpelSoul";
		internal const string ProfessorMapTranceRefusal = "Professor-Map-Trance-Refusal";
		internal const string ProfessorOutcomeRefusal = "Professor-Outcome-Refusal";
		internal const string ProfessorSoulOutcomeRefusal = "ProfessorSoul-Outcome-Refusal";
		internal const string ProfessorSoulSuggestionOutcomeRefusal = "ProfessorSoul-Suggestion-Refusal";
		internal const string UnhandledCompoundOutcome = "Unhandled-Compound-Outcome";
		internal const string UnhandledLookAtOutcome = "Unhandled-LookAt-Outcome";
		internal const string UnhandledOutcome = "Unhandled-Outcome";
		internal const string UnhandledSuggest = "Unhandled-Suggest";
	}
}
