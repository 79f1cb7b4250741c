/*
 * Converts raw gamepad stick and keyboard movement bindings into direction vectors that share one
 * convention: X grows to the right and Y grows downward, so up is negative. The gamepad path
 * applies a per-axis dead zone. The keyboard path gives only the values -1, 0 and 1 on each axis.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using TinyEngine;

namespace NineWitches.Input {
    internal static class InputHandlerHelper {
        private static readonly InputBinding keyMoveDownBinding = NWGame.GetInputBinding(GameInputBinding.KeyboardMoveAvatarDown);
        private static readonly InputBinding keyMoveLeftBinding = NWGame.GetInputBinding(GameInputBinding.KeyboardMoveAvatarLeft);
        private static readonly InputBinding keyMoveRightBinding = NWGame.GetInputBinding(GameInputBinding.KeyboardMoveAvatarRight);
        private static readonly InputBinding keyMoveUpBinding = NWGame.GetInputBinding(GameInputBinding.KeyboardMoveAvatarUp);

        internal static Vector2 CalculateDirectionUsingGamePad(PlayerIndex playerIndex, GamePadStick stick) {
            // A disconnected pad gives Vector2.Zero, the same value as a stick at rest.
            if (GamePad.GetCapabilities(playerIndex).IsConnected) {
                Vector2 direction = stick == GamePadStick.Left ? InputEngine.GetGamePadState(playerIndex).ThumbSticks.Left : InputEngine.GetGamePadState(playerIndex).ThumbSticks.Right;

                // The dead zone is applied to each axis separately. For example, (0.05, 0.8)
                // becomes (0, 0.8), and after the Y flip it becomes (0, -0.8).
                if (Math.Abs(direction.X) < 0.1f) {
                    direction.X = 0;
                }
                if (Math.Abs(direction.Y) < 0.1f) {
                    direction.Y = 0;
                }

                // The Y axis is negated so that pushing the stick up gives a negative Y, matching
                // the keyboard path where up is -1.
                return direction == Vector2.Zero ? direction : direction * new Vector2(1, -1);
            }

            return Vector2.Zero;
        }

        internal static Vector2 CalculateDirectionUsingKeyboard() {
            if (InputEngine.IgnoreKeyboard) {
                return Vector2.Zero;
            }

            float x = 0;
            float y = 0;

            // Up wins over down and left wins over right when both are held. Diagonals are not
            // normalized, so up-left gives (-1, -1).
            if (keyMoveUpBinding.IsDown()) {
                y = -1;
            }
            else if (keyMoveDownBinding.IsDown()) {
                y = 1;
            }

            if (keyMoveLeftBinding.IsDown()) {
                x = -1;
            }
            else if (keyMoveRightBinding.IsDown()) {
                x = 1;
            }

            return new Vector2(x, y);
        }
    }
}
