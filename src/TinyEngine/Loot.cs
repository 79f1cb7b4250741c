/*
 * Abstract base for a loot entry holding an amount range and a weight; LootTable picks entries by
 * Weight, and RollAmount asks GameHelper.RandomNext for an amount between the two bounds.
 */
namespace TinyEngine
{
    public abstract class Loot
    {
        protected Loot(int minimumAmount, int maximumAmount, int weight)
        {
            MinimumAmount = minimumAmount;
            MaximumAmount = maximumAmount;
            Weight = weight;
        }

        public int MaximumAmount { get; private set; }

        public int MinimumAmount { get; private set; }

        public int RollAmount()
        {
            return GameHelper.RandomNext(MinimumAmount, MaximumAmount);
        }

        public int Weight { get; private set; }
    }
}
