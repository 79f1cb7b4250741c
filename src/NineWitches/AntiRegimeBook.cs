using SylaTo.Scripting;

namespace NineWitches
{
	/// <summary>
	/// Represents a banned book; burning it in a <see cref="Props.Flammenbuch"/> pays its coin reward.
	/// </summary>
	[TinyEntity]
	public sealed class AntiRegimeBook : InventoryObject
	{
		public AntiRegimeBook(string name)
			: base(name)
		{
		}

		[TinyProperty(CodingContext.ThingDeclaration)]
		public AntiRegimeBookColor BookColor { get; set; }

		/// <summary>
		/// Gets or sets the number of coins paid for burning the book.
		/// </summary>
		[TinyProperty(CodingContext.ThingDeclaration)]
		public int CoinReward { get; set; } = 10;
	}
}
