/*
 * Shows one speech bubble from Emitter as a HUD scene that does not stop the avatar. Loading the
 * content swaps in the character's talk animation, plays a laugh cue or voice, vibrates for text
 * ending in "!!" and shows the bubble. Unloading restores the animation and hides the bubble and
 * the subtitle. The scene pops itself when the bubble becomes hidden or the emitter is being hit.
 */
using Microsoft.Xna.Framework;
using NineWitches.Effects;
using SylaTo;
using TinyEngine;

namespace NineWitches.UI
{
    public sealed class UISpeechBubble : HUDScene
    {
        private readonly SpeechBubble speechBubble = new SpeechBubble();
        private int buttonDelay;
        private string previousTalkAnimation;

        public UISpeechBubble() : base(GameInputBinding.CloseSpeechBubble,
            HUDSceneSettings.NoButton | HUDSceneSettings.DoNotStopAvatar)
        {
        }

        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);
            speechBubble.Draw(gameTime);
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            // Session menu input is checked before any bubble input.
            if (NWGame.Session.HandleMenuInput())
                return InputHandleResult.Handled;

            if (speechBubble.State == SpeechBubbleState.Hidden)
            {
                PopScene();
                return InputHandleResult.Handled;
            }
            // A first press while typing finishes the text and starts a 400 ms lockout. A press
            // after the lockout has run out closes the bubble.
            if (InputBinding.IsPressed(NWGame.PlayerIndex))
            {
                if (speechBubble.State == SpeechBubbleState.Typing)
                {
                    speechBubble.StopTyping();
                    buttonDelay = 400;
                }
                else if (buttonDelay <= 0)
                {
                    PopScene();
                }
                return InputHandleResult.Handled;
            }
            return base.OnHandleInput(gameTime);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            buttonDelay = 0;
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();

            // The previous animation is saved under the same condition that OnUnloadContent checks
            // before restoring it.
            if (Emitter is Character character && !string.IsNullOrWhiteSpace(TalkAnimationName))
            {
                previousTalkAnimation = character.TalkAnimationName;
                character.TalkAnimationName = TalkAnimationName;
            }

            SoundCue voiceSoundCue = null;

            if (Text == "Commons.HaHa")
            {
                Emitter?.PlaySoundCue(SoundCueName.HaHa);
                Emitter.Vibrate(200, 0.3f);
            }
            else
                voiceSoundCue = Emitter?.VoiceSound;

            // Text is looked up as a key, and the raw Text is used when the lookup is blank, so
            // the "!!" check works for plain text as well.
            var txt = TextRepository.GetValue(Text);
            if (string.IsNullOrWhiteSpace(txt))
                txt = Text;

            if (txt != null && txt.EndsWith("!!"))
                Emitter.Vibrate(400, 0.3f);

            SoundCueInstance voiceSound = null;

            // When speech bubbles are muted, null is passed as the voice instance.
            if (!SoundEngine.MuteSpeechBubbles)
                voiceSound = voiceSoundCue?.PopInstance();

            speechBubble.Show(Emitter, Text, BubbleKind, voiceSound, 0);
        }

        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();

            if (Emitter is Character character && !string.IsNullOrWhiteSpace(TalkAnimationName))
                character.TalkAnimationName = previousTalkAnimation;

            speechBubble.Hide();
            NWGame.Session?.HUD.Subtitle.Hide();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // The lockout counts down by the frame's elapsed milliseconds, and the continue button
            // stays hidden until it reaches zero.
            if (buttonDelay > 0)
                buttonDelay -= gameTime.ElapsedGameTime.Milliseconds;

            speechBubble.IsButtonVisible = buttonDelay <= 0;
            speechBubble.Update(gameTime);

            if (Emitter is DamageableThing damageableThing && damageableThing.IsBeingHit)
                PopScene();
        }

        public SpeechBubbleKind BubbleKind { get; set; }

        public InteractiveThing Emitter { get; set; }

        public string TalkAnimationName { get; set; }

        public string Text { get; set; }
    }
}
