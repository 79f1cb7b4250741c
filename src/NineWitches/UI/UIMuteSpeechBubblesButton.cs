/*
 * A menu toggle that flips SoundEngine.MuteSpeechBubbles and reports the new state. CurrentValue
 * reads the same flag, so the button always reflects the engine setting.
 */
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIMuteSpeechBubblesButton : UIBooleanButton
    {
        public UIMuteSpeechBubblesButton(UIMenuGroup group) : base(group, MenuButtonKind.MuteSpeechBubbles)
        {
        }

        protected override bool SwitchValue()
        {
            bool value = !SoundEngine.MuteSpeechBubbles;
            SoundEngine.MuteSpeechBubbles = value;

            return value;
        }

        public override bool CurrentValue
        {
            get { return SoundEngine.MuteSpeechBubbles; }
        }
    }
}
