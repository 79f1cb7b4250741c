/*
 * Handles the Professor's input. All input is swallowed while a trance is in progress. Otherwise
 * the base handler gets the first chance, and then the trance binding can begin astral projection.
 * Starting the trance needs the Trance gameplay option and a selectable soul. Two kinds of blocker
 * (an active miniature or a scripted prevention event) run a script instead.
 */
using Microsoft.Xna.Framework;
using NineWitches.Characters;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Input {
    internal sealed class ProfessorInputHandler : PlayerCharacterInputHandler<Professor> {
        private static readonly InputBinding enterTranceBinding = NWGame.GetInputBinding(GameInputBinding.AvatarEnterTrance);

        public ProfessorInputHandler(Professor character) : base(character) { }

        protected override InputHandleResult OnHandleInput(GameTime gameTime) {
            // This check comes before the base handler, so during a trance nothing in the base
            // handler reacts either.
            if (Character.IsTranceInProgress) {
                return InputHandleResult.Handled;
            }

            if (base.OnHandleInput(gameTime) == InputHandleResult.Handled) {
                return InputHandleResult.Handled;
            }

            if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Trance) && NWGame.Session.Soul.IsSelectable && enterTranceBinding.IsPressed(NWGame.PlayerIndex)) {
                // While the miniature is active, a refusal script plays if the library has one.
                // The result is Unhandled even though the press was acted on.
                if (Character.IsMiniatureActive) {
                    Script tranceRefusalScript = NWGame.Session.ScriptLibrary.GetRoutine("Professor-Map-Trance-Refusal");
                    if (tranceRefusalScript != null) {
                        NWGame.Session.AwaitScript(tranceRefusalScript);
                    }

                    return InputHandleResult.Unhandled;
                }

                // A prevention script, when one is set, runs in place of the trance and stops it
                // from starting.
                if (Character.OnPreventTranceEvent != null) {
                    NWGame.Session.AwaitScript(Character.OnPreventTranceEvent);
                    return InputHandleResult.Unhandled;
                }

                // The control-help hint for the trance is closed once the trance is actually used.
                if (NWGame.Session.HUD.ControlHelp.GameplayOptions == GameplayOptions.Trance) {
                    NWGame.Session.HUD.ControlHelp.Hide();
                }

                NWGame.Session.BeginAstralProjection();

                return InputHandleResult.Handled;
            }

            return InputHandleResult.Unhandled;
        }
    }
}
