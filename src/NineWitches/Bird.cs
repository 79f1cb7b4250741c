using NineWitches.AI;
using System;
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches
{
    /// <summary>
    /// Represents a common bird that populates the game world
    /// </summary>
    [TinyEntity]
    public class Bird : LivingThing
    {
        private readonly BirdController controller;
        private int idleSoundCooldown;

        /// <summary>
        /// Initializes a new instance of Bird class
        /// </summary>
        public Bird(string name) : base(name)
        {
            Atlas = NWGame.CharactersAtlas;
            controller = new BirdController(this);
            IsTerrainSensitive = false;
            UseTerrainSounds = false;
            IsHittable = false;
        }

        protected override void OnLoadContent()
        {
            // The controller is attached at content load, not in the constructor.
            Controller = controller;
        }

        protected override void OnUpdate(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // A cooldown of zero or less draws a fresh random wait; the sound plays on the frame
            // the countdown crosses zero, and the next frame draws a new wait.
            if (idleSoundCooldown <= 0)
            {
                // Set a new value.
                idleSoundCooldown = IdleSoundInterval.Random();
            }
            else
            {
                // Update countdown.
                idleSoundCooldown -= gameTime.ElapsedGameTime.Milliseconds;
                if (idleSoundCooldown <= 0)
                {
                    PlayIdleSound();
                }
            }
        }

        /// <summary>
        /// Determines if the shadow is visible depending on the rendering context
        /// </summary>
        public override bool CanDrawShadow => !IsFlying && base.CanDrawShadow;

        /// <summary>
        /// The sound played periodically based on the spatial parameters
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public SoundCue IdleSound { get; set; }

        /// <summary>
        /// The range (in milliseconds) for playing the sound effects for the idle state
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Int32Range IdleSoundInterval { get; set; }

        /// <summary>
        /// Plays a sound cue
        /// </summary>
        public SoundCueInstance PlayIdleSound()
        {
            SoundCueInstance instance = null;

            if (IdleSound != null && !IdleSound.IsLocked)
            {
                instance = PlaySoundCue(IdleSound);
                // Locking the cue for a random 5 to 10 seconds also stops other birds that share
                // this cue, so a flock doesn't chirp all at once.
                IdleSound.Lock(GameHelper.RandomNext(5000, 10000));
            }

            return instance;
        }
    }
}
