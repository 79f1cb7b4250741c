using System.Globalization;
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Items
{
	/// <summary>
	/// Represents an item that deals damage. A degrading weapon spends one of <see cref="Count"/> per use.
	/// </summary>
	public abstract class Weapon : Item, IAttackDescriptor
	{
		private int count;

		protected Weapon(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Gets or sets a value indicating whether each use spends one of <see cref="Count"/> (ammo, for example).
		/// </summary>
		[TinyProperty(CodingContext.ThingDeclaration)]
		public bool AllowDegradation { get; set; }

		/// <summary>
		/// Gets or sets the uses left, between zero and <see cref="MaximumCount"/>.
		/// </summary>
		[PersistentProperty]
		[TinyProperty]
		public int Count
		{
			get => count;
			set => count = MathHelper.Clamp(value, 0, MaximumCount);
		}

		[TinyProperty(CodingContext.ThingDeclaration)]
		public DiceRoll Damage { get; set; } = DiceRoll.Empty;

		/// <summary>
		/// Gets the uses left as shown on the HUD.
		/// </summary>
		public string DisplayAmount => Count.ToString(CultureInfo.InvariantCulture);

		/// <summary>
		/// Gets or sets the offset of the weapon's icon on the HUD.
		/// </summary>
		[TinyProperty(CodingContext.ThingDeclaration)]
		public Vector2 IconOffset { get; set; }

		[TinyProperty(CodingContext.ThingDeclaration)]
		public ImpactType ImpactType { get; set; } = ImpactType.Light;

		[TinyProperty(CodingContext.ThingDeclaration)]
		public int MaximumCount { get; set; }

		/// <summary>
		/// Gets a value indicating whether the weapon hits at arm's length rather than from afar.
		/// </summary>
		public abstract bool Melee { get; }

		/// <summary>
		/// Gets the character holding the weapon, or null.
		/// </summary>
		public Character Wielder => Parent as Character;

		/// <summary>
		/// Performs one attack.
		/// </summary>
		/// <returns>true if the attack has been made.</returns>
		protected abstract bool Attack();

		/// <summary>
		/// Called when a degrading weapon is used with nothing left.
		/// </summary>
		protected virtual void OnEmpty()
		{
		}

		protected override void OnInstantiated(bool fromSaveFile)
		{
			base.OnInstantiated(fromSaveFile);

			// A new game starts with a full weapon; a loaded one keeps its saved count.
			if (!fromSaveFile)
			{
				Recharge();
			}
		}

		protected sealed override bool OnUse()
		{
			if (AllowDegradation && Count == 0)
			{
				OnEmpty();
				return false;
			}

			if (!Attack())
			{
				return false;
			}

			if (AllowDegradation)
			{
				Count--;
			}

			return true;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			// A held weapon faces where its holder faces.
			if (Wielder != null)
			{
				Effects = Wielder.Effects;
			}
		}

		public override void Recharge()
		{
			Count = MaximumCount;
		}
	}
}
