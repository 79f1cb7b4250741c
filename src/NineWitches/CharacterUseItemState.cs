using Microsoft.Xna.Framework;
using NineWitches.Items;
using System;

namespace NineWitches
{
    /// <summary>
    /// Represents the state when the character is using an item by means holding the item in hand.
    /// </summary>
    internal sealed class CharacterUseItemState : CharacterState
    {
        // ------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterUseItemState"/> class.
        /// </summary>
        /// <param name="character">The character.</param>
        internal CharacterUseItemState(Character character) : base(character, CharacterStateCapabilities.CanMove | CharacterStateCapabilities.CanTakeDamage | CharacterStateCapabilities.CanRenderArms)
        {
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called after the game state has been entered.
        /// </summary>
        protected override void OnEnter()
        {
            // Entering with no item completes at once; OnUpdate would otherwise read a null item.
            if (this.Item == null)
            {
                this.Done();
                return;
            }

            // The item's inventory index is kept so a neighbouring item can be selected if this
            // one gets used up.
            this.itemIndex = this.Character.Inventory.IndexOf(this.Item);
            // CanMove is overridden to always be true in this class, so this branch never runs
            // here.
            if (!this.CanMove)
            {
                this.Character.Velocity = Vector2.Zero;
                this.Character.StopMoving();
            }

            var itemAnimation = this.Item.ArmAnimation.ToString();
            if (this.Character.Animations.Contains(itemAnimation))
            {
                this.Character.PlayAnimation(itemAnimation, false);
            }

            // If the item refuses to start being used, the state ends immediately.
            if (!this.Item.BeginUse())
            {
                this.Done();
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called after the game state has been exited.
        /// </summary>
        protected override void OnExit()
        {
            if (this.Item == null)
            {
                return;
            }

            // No parent is taken to mean the item has left the inventory, so the selection moves
            // to the item that now holds its old index, clamped to the last one.
            if (this.Item.Parent == null)
            {
                if (this.Character.Inventory.Count > 0)
                {
                    // For example, with the used item at index 3 and two items left, index 1 is
                    // selected.
                    var itemIndex = Math.Min(this.itemIndex, this.Character.Inventory.Count - 1);
                    this.Character.Item = this.Character.Inventory[itemIndex] as Item;
                }
                else
                {
                    this.Character.Item = null;
                }
            }
            
            // The item is cleared so the next entry needs a new item and does not reuse this one.
            this.Item = null;
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called when the game state is updating.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            if (!this.Item.IsBeingUsed)
            {
                this.Done();
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets a value indicating whether the character can move.
        /// </summary>
        public override bool CanMove
        {
            get { return true; }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the item to be used.
        /// </summary>
        public Item Item { get; set; }

        // Privates
        private int itemIndex;
    }
}
