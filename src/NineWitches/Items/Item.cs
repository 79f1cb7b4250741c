using Microsoft.Xna.Framework;
using SylaTo.Scripting;

namespace NineWitches.Items
{
	/// <summary>
	/// Represents an item a character holds in its hands and uses (<see cref="Character.Item"/>). The holder
	/// places, updates and draws it.
	/// </summary>
	public abstract class Item : Thing25D
	{
		private int useInterval;

		protected Item(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Gets or sets a value indicating whether the item is used again and again while the use button is held.
		/// </summary>
		[TinyProperty(CodingContext.ThingDeclaration)]
		public bool AllowAutoFire { get; set; }

		/// <summary>
		/// Gets the arm pose of the holder while the item is used.
		/// </summary>
		public virtual ArmAnimation ArmAnimation => ArmAnimation.Hold;

		/// <summary>
		/// Gets or sets whether the item is drawn behind or over the holder's arms.
		/// </summary>
		public ItemDrawOrder DrawOrder { get; set; }

		/// <summary>
		/// Gets a value indicating whether a use started by <see cref="BeginUse"/> is still running. Only the holder
		/// updates the item, so a use ends when the item leaves its holder (a weapon taken away as combat ends).
		/// </summary>
		public bool IsBeingUsed => useInterval > 0 && Parent != null;

		/// <summary>
		/// Gets or sets the time in milliseconds one use lasts; no new use can begin meanwhile.
		/// </summary>
		[TinyProperty(CodingContext.ThingDeclaration)]
		public int UseDuration { get; set; } = 300;

		/// <summary>
		/// Starts using the item.
		/// </summary>
		/// <returns>false if the item is still in use or refuses to be used (for example, a weapon out of ammo).</returns>
		public bool BeginUse()
		{
			if (IsBeingUsed || !OnUse())
			{
				return false;
			}

			useInterval = UseDuration;
			return true;
		}

		/// <summary>
		/// Performs one use of the item.
		/// </summary>
		/// <returns>true if the item has been used.</returns>
		protected abstract bool OnUse();

		/// <summary>
		/// Refills what the item uses up. Items that use up nothing do nothing.
		/// </summary>
		public virtual void Recharge()
		{
		}

		/// <summary>
		/// A held item is never loaded with the room, so it draws from its holder's atlas, as the holder's arms do.
		/// </summary>
		protected override void OnParentChanged()
		{
			base.OnParentChanged();
			if (Parent is Character holder)
			{
				Atlas = holder.Atlas;
			}
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			if (useInterval > 0)
			{
				useInterval -= gameTime.ElapsedGameTime.Milliseconds;
			}
		}
	}
}
