/*
 * Watches for previous-character and next-character requests and switches the session's active
 * avatar, playing a sound for success or refusal. A connected gamepad reads the left and right
 * analog triggers. Otherwise the keyboard bindings are read. Test is meant to be called once per
 * frame, and its result tells the caller whether a switch request was seen this frame.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.Input {
    internal class CharacterSwitchManager {
        private static readonly InputBinding nextCharacterBinding = NWGame.GetInputBinding(GameInputBinding.NextCharacter);
        private static readonly InputBinding previousCharacterBinding = NWGame.GetInputBinding(GameInputBinding.PreviousCharacter);

        private readonly TriggerAnalogButton leftTrigger = new TriggerAnalogButton(AnalogButtonSide.Left) {
            AutoRepeatRate = 0
        };
        private readonly TriggerAnalogButton rightTrigger = new TriggerAnalogButton(AnalogButtonSide.Right) {
            AutoRepeatRate = 0
        };

        /// <summary>
        /// If both triggers are pressed in the same frame, the left trigger (previous character)
        /// wins.
        /// </summary>
        private InputBinding ReadGamePad() {
            if (leftTrigger.IsPressed(NWGame.PlayerIndex)) {
                return previousCharacterBinding;
            }

            if (rightTrigger.IsPressed(NWGame.PlayerIndex)) {
                return nextCharacterBinding;
            }

            return null;
        }

        private static InputBinding ReadKeyboard() {
            if (InputEngine.IgnoreKeyboard) {
                return null;
            }

            // If both keys are pressed, previous wins over next.
            if (previousCharacterBinding.IsPressed()) {
                return previousCharacterBinding;
            }

            if (nextCharacterBinding.IsPressed()) {
                return nextCharacterBinding;
            }

            return null;
        }

        internal bool Test(GameTime gameTime) {
            // Returns false when there is no avatar, before the triggers are updated.
            if (NWGame.Session.Avatar == null) {
                return false;
            }

            // Both triggers are updated on every call, even when keyboard input is used, so their
            // state stays current if a gamepad connects later.
            leftTrigger.Update(gameTime);
            rightTrigger.Update(gameTime);

            InputBinding inputBinding = NWGame.IsPlayerGamePadConnected ? ReadGamePad() : ReadKeyboard();

            // Switching is refused while the current avatar is busy. The error sound plays and
            // false is returned, even though a request was read.
            if (inputBinding != null && !NWGame.Session.Avatar.IsIdle) {
                SoundHelper.Play(SoundCueName.InputError);
                return false;
            }

            if (inputBinding == previousCharacterBinding) {
                if (NWGame.Session.SelectPreviousAvatar()) {
                    SoundHelper.Play(SoundCueName.SwitchAvatar);
                }
                else {
                    SoundHelper.Play(SoundCueName.InputError);
                }
            }
            else if (inputBinding == nextCharacterBinding) {
                if (NWGame.Session.SelectNextAvatar()) {
                    SoundHelper.Play(SoundCueName.SwitchAvatar);
                }
                else {
                    SoundHelper.Play(SoundCueName.InputError);
                }
            }

            // Returns true whenever a request was read, including when the session refused the
            // selection and the error sound played.
            return inputBinding != null;
        }
    }
}
