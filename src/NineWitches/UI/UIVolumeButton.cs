/*
 * A menu button that sets the FX or music volume in eleven steps from muted to 100%. The
 * constructor chooses the button kind from the category. OnInvalidate maps the engine volume to a
 * step for the label, and next and previous move the selection and write index / 10 back to
 * SoundEngine.
 */
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UIVolumeButton : UIValueMenuButton<float>
    {
        /// <summary>
        /// Index i stands for volume i / 10. Entry 0 is a text key, and the rest are shown as they
        /// are.
        /// </summary>
        private readonly SelectableCollection<string> values = new SelectableCollection<string>(new string[]
        {
            "Misc.Muted",
            "10%",
            "20%",
            "30%",
            "40%",
            "50%",
            "60%",
            "70%",
            "80%",
            "90%",
            "100%",
        });

        public UIVolumeButton(UIMenuGroup menuGroup, VolumeCategory volumeCategory) : base(menuGroup, volumeCategory == VolumeCategory.FX ? MenuButtonKind.FXVolume : MenuButtonKind.MusicVolume, null)
        {
        }

        private void ApplyValue()
        {
            // For example, index 4 gives 0.4, and index 0 mutes.
            float value = values.SelectedIndex / 10f;

            if (ButtonKind == MenuButtonKind.FXVolume)
            {
                SoundEngine.FXVolume = value;
            }
            else if (ButtonKind == MenuButtonKind.MusicVolume)
            {
                SoundEngine.MusicVolume = value;
            }
        }

        protected override void OnInvalidate()
        {
            base.OnInvalidate();

            float value = 0;

            // Selects the first step at or above the current volume, rounding up to the next
            // tenth; 0.35 selects "40%". If no step matches, the previous selection stays.
            for (int i = 0; i < values.Count; i++)
            {
                if (CurrentValue <= value)
                {
                    values.Select(values[i]);
                    break;
                }
                else
                {
                    value += 0.1f;
                }
            }

            string text = values.SelectedItem;

            // Only entries that exist as TextRepository keys are translated, so the muted key
            // becomes its text.
            if (text != null && TextRepository.ContainsKey(text))
            {
                text = TextRepository.GetValue(text);
            }

            // Appends the selected level in angle brackets to the label text.
            Text = Text + " <" + text + ">";
        }

        protected override bool OnNextValue()
        {
            values.SelectNext();
            ApplyValue();

            return true;
        }

        protected override bool OnPreviousValue()
        {
            values.SelectPrevious();
            ApplyValue();

            return true;
        }

        public override float CurrentValue
        {
            get
            {
                if (ButtonKind == MenuButtonKind.FXVolume)
                {
                    return SoundEngine.FXVolume;
                }
                else
                {
                    return SoundEngine.MusicVolume;
                }
            }
        }
    }
}
