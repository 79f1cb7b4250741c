/*
 * A base for script-driven props that open and close, with Open as its default interaction verb.
 * Open and Close play their configured sound cue and set IsOpen, whose setter switches between the
 * "Open" and "Closed" animations.
 */
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    [TinyEntity]
    public class OpenableThing : InteractiveThing
    {
        bool isOpen;

        public OpenableThing(string name) : base(name) => this.Verb = InteractionVerb.Open;

        [TinyMethod(CodingContext.Execution)]
        public void Close()
        {
            // The sound plays even if the thing is already closed; only the animation depends on
            // an actual change.
            this.PlaySoundCue(this.CloseSound);
            this.IsOpen = false;
        }
        [TinyProperty(CodingContext.ThingDeclaration)]
        public SoundCue CloseSound { get; set; }

        [PersistentProperty, TinyProperty(CodingContext.Any)]
        public bool IsOpen
        {
            get => this.isOpen;
            set
            {
                // Assigning the current value leaves the animation untouched.
                if (value != this.isOpen)
                {
                    this.isOpen = value;
                    this.PlayAnimation(this.isOpen ? "Open" : "Closed");
                }
            }
        }
        
        [PersistentProperty, TinyProperty(CodingContext.Any)]
        public LockKind LockKind { get; set; }

        [TinyMethod(CodingContext.Execution)]
        public void Open()
        {
            this.PlaySoundCue(this.OpenSound);
            this.IsOpen = true;
        }
        [TinyProperty(CodingContext.ThingDeclaration)]
        public SoundCue OpenSound { get; set; }
    }
}
