using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	/// <summary>
	/// Represents the passports of the Professor and Akiro; each carries a number, drawn at random for a new game.
	/// </summary>
	[TinyEntity]
	public sealed class Passports : InventoryObject
	{
		private static readonly Int32Range NumberRange = new Int32Range(100000, 999999);

		public Passports(string name)
			: base(name)
		{
		}

		[PersistentProperty]
		[TinyProperty(CodingContext.Any)]
		public int AkiroNumber { get; set; }

		[PersistentProperty]
		[TinyProperty(CodingContext.Any)]
		public int ProfessorNumber { get; set; }

		protected override void OnInstantiated(bool fromSaveFile)
		{
			base.OnInstantiated(fromSaveFile);

			// Saved games keep their numbers; the two passports never share one.
			if (!fromSaveFile)
			{
				ProfessorNumber = NumberRange.Random();
				do
				{
					AkiroNumber = NumberRange.Random();
				}
				while (AkiroNumber == ProfessorNumber);
			}
		}
	}
}
