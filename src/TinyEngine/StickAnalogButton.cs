using System;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
	/// <summary>
	/// Turns a thumbstick into a d-pad for menus. A direction reports once when the stick is
	/// pushed past half way, then every AutoRepeatRate ms while held (0: no repeat). Call
	/// Update once per frame; the Is... queries then report the same result until the next Update.
	/// </summary>
	public sealed class StickAnalogButton
	{
		private const float Threshold = 0.5f;

		private enum Direction { None, Up, Down, Left, Right }

		private static readonly int PlayerCount = Enum.GetValues(typeof(PlayerIndex)).Length;

		private readonly Direction[] held = new Direction[PlayerCount];
		private readonly bool[] fired = new bool[PlayerCount];
		private readonly int[] repeatTime = new int[PlayerCount];

		public StickAnalogButton(AnalogButtonSide side)
		{
			Side = side;
		}

		public AnalogButtonSide Side { get; }

		/// <summary>Milliseconds between repeats while the stick is held; 0 turns repeating off.</summary>
		public int AutoRepeatRate { get; set; }

		public bool IsUp(PlayerIndex playerIndex) => IsFired(playerIndex, Direction.Up);

		public bool IsDown(PlayerIndex playerIndex) => IsFired(playerIndex, Direction.Down);

		public bool IsLeft(PlayerIndex playerIndex) => IsFired(playerIndex, Direction.Left);

		public bool IsRight(PlayerIndex playerIndex) => IsFired(playerIndex, Direction.Right);

		public void Update(GameTime gameTime)
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				var sticks = InputEngine.GetGamePadState(i).ThumbSticks;
				Vector2 stick = Side == AnalogButtonSide.Left ? sticks.Left : sticks.Right;
				Direction direction = Direction.None;
				// The dominant axis decides, so a diagonal push gives one direction.
				if (Math.Abs(stick.X) >= Math.Abs(stick.Y))
				{
					if (stick.X > Threshold) direction = Direction.Right;
					else if (stick.X < -Threshold) direction = Direction.Left;
				}
				else
				{
					// The thumbstick Y axis points up.
					if (stick.Y > Threshold) direction = Direction.Up;
					else if (stick.Y < -Threshold) direction = Direction.Down;
				}

				fired[i] = false;
				if (direction != held[i])
				{
					held[i] = direction;
					fired[i] = direction != Direction.None;
					repeatTime[i] = 0;
				}
				else if (direction != Direction.None && AutoRepeatRate > 0)
				{
					repeatTime[i] += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
					if (repeatTime[i] >= AutoRepeatRate)
					{
						repeatTime[i] -= AutoRepeatRate;
						fired[i] = true;
					}
				}
			}
		}

		private bool IsFired(PlayerIndex playerIndex, Direction direction) =>
			!InputEngine.IsSuspended && fired[(int)playerIndex] && held[(int)playerIndex] == direction;
	}
}
