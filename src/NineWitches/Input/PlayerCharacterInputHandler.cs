/*
 * Handles the player character's input each frame, in a fixed order of priority. The order is:
 * presses of empty avatar commands, then the journal shortcut, then interactions that trigger by
 * themselves, then movement, then the X (look-at) and A (interact) commands. Each stage can end
 * the frame early by returning Handled or Unhandled. The movement direction is stored in Direction
 * and passed to Character.Move. CanHandleInput sets whether the handler runs at all.
 */
using System;
using Microsoft.Xna.Framework;
using static SylaTo.PlatformBridge;
using TinyEngine;

namespace NineWitches.Input
{
	public class PlayerCharacterInputHandler<T> : InputHandler
		where T : PlayerCharacter
	{
		public PlayerCharacterInputHandler(T character)
		{
			Character = character ?? throw new ArgumentNullException(nameof(character));
		}

		/// <summary>
		/// Returns true if any of the four avatar commands was pressed while it has no command
		/// assigned.
		/// </summary>
		private bool TestEmptyCommands()
		{
			bool TestEmptyCommand(AvatarCommand command)
			{
				if (NWGame.Session.HUD.AvatarMenu.TestCommandPressed(command) && !NWGame.Session.HUD.AvatarMenu.HasCommand(command))
				{
					SoundHelper.Play(SoundCueName.InputError);
					return true;
				}
				return false;
			}

			// Each command is tested in its own statement rather than joined with ||, so every
			// empty command pressed this frame runs its test and plays the error sound.
			bool inputError = false;
			if (TestEmptyCommand(AvatarCommand.A))
				inputError = true;
			if (TestEmptyCommand(AvatarCommand.B))
				inputError = true;
			if (TestEmptyCommand(AvatarCommand.X))
				inputError = true;
			if (TestEmptyCommand(AvatarCommand.Y))
				inputError = true;
			return inputError;
		}

		protected override InputHandleResult OnHandleInput(GameTime gameTime)
		{
			// An empty-command press uses up the whole frame, so the character neither moves nor
			// interacts that frame.
			if (TestEmptyCommands() || Character is null)
				return InputHandleResult.Handled;

			// The shortcut works only when the gameplay option is enabled and the journal binding
			// is pressed.
			if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.JournalShortcut) && journalBinding.IsPressed(NWGame.PlayerIndex))
			{
				if (Character.IsSoul || NWGame.Session.IsCombatInProgress)
				{
					NWGame.Instance.ShowProhibitionIcon();
					SoundHelper.Play(SoundCueName.InputError);
					// The journal is refused for a soul character or during combat, and the rest
					// of this frame's input is skipped.
					return InputHandleResult.Unhandled;
				}
				if (NWGame.Session.HUD.ControlHelp.GameplayOptions == GameplayOptions.JournalShortcut)
				{
					NWGame.Session.HUD.ControlHelp.Hide();
				}
				// If ShowJournal returns false, handling falls through to interactions and
				// movement.
				if (NWGame.Session.ShowJournal())
				{
					return InputHandleResult.Handled;
				}
			}

			// Auto-trigger targets fire without a button press, but only when the target is on
			// screen or the character itself is off screen.
			if (Character.CanPerformInteraction && Character.InteractiveTarget.AutoTriggerOutcome &&
				(Character.InteractiveTarget.IsInViewport || !Character.IsInViewport))
			{
				Character.PerformInteraction();
				return InputHandleResult.Handled;
			}

			if (NWGame.IsPlayerGamePadConnected)
			{
				Direction = InputHandlerHelper.CalculateDirectionUsingGamePad(NWGame.PlayerIndex, GamePadStick.Left);
			}
			else if (!GameBridge.CanDetectControllerDisconnection)
			{
				Direction = InputHandlerHelper.CalculateDirectionUsingKeyboard();
			}
			if (Direction != Vector2.Zero)
			{
				// Normalizing keeps speed constant: diagonal input (1, 1) becomes about (0.707,
				// 0.707), and a half-tilted stick becomes unit length.
				Direction = Vector2.Normalize(Direction);
				NWGame.Session.ResetInactivityTimer();
			}
			// Move is called even with a zero vector.
			Character.Move(Direction);
			if (Character.CanPerformInteraction)
			{
				// X is checked before A, so holding both performs the look-at interaction.
				if (NWGame.Session.HUD.AvatarMenu.IsCommandBeingPressed(AvatarCommand.X))
				{
					Character.PerformLookAtInteraction();
					return InputHandleResult.Handled;
				}
				else if (NWGame.Session.HUD.AvatarMenu.IsCommandBeingPressed(AvatarCommand.A))
				{
					// If the interaction does not happen, the method returns Unhandled below.
					if (Character.PerformInteraction())
						return InputHandleResult.Handled;
				}
			}
			return InputHandleResult.Unhandled;
		}

		public override bool CanHandleInput =>
			Character.AllowInput && NWGame.Session.AllowInteractions && !Character.IsDodging;

		public T Character { get; private set; }

		public Vector2 Direction { get; private set; }

		private static readonly InputBinding journalBinding = NWGame.GetInputBinding(GameInputBinding.OpenJournal);
		protected static readonly InputBinding NoCommandY = NWGame.GetInputBinding(GameInputBinding.AvatarEmptyCommandY);
	}
}
