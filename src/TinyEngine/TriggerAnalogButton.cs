using System;
using Microsoft.Xna.Framework;

namespace TinyEngine
{
	/// <summary>
	/// Turns an analog trigger into a button. IsPressed reports once when the trigger is pulled
	/// past half way, then every AutoRepeatRate ms while held (0: no repeat). Call Update once
	/// per frame; IsPressed then reports the same result until the next Update.
	/// </summary>
	public sealed class TriggerAnalogButton
	{
		private const float Threshold = 0.5f;

		private static readonly int PlayerCount = Enum.GetValues(typeof(PlayerIndex)).Length;

		private readonly bool[] held = new bool[PlayerCount];
		private readonly bool[] fired = new bool[PlayerCount];
		private readonly int[] repeatTime = new int[PlayerCount];

		public TriggerAnalogButton(AnalogButtonSide side)
		{
			Side = side;
		}

		public AnalogButtonSide Side { get; }

		/// <summary>Milliseconds between repeats while the trigger is held; 0 turns repeating off.</summary>
		public int AutoRepeatRate { get; set; }

		public bool IsPressed(PlayerIndex playerIndex) => !InputEngine.IsSuspended && fired[(int)playerIndex];

		public void Update(GameTime gameTime)
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				var triggers = InputEngine.GetGamePadState(i).Triggers;
				bool down = (Side == AnalogButtonSide.Left ? triggers.Left : triggers.Right) > Threshold;

				fired[i] = false;
				if (down != held[i])
				{
					held[i] = down;
					fired[i] = down;
					repeatTime[i] = 0;
				}
				else if (down && AutoRepeatRate > 0)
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
	}
}
