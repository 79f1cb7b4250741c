namespace TinyEngine
{
    /// <summary>
    /// Contain the logic for rolling dices.
    /// </summary>
    public sealed class Dice
    {
        /// <summary>
        /// Initializes a new instance of the Dice class.
        /// </summary>
        /// <param name="sides">The number of sides of the dice. A side of 0 is valid and the result is always the sum of modifier.</param>
        public Dice(int sides)
        {
            // Sides is not validated here. With 0 sides every roll returns just the modifier.
            Sides = sides;
        }

        #region Methods

        /// <summary>
        /// Rolls a dice without modifiers.
        /// </summary>
        public int Roll()
        {
            return Roll(0);
        }

        /// <summary>
        /// Rolls a dice with optional modifier.
        /// </summary>
        public int Roll(int modifier)
        {
            // Example: a six-sided dice rolled with modifier 2 returns GameHelper.RandomNext(1, 6)
            // plus 2.
            return Sides == 0 ? modifier : GameHelper.RandomNext(1, Sides) + modifier;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the number of sides of the dice.
        /// </summary>
        public int Sides { get; private set; }

        #endregion Properties
    }
}
