/*
 * Turns the player's input into Akiro's actions once the shared base handler has declined it.
 * Checks run in a fixed order (inventory, then a cut-off while the miniature is active, then
 * dodge, then item use). Each check returns Handled as soon as it acts, so one call triggers at
 * most one action. The inventory is reachable only outside combat, and the dodge only does
 * something during combat.
 */
using Microsoft.Xna.Framework;
using NineWitches.Characters;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Input {
    internal sealed class AkiroInputHandler : PlayerCharacterInputHandler<Akiro> {
        private static readonly InputBinding dodgeBinding = NWGame.GetInputBinding(GameInputBinding.AvatarSomersault);
        private static readonly InputBinding inventoryBinding = NWGame.GetInputBinding(GameInputBinding.AvatarInventory);
        private static readonly InputBinding useItemBinding = NWGame.GetInputBinding(GameInputBinding.AvatarUseItem);

        public AkiroInputHandler(Akiro character) : base(character) { }

        /// <summary>
        /// This only acts during combat. A dodge press outside combat is still reported as Handled
        /// by the caller, so it never falls through to item use.
        /// </summary>
        private void Dodge(Vector2 direction) {
            if (NWGame.Session.IsCombatInProgress) {
                Character.Dodge(direction);
            }
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime) {
            if (base.OnHandleInput(gameTime) == InputHandleResult.Handled) {
                return InputHandleResult.Handled;
            }

            // Opening the inventory needs the Inventory gameplay option and no combat in progress.
            // Any press that gets past these checks is consumed, even when the inventory is empty.
            if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Inventory) && !NWGame.Session.IsCombatInProgress && inventoryBinding.IsPressed(NWGame.PlayerIndex)) {
                // If the control-help panel is showing the inventory hint, it is closed because
                // the player has just used that hint.
                if (NWGame.Session.HUD.ControlHelp.GameplayOptions == GameplayOptions.Inventory) {
                    NWGame.Session.HUD.ControlHelp.Hide();
                }

                // With no items, a scripted reaction plays instead, but only if the script library
                // has that routine.
                if (Character.Inventory.Count == 0) {
                    Script emptyInventoryAnimation = NWGame.Session.ScriptLibrary.GetRoutine("Akiro-EmptyInventory");
                    if (emptyInventoryAnimation != null) {
                        NWGame.Session.AwaitScript(emptyInventoryAnimation);
                    }
                }
                else {
                    Character.OpenInventory();
                }

                return InputHandleResult.Handled;
            }

            // While the miniature is active, dodge and item use are skipped and the input goes
            // back to the caller unhandled.
            if (Character.IsMiniatureActive) {
                return InputHandleResult.Unhandled;
            }

            if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Dodge) && Character.CanDodge && dodgeBinding.IsPressed(NWGame.PlayerIndex)) {
                // On a gamepad the dodge needs a left-stick direction beyond the dead zone. With
                // the stick at rest the press is not consumed, and the item-use checks run next.
                // On a keyboard the direction is always zero.
                if (NWGame.IsPlayerGamePadConnected) {
                    Vector2 direction = InputHandlerHelper.CalculateDirectionUsingGamePad(NWGame.PlayerIndex, GamePadStick.Left);
                    if (direction != Vector2.Zero) {
                        Dodge(direction);
                        return InputHandleResult.Handled;
                    }
                }
                else {
                    Dodge(Vector2.Zero);
                    return InputHandleResult.Handled;
                }
            }

            if (Character.IsEquipped && !NWGame.Session.Location.IsMap) {
                // Auto-fire items fire on every call while the binding is held and Akiro is idle.
                // Other items fire only on a fresh press.
                if (Character.Item.AllowAutoFire && Character.IsIdle && useItemBinding.IsDown(NWGame.PlayerIndex)) {
                    Character.UseItem();
                    return InputHandleResult.Handled;
                }
                else if (useItemBinding.IsPressed(NWGame.PlayerIndex)) {
                    Character.UseItem();
                    return InputHandleResult.Handled;
                }
            }

            return InputHandleResult.Unhandled;
        }
    }
}
