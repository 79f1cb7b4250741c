using Microsoft.Xna.Framework;
using System;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// A pig character.
    /// </summary>
    [TinyEntity]
    public sealed class Pig : LivingThing
    {
        // ------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="Pig"/> class.
        /// </summary>
        /// <param name="name">The thing's name.</param>
        public Pig(String name) : base(name)
        {
            this.Atlas = NWGame.CharactersAtlas;
            this.IsTerrainSensitive = false;
            this.ShadowSize = 10;
            this.Speed = 40;
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called when this game object loads its content.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called when the position has been changed.
        /// </summary>
        protected override void OnPositionChanged()
        {
            base.OnPositionChanged();
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Called when the object is being update.
        /// </summary>
        /// <param name="gameTime">The game time</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // On the first update the interval is zero, so the pig wanders right away and then
            // waits 5 to 10 seconds.
            if (this.idleInterval <= 0)
            {
                this.idleInterval = GameHelper.RandomNext(5000, 10000);
                // Each wander moves the pig a short random distance, bounded by the two arguments,
                // inside its walk area.
                this.MoveRandomlyWithinWalkArea(30, 60);
                // Grunts on only some wanders, with the odds given by a ten-sided roll coming up
                // under 3.
                if (DiceBag.Dice10.Roll() < 3)
                {
                    this.PlaySoundCue(SoundCueName.Pig);
                }
            }
            else
            {
                // Elapsed time is subtracted as whole milliseconds of the frame, so the interval
                // may go below zero before the next wander.
                this.idleInterval -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        // Privates
        private int idleInterval;  // In [ms]
    }
}
