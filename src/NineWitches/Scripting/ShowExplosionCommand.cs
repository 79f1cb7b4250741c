/*
 * Takes an explosion effect from the session's pool, starts it at an entity's position with a kind
 * and a magnitude, and attaches it to that entity.
 */
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
	[TinyStatement("show-explosion", CodingContext.Execution)]
	internal sealed class ShowExplosionCommand : NonAwaitableCommand
	{
		public ShowExplosionCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 5)
		{
			// The required layout is: entity, the keyword kind, the kind, the keyword magnitude,
			// and the magnitude.
			CheckEntity<Thing25D>(0);
			CheckKeyword(1, "kind");
			Parser.ParseEnum<ExplosionKind>(this, 2);
			CheckKeyword(3, "magnitude");
			Parser.ParseEnum<ExplosionMagnitude>(this, 4);
		}

		protected override void OnExecute()
		{
			var thing = CheckEntity<Thing25D>(0);
			if (thing == null)
				return;

			// When Pop yields null, no explosion is shown and the statement has no effect.
			var effect = NWGame.Session.Explosions.Pop();

			if (effect != null)
			{
				effect.Start(thing.Position, Parser.ParseEnum<ExplosionKind>(this, 2), Parser.ParseEnum<ExplosionMagnitude>(this, 4));
				thing.AddVisualEffect(effect);
			}
		}
	}
}
