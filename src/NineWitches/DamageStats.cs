/*
 * Carries one hit's attacker, impact type, melee flag and damage amount, and keeps the amount at
 * zero or above.
 */
using static System.Math;

namespace NineWitches
{
	public sealed class DamageStats
	{
		private int amount;

		public DamageStats(DamageableThing attacker, bool melee)
			: this(attacker, ImpactType.None, 0, melee)
		{
		}

		public DamageStats(DamageableThing attacker, ImpactType impactType, int amount, bool melee)
		{
			Attacker = attacker;
			ImpactType = impactType;
			Amount = amount;
			Melee = melee;
		}

		public int Amount
		{
			get { return amount; }
			set
			{
				if (value != amount)
				{
					// A negative value such as -5 is stored as 0, and a value equal to the current
					// one is ignored.
					amount = Max(0, value);
				}
			}
		}

		public DamageableThing Attacker { get; private set; }

		public ImpactType ImpactType { get; set; }

		public bool Melee { get; private set; }
	}
}
