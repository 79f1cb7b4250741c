using System;

namespace TinyEngine
{
	/// <summary>
	/// One shared <see cref="Dice"/> for each <see cref="DiceName"/>.
	/// </summary>
	public static class DiceBag
	{
		private static readonly Dice[] dices =
		{
			new Dice(4), new Dice(6), new Dice(8), new Dice(10), new Dice(12), new Dice(20), new Dice(100),
		};

		/// <summary>Gets the ten-sided dice (rolls 1 to 10).</summary>
		public static Dice Dice10 => GetDice(DiceName.d10);

		public static Dice GetDice(DiceName name)
		{
			if ((int)name < 0 || (int)name >= dices.Length)
				throw new ArgumentOutOfRangeException(nameof(name));
			return dices[(int)name];
		}
	}
}
