using System;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Represents the raven.
    /// </summary>
    [TinyEntity]
    public sealed class Raven : Bird
    {
        // ------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="Raven"/> class.
        /// </summary>
        /// <param name="name">The thing's name.</param>
        public Raven(String name) : base(name)
        {
            this.IdleSound = SoundHelper.GetSoundCue(SoundCueName.Raven);
            // The raven's idle sound repeats at a random interval between 15 and 30 seconds.
            this.IdleSoundInterval = new Int32Range(15000, 30000);
            this.ShadowSize = 4;
            this.Size = BodySize.Small;
            // Animation data is loaded last, after size and sound are set on the bird.
            GameSession.Current.AnimationData.Load(this);
        }
    }
}
