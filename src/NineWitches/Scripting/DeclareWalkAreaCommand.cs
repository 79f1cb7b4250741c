/*
 * Room-declaration statement that registers a named polygon walk area on the location named by the
 * script. All the work happens in the constructor, when the script is parsed.
 */
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
	[TinyStatement("declare-walk-area", CodingContext.RoomDeclaration)]
	internal sealed class DeclareWalkAreaCommand : NonAwaitableCommand
	{
		private const string AstralFlag = "#astral";

		internal DeclareWalkAreaCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 3, AstralFlag)
		{
			var location = CheckEntity<Location>(Script.EntityName);
			CheckName(0);
			CheckKeyword(1, "polygon");
			// Clause 0 is the area name and clause 2 the polygon points. The #astral flag selects
			// the astral plane, and the earth plane is used otherwise.
			location.DeclareWalkArea(args.Clauses[0], HasFlag(AstralFlag) ? Plane.Astral : Plane.Earth, Parser.ParseVector2Array(this, 2));
		}
	}
}
