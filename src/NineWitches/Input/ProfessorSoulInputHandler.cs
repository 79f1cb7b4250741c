/*
 * Handles input while the player controls the Professor's soul. After the base handler, it checks
 * in order: leaving the trance (which returns control to the Professor's body), perception, and
 * planting a thought. The first check that matches ends the call. Each action depends on its own
 * gameplay option flag.
 */
using Microsoft.Xna.Framework;
using NineWitches.Characters;
using TinyEngine;

namespace NineWitches.Input {
    internal sealed class ProfessorSoulInputHandler : PlayerCharacterInputHandler<ProfessorSoul> {
        private static readonly InputBinding exitTranceBinding = NWGame.GetInputBinding(GameInputBinding.AvatarExitTrance);
        private static readonly InputBinding perceptionBinding = NWGame.GetInputBinding(GameInputBinding.AvatarPerception);
        private static readonly InputBinding plantThoughtBinding = NWGame.GetInputBinding(GameInputBinding.AvatarPlantThought);

        public ProfessorSoulInputHandler(ProfessorSoul character) : base(character) { }

        protected override InputHandleResult OnHandleInput(GameTime gameTime) {
            if (base.OnHandleInput(gameTime) == InputHandleResult.Handled) {
                return InputHandleResult.Handled;
            }

            if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Trance) && exitTranceBinding.IsPressed(NWGame.PlayerIndex)) {
                // The Professor's trance flag is cleared before the Professor is reselected as the
                // active avatar.
                NWGame.Session.Professor.IsInTrance = false;
                NWGame.Session.SelectAvatar(NWGame.Session.Professor);

                return InputHandleResult.Handled;
            }

            if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Perception) && perceptionBinding.IsPressed(NWGame.PlayerIndex)) {
                Character.Perceive();

                return InputHandleResult.Handled;
            }

            // Planting a thought also needs a suggestion to be in progress in the session.
            // Otherwise the press goes unhandled.
            if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Suggestion) && NWGame.Session.IsSuggestionInProgress && plantThoughtBinding.IsPressed(NWGame.PlayerIndex)) {
                Character.PlantThought();

                return InputHandleResult.Handled;
            }

            return InputHandleResult.Unhandled;
        }
    }
}
