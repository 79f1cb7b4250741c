/*
 * Clears the equipped item of a named character, and plays the unequip sound only when that
 * character is the current avatar.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
	[TinyStatement("unequip", CodingContext.Any)]
	internal sealed class UnequipCommand : NonAwaitableCommand
	{
		public UnequipCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 1)
		{
			CheckEntity<Character>(0);
		}

		protected override void OnExecute()
		{
			var character = CheckEntity<Character>(0);
			if (character != null)
			{
				character.Item = null;
				// Other characters are unequipped silently.
				if (NWGame.Session.Avatar == character)
					character.PlaySoundCue(SoundCueName.UnequipItem);
			}
		}
	}
}
