/*
 * A menu toggle for controller vibration stored in InputEngine.AllowVibration. When the toggle
 * turns vibration on, it triggers a vibration on the game's player index.
 */
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIVibrationButton : UIBooleanButton
    {
        public UIVibrationButton(UIMenuGroup group) : base(group, MenuButtonKind.Vibration)
        {
        }

        protected override bool SwitchValue()
        {
            InputEngine.AllowVibration = !InputEngine.AllowVibration;

            if (InputEngine.AllowVibration)
            {
                // Runs only after the flag is set, so the vibration happens only when the setting
                // becomes enabled.
                InputEngine.Vibrate(NWGame.PlayerIndex, 300, 0.5f, 0.5f);
            }

            return InputEngine.AllowVibration;
        }

        public override bool CurrentValue
        {
            get { return InputEngine.AllowVibration; }
        }
    }
}
