/*
 * Makes a character use its item. With a duration flag, UseItem is repeated every update until
 * that many milliseconds have elapsed. The script waits while the character is in its use-item
 * state or time remains.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
	[TinyStatement("use-item", CodingContext.Execution)]
	internal sealed class UseItemCommand : AwaitableCommand
	{
		private Character character;
		private int duration;

		public UseItemCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 1, DurationFlag)
		{
			CheckEntity<Character>(0);
			Parser.ParseInt32Flag(this, DurationFlag);
		}

		protected override void OnExecute()
		{
			character = CheckEntity<Character>(0);
			character?.UseItem();
			// The default of -1 means the item is used once with no repeat loop.
			duration = Parser.ParseInt32Flag(this, DurationFlag, -1);
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			if (duration > 0)
			{
				// For example, 1000 with 16 ms frames reaches zero or below after 63 updates.
				duration -= gameTime.ElapsedGameTime.Milliseconds;
				character?.UseItem();
			}
		}

		public override bool IsAwaiting => character?.CharacterState is CharacterUseItemState || duration > 0;
	}
}
