using System;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// The telephone.
    /// </summary>
    [TinyEntity]
    public class Telephone : InteractiveThing
    {
        #region Fields

        private bool isRinging;
        private int ringCooldown;
        private int ringInterval;
        private SoundCueInstance ringSound;
        /// <summary>
        /// Decimals of 0 keep the shake on whole pixels.
        /// </summary>
        private readonly FloatTween shakeTween = new FloatTween { Decimals = 0 };

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Telephone"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public Telephone(string name) : base(name)
        {
            this.Verb = InteractionVerb.Use;
        }

        #endregion

        #region Methods

        private static bool IsTelephoneNumberAvailable(int number)
        {
            if (GameConfig.TelephoneReservedNumbers.Contains(number))
            {
                return false;
            }

            // A number is taken when any telephone in the session already uses it, including this
            // one.
            foreach (var thing in NWGame.Session.AllEntities.OfType<Telephone>())
            {
                if (number == thing.Number)
                {
                    return false;
                }
            }

            return true;
        }

        private void Ring()
        {
            if (this.ringSound == null)
            {
                // One sound instance is kept for the whole ringing spell and released when ringing
                // stops.
                this.ringSound = SoundHelper.GetSoundCue(SoundCueName.Telephone).PopInstance();
            }

            this.PlaySound(this.ringSound);
            this.ringCooldown = 0;
            // The next pause starts at 70 percent of the sound's length, e.g. a 3000 ms ring gives
            // 2100 ms; with no sound 2000 ms is used.
            this.ringInterval = this.ringSound == null ? 2000 : (int)(this.ringSound.Duration * 0.7f);
            // Shakes 0 to 1 pixel every 66 ms until the ring interval ends.
            this.shakeTween.Start(TweenStyle.Linear, 0f, 1f, 66, -1);
            NWGame.Session.HUD.NoiseMessage.Show("SoundCaptions.TelephoneRinging", this.ringInterval);
        }

        /// <summary>
        /// Adds a digit to the dialled number.
        /// </summary>
        /// <param name="number">The digit.</param>
        public void DialNumber(int number)
        {
            // Values above 9 become 0, so 10 dials as 0.
            if (number > 9)
            {
                number = 0;
            }

            // A negative DialedNumber counts as nothing dialled, so a new digit starts a fresh
            // number; e.g. 12 then 3 gives 123.
            string result = this.DialedNumber < 0 ? string.Empty : this.DialedNumber.ToString(CultureInfo.InvariantCulture);
            // Leading zeros vanish on parse, and long sequences overflow int and throw.
            this.DialedNumber = int.Parse(result + number.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the telephone is ringing.
        /// </summary>
        [TinyProperty]
        public bool IsRinging
        {
            get => this.isRinging;
            set
            {
                if (value != this.isRinging)
                {
                    this.isRinging = value;

                    if (this.isRinging)
                    {
                        this.Ring();
                    }
                    else
                    {
                        // Stopping ringing drops the instance so the next ring fetches a new one.
                        this.shakeTween.Stop();
                        this.ringSound?.Stop();
                        this.ringSound = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public int Number { get; set; }

        /// <summary>
        /// Called when the thing is being drawn.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            if (this.shakeTween.IsRunning)
            {
                this.PositionX += this.shakeTween.CurrentValue;
            }

            base.OnDraw(gameTime);

            if (this.shakeTween.IsRunning)
            {
                this.PositionX -= this.shakeTween.CurrentValue;
            }
        }

        /// <summary>
        /// Called when the Thing has been instantiated.
        /// </summary>
        /// <param name="fromSaveFile">A value indicating whether the thing was instantiated from a save file.</param>
        protected override void OnInstantiated(bool fromSaveFile)
        {
            base.OnInstantiated(fromSaveFile);

            // Only brand-new phones get a number; saved games keep theirs.
            if (!fromSaveFile)
            {
                int number;

                // Avoid duplicate numbers
                do
                {
                    number = GameConfig.TelephoneNumberRange.Random();
                }
                while (!IsTelephoneNumberAvailable(number));

                this.Number = number;
            }
        }

        /// <summary>
        /// Called when the content should be Unloaded.
        /// </summary>
        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();
            // Ringing always stops on unload so no ring sound outlives the phone.
            this.IsRinging = false;
        }

        /// <summary>
        /// Called when the entity should be updated.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            this.shakeTween.Update(gameTime);

            if (this.isRinging)
            {
                if (this.ringInterval > 0)
                {
                    this.ringInterval -= gameTime.ElapsedGameTime.Milliseconds;

                    // When the ring phase ends, a 3-second silent pause begins and the shake
                    // stops; when the pause ends, Ring starts the next cycle.
                    if (this.ringInterval <= 0)
                    {
                        this.ringCooldown = 3000;
                        this.shakeTween.Stop();
                    }
                }

                if (this.ringCooldown > 0)
                {
                    this.ringCooldown -= gameTime.ElapsedGameTime.Milliseconds;

                    if (this.ringCooldown <= 0)
                    {
                        this.Ring();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialed number.
        /// </summary>
        [TinyProperty]
        public int DialedNumber { get; set; }

        /// <summary>
        /// Gets a value indicating whether the currently dialed number is valid.
        /// </summary>
        [TinyProperty]
        public bool IsDialedNumberValid =>
            GameHelper.IsBetween(this.DialedNumber, GameConfig.TelephoneNumberRange.Minimum, GameConfig.TelephoneNumberRange.Maximum);

        #endregion
    }
}
