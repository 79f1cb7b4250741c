/*
 * Polls keyboard and gamepad input once per frame and answers held, pressed and released queries
 * by comparing each current snapshot with the one taken on the frame before. Update must run each
 * frame. It shifts the current keyboard and per-player gamepad states into the previous slots and
 * reads fresh ones. It also counts down the suspend interval and zeroes the motors of any player
 * whose vibration timer has just stopped. While suspended, button and key queries return false,
 * and key queries also return false while IgnoreKeyboard is set. Named bindings are kept in a
 * dictionary keyed by name for later lookup.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TinyEngine
{
    public static class InputEngine
    {
        private static bool allowVibration = true;

        /// <summary>
        /// Uses the default string comparer, so binding names are case-sensitive; AddBinding fills
        /// it and GetBinding reads it.
        /// </summary>
        private static readonly Dictionary<string, InputBinding> bindings = new Dictionary<string, InputBinding>();

        private static int analogStickLockInterval;
        private static int analogTriggerLockInterval;
        /// <summary>
        /// Milliseconds of game time left during which queries report nothing; Suspend sets it and
        /// Update subtracts each frame's elapsed milliseconds while it is positive.
        /// </summary>
        private static int suspendInterval;

        /// <summary>
        /// One slot per PlayerIndex value, indexed by the player's numeric value; Update copies
        /// each slot into previousGamePadStates before overwriting it, so the pair spans two
        /// consecutive frames.
        /// </summary>
        private static GamePadState[] gamePadStates = new GamePadState[Enum.GetValues(typeof(PlayerIndex)).Length];
        private static GamePadState[] previousGamePadStates = new GamePadState[Enum.GetValues(typeof(PlayerIndex)).Length];

        /// <summary>
        /// Created lazily by Vibrate the first time a player vibrates; a null slot means that
        /// player has never vibrated.
        /// </summary>
        private static readonly TinyTimer[] vibrationTimers = new TinyTimer[Enum.GetValues(typeof(PlayerIndex)).Length];

        public static bool AllowVibration
        {
            get
            {
                return allowVibration;
            }
            set
            {
                // Only a change takes effect; switching vibration off zeroes every player's motors
                // at once, and Vibrate does nothing while it is false.
                if(value != allowVibration)
                {
                    allowVibration = value;
                    if (!allowVibration)
                    {
                        StopVibration();
                    }
                }
            }
        }

        /// <summary>
        /// Asks GamePad capabilities directly rather than the stored snapshots, returning the
        /// lowest connected index, or -1 when no pad is connected.
        /// </summary>
        public static int FindConnectedGamePad()
        {
            for (int i = 0; i < Enum.GetValues(typeof(PlayerIndex)).Length; i++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).IsConnected)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same probe as FindConnectedGamePad, collecting every connected index in ascending order;
        /// an empty array means no pad is connected.
        /// </summary>
        public static int[] FindConnectedGamePads()
        {
            List<int> connectedGamePads = new List<int>();
            for (int i = 0; i < Enum.GetValues(typeof(PlayerIndex)).Length; i++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).IsConnected)
                {
                    connectedGamePads.Add(i);
                }
            }
            return connectedGamePads.ToArray();
        }

        /// <summary>
        /// Returns null for an unknown name; a null name makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public static InputBinding GetBinding(string name)
        {
            return !bindings.TryGetValue(name, out InputBinding value) ? null : value;
        }

        public static GamePadState GetGamePadState(PlayerIndex playerIndex)
        {
            return gamePadStates[(int)playerIndex];
        }

        /// <summary>
        /// An index outside the PlayerIndex range throws IndexOutOfRangeException.
        /// </summary>
        public static GamePadState GetGamePadState(int index)
        {
            return gamePadStates[index];
        }

        public static GamePadState GetPreviousGamePadState(PlayerIndex playerIndex)
        {
            return previousGamePadStates[(int)playerIndex];
        }

        public static GamePadState GetPreviousGamePadState(int index)
        {
            return previousGamePadStates[index];
        }

        public static bool HasGamePadInputChanged(int playerIndex)
        {
            return HasGamePadInputChanged((PlayerIndex)playerIndex);
        }

        /// <summary>
        /// Reports whether the pad showed deliberate input this frame: a disconnected pad, or one
        /// whose packet number matches the previous frame, gives false before anything else is
        /// read.
        /// </summary>
        public static bool HasGamePadInputChanged(PlayerIndex playerIndex)
        {
            // Gamepad isn't connected.
            if (!GetGamePadState(playerIndex).IsConnected)
            {
                return false;
            }

            // Gamepad hasn't changed.
            if (GetGamePadState(playerIndex).PacketNumber == GetPreviousGamePadState(playerIndex).PacketNumber)
            {
                return false;
            }

            GamePadState state = GetGamePadState(playerIndex);

            // Grab the sticks and triggers.
            float leftThumbstickX = Math.Abs(state.ThumbSticks.Left.X);
            float leftThumbstickY = Math.Abs(state.ThumbSticks.Left.Y);
            float rightThumbstickX = Math.Abs(state.ThumbSticks.Right.X);
            float rightThumbstickY = Math.Abs(state.ThumbSticks.Right.Y);
            float leftTrigger = Math.Abs(state.Triggers.Left);
            float rightTrigger = Math.Abs(state.Triggers.Right);

            // Analog sticks.
            if (leftThumbstickX != 0 || leftThumbstickY != 0 || rightThumbstickX != 0 || rightThumbstickY != 0)
            {
                // When any stick axis is off zero, the answer depends on the sticks alone and is
                // true only if some axis exceeds 0.5 in magnitude, so a stick resting at 0.2 with
                // A just pressed gives false.
                return leftThumbstickX > 0.5f || leftThumbstickY > 0.5f || rightThumbstickX > 0.5f || rightThumbstickY > 0.5f;
            }

            // DPad + Buttons.
            if (IsGamePadButtonPressed(Buttons.DPadDown, playerIndex) || IsGamePadButtonPressed(Buttons.DPadLeft, playerIndex) || IsGamePadButtonPressed(Buttons.DPadRight, playerIndex) || IsGamePadButtonPressed(Buttons.DPadUp, playerIndex) || IsGamePadButtonPressed(Buttons.A, playerIndex) || IsGamePadButtonPressed(Buttons.B, playerIndex) || IsGamePadButtonPressed(Buttons.X, playerIndex) || IsGamePadButtonPressed(Buttons.Y, playerIndex) || IsGamePadButtonPressed(Buttons.LeftShoulder, playerIndex) || IsGamePadButtonPressed(Buttons.RightShoulder, playerIndex) || IsGamePadButtonPressed(Buttons.LeftStick, playerIndex) || IsGamePadButtonPressed(Buttons.RightStick, playerIndex) || leftTrigger > 0.5f || rightTrigger > 0.5f)
            {
                // Buttons go through IsGamePadButtonPressed, so only a button that went down this
                // frame counts, and none count while suspended; triggers are tested on their
                // current value past 0.5.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Polls the keyboard live instead of using the stored snapshots, so it is true on every
        /// frame that at least one key is held, not only when one changes.
        /// </summary>
        public static bool HasKeyboardInputChanged
        {
            get
            {
                return !IgnoreKeyboard && Keyboard.GetState().GetPressedKeys().Length > 0;
            }
        }

        /// <summary>
        /// When true, Update stops refreshing the keyboard snapshots, leaving them as they were,
        /// and every key query returns false.
        /// </summary>
        public static bool IgnoreKeyboard { get; set; }

        public static bool IsGamePadButtonDown(Buttons button, int playerIndex)
        {
            return IsGamePadButtonDown(button, (PlayerIndex)playerIndex);
        }

        public static bool IsGamePadButtonDown(Buttons button, PlayerIndex playerIndex)
        {
            if (IsSuspended)
            {
                return false;
            }

            button = SwapButtonAccordingly(button);
            // Held means down in the current snapshot, whatever the previous frame showed.
            return gamePadStates[(int)playerIndex].IsButtonDown(button);
        }

        public static bool IsGamePadButtonPressed(Buttons button, int playerIndex)
        {
            return IsGamePadButtonPressed(button, (PlayerIndex)playerIndex);
        }

        public static bool IsGamePadButtonPressed(Buttons button, PlayerIndex playerIndex)
        {
            if (IsSuspended)
            {
                return false;
            }

            button = SwapButtonAccordingly(button);
            // True only on the first frame a button is down: down now and up in the previous
            // snapshot.
            return gamePadStates[(int)playerIndex].IsButtonDown(button) && previousGamePadStates[(int)playerIndex].IsButtonUp(button);
        }

        public static bool IsGamePadButtonReleased(Buttons button, int playerIndex)
        {
            return IsGamePadButtonReleased(button, (PlayerIndex)playerIndex);
        }

        public static bool IsGamePadButtonReleased(Buttons button, PlayerIndex playerIndex)
        {
            if (IsSuspended)
            {
                return false;
            }

            button = SwapButtonAccordingly(button);
            // The reverse edge: up now and down in the previous snapshot.
            return gamePadStates[(int)playerIndex].IsButtonUp(button) && previousGamePadStates[(int)playerIndex].IsButtonDown(button);
        }

        public static bool IsKeyDown(Keys key)
        {
            // Keys.None is rejected up front, so an unset key, such as the secondary key from the
            // three-argument AddBinding, never reads as held.
            return !IgnoreKeyboard && key != Keys.None && !IsSuspended && KeyboardState.IsKeyDown(key);
        }

        public static bool IsKeyPressed(Keys key)
        {
            // True only on the frame the key goes down, which relies on Update having moved the
            // last snapshot into PreviousKeyboardState.
            return !IgnoreKeyboard && key != Keys.None && !IsSuspended && KeyboardState.IsKeyDown(key) && PreviousKeyboardState.IsKeyUp(key);
        }

        public static bool IsKeyReleased(Keys key)
        {
            return !IgnoreKeyboard && key != Keys.None && !IsSuspended && KeyboardState.IsKeyUp(key) && PreviousKeyboardState.IsKeyDown(key);
        }

        public static bool IsSuspended
        {
            get
            {
                return suspendInterval > 0;
            }
        }

        public static KeyboardState KeyboardState { get; private set; }

        public static KeyboardState PreviousKeyboardState { get; private set; }

        public static void Reset()
        {
            // Clears the current keyboard and gamepad snapshots to defaults, where pads read as
            // disconnected, zeroes the lock counters, stops motors and timers, then suspends input
            // for 100 milliseconds, during which every button and key query returns false.
            KeyboardState = new KeyboardState();
            gamePadStates = new GamePadState[Enum.GetValues(typeof(PlayerIndex)).Length];
            previousGamePadStates = new GamePadState[Enum.GetValues(typeof(PlayerIndex)).Length];
            analogStickLockInterval = 0;
            analogTriggerLockInterval = 0;
            StopVibration();
            for (int i = 0; i < vibrationTimers.Length; i++)
            {
                vibrationTimers[i]?.Stop();
            }
            Suspend(100);
        }

        public static void StopVibration(int playerIndex)
        {
            // Stops the player's timer if one was ever created, then zeroes both motors only when
            // the pad reports connected.
            vibrationTimers[playerIndex]?.Stop();
            if (GamePad.GetState((PlayerIndex)playerIndex).IsConnected)
            {
                GamePad.SetVibration((PlayerIndex)playerIndex, 0, 0);
            }
        }

        public static void StopVibration(PlayerIndex playerIndex)
        {
            StopVibration((int)playerIndex);
        }

        public static void StopVibration()
        {
            // Covers indices 0 to 3, the four PlayerIndex values.
            for (int i = 0; i < 4; i++)
            {
                StopVibration(i);
            }
        }

        public static void Suspend(int duration)
        {
            // Overwrites rather than extends a running suspension; a duration of zero or less ends
            // it at once.
            suspendInterval = duration;
        }

        public static void Vibrate(PlayerIndex playerIndex, int duration, float leftMotor, float rightMotor)
        {
            Vibrate((int)playerIndex, duration, leftMotor, rightMotor);
        }

        public static void Vibrate(int playerIndex, int duration, float leftMotor, float rightMotor)
        {
            // Does nothing when vibration is disallowed or the pad is disconnected. Otherwise it
            // sets the motors straight away and calls Start on the player's timer, creating the
            // timer on first use. A second call while vibrating reuses the same timer with the new
            // duration. Update zeroes the motors once the timer reports Stopped.
            if (AllowVibration)
            {
                if (GamePad.GetCapabilities((PlayerIndex)playerIndex).IsConnected)
                {
                    GamePad.SetVibration((PlayerIndex)playerIndex, leftMotor, rightMotor);

                    TinyTimer vibrationTimer;
                    if (vibrationTimers[playerIndex] == null)
                    {
                        vibrationTimers[playerIndex] = new TinyTimer();
                        vibrationTimer = vibrationTimers[playerIndex];
                    }
                    else
                    {
                        vibrationTimer = vibrationTimers[playerIndex];
                    }
                    vibrationTimer.Start(duration);
                }
            }
        }

        private static Buttons SwapButtonAccordingly(Buttons button)
        {
            // Returns the button unchanged, so every button query uses the button exactly as
            // passed.
            return button;
        }

        internal static void Update(GameTime gameTime)
        {
            // Suspend?
            if (suspendInterval > 0)
            {
                // May go below zero; IsSuspended only checks for a positive value.
                suspendInterval -= gameTime.ElapsedGameTime.Milliseconds;
            }

            if (!IgnoreKeyboard)
            {
                // Keyboard.
                PreviousKeyboardState = KeyboardState;
                KeyboardState = Keyboard.GetState();
            }

            // GamePad for each potential player.
            for (int i = 0; i < gamePadStates.Length; i++)
            {
                // The copy must come before the new read; reading first would leave both slots
                // identical, and no press or release would ever register.
                previousGamePadStates[i] = gamePadStates[i];
                gamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }

            // Vibration for each potential player.
            for (int i = 0; i < vibrationTimers.Length; i++)
            {
                // Only running timers are advanced, so a timer that stops during this Update
                // causes a single motor reset here rather than one every frame.
                if (vibrationTimers[i] != null && vibrationTimers[i].State == RunningState.Running)
                {
                    vibrationTimers[i].Update(gameTime);
                    if (vibrationTimers[i].State == RunningState.Stopped)
                    {
                        // Reset the vibration.
                        GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
                    }
                }
            }

            // Count down interval between thumbstick swaps.
            if (analogStickLockInterval > 0)
            {
                analogStickLockInterval -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // Count down interval between trigger swaps.
            if (analogTriggerLockInterval > 0)
            {
                analogTriggerLockInterval -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        public static void AddBinding(string name, Buttons? button, Keys key)
        {
            // Registers a binding with no secondary key by passing Keys.None.
            AddBinding(name, button, key, Keys.None);
        }

        public static void AddBinding(string name, Buttons? button, Keys key, Keys secondaryKey)
        {
            // A null name throws ArgumentNullException and an empty one ArgumentException; a name
            // already registered makes Dictionary.Add throw ArgumentException, so each name can be
            // bound once.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The input binding name cannot be empty.", "name");
            }

            bindings.Add(name, new InputBinding(name, button, key, secondaryKey));
        }
    }
}
