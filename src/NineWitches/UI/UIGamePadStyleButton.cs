/*
 * A menu button that steps through the gamepad styles reported by GameBridge. It writes the chosen
 * style straight back to GameBridge.GamePadStyle. The available styles are stored once as their
 * enum names. Next and previous each find the current style's name in that list, move one step
 * with wrap-around at both ends, and parse the name back into a GamePadStyle. The label shows the
 * button text followed by the current style in angle brackets, and CurrentValue reads the bridge
 * directly.
 */
using System;
using System.Collections.Generic;
using SylaTo;
using TinyEngine;

namespace NineWitches.UI
{
    // Inside the namespace, so these bridge properties win over the bridge types of the same name from SylaTo.
    using static SylaTo.PlatformBridge;

    public sealed class UIGamePadStyleButton : UIValueMenuButton<GamePadStyle>
    {
        /// <summary>
        /// Names of the styles available at construction time, in the order GameBridge returned
        /// them.
        /// </summary>
        private readonly string[] values;

        public UIGamePadStyleButton(UIMenuGroup menuGroup) : base(menuGroup, MenuButtonKind.GamePadStyle, null)
        {
            GamePadStyle[] styles = GameBridge.GetAvailableGamePadStyles();

            values = new string[styles.Length];

            for (int i = 0; i < styles.Length; i++)
            {
                values[i] = styles[i].ToString();
            }
        }

        protected override void OnInvalidate()
        {
            base.OnInvalidate();

            // Reads the style from the bridge on each invalidate, so the label follows changes
            // made elsewhere.
            Text = GetButtonLabel() + " <" + GameBridge.GamePadStyle.ToString() + ">";
        }

        protected override bool OnNextValue()
        {
            List<string> list = new List<string>(values);

            int index = list.IndexOf(GameBridge.GamePadStyle.ToString());

            // If the current style is not among the available ones, the value is left unchanged
            // and false is returned.
            if (index == -1)
            {
                return false;
            }
            else
            {
                // The last entry wraps to the first; with three styles, index 2 goes to 0.
                if (index == list.Count - 1)
                {
                    index = 0;
                }
                else
                {
                    index++;
                }
            }

            GamePadStyle value;
            // The stored names came from ToString on the same enum, so parsing them gives back the
            // listed style.
            if (Enum.TryParse(values[index], out value))
            {
                GameBridge.GamePadStyle = value;
            }

            return true;
        }

        protected override bool OnPreviousValue()
        {
            List<string> list = new List<string>(values);

            int index = list.IndexOf(GameBridge.GamePadStyle.ToString());

            if (index == -1)
            {
                return false;
            }
            else
            {
                // The first entry wraps to the last; with three styles, index 0 goes to 2.
                if (index == 0)
                {
                    index = list.Count - 1;
                }
                else
                {
                    index--;
                }
            }

            GamePadStyle value;
            if (Enum.TryParse(values[index], out value))
            {
                GameBridge.GamePadStyle = value;
            }

            return true;
        }

        public override GamePadStyle CurrentValue
        {
            get { return GameBridge.GamePadStyle; }
        }
    }
}
