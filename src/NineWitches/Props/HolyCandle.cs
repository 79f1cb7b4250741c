using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// The holy candle.
    /// </summary>
    [TinyEntity]
    public sealed class HolyCandle : Prop
    {
        #region Fields

        private bool isLit;
        private readonly ColorTween colorTween = new ColorTween();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HolyCandle"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public HolyCandle(string name) : base(name)
        {
            this.Atlas = NWGame.PropsAtlas;
            this.IsHittable = false;
            this.ShadowSize = 0;
            this.Animations.Add("Off").Frames.Add("Off", 1000);
            this.Animations.Add("On").Frames.Add("On", 1000);
            // Starts lit, so the setter runs once and starts the flicker.
            this.IsLit = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the candle is lit.
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public bool IsLit
        {
            get => this.isLit;
            set
            {
                if (value != this.isLit)
                {
                    this.isLit = value;
                    this.PlayAnimation(this.isLit ? "On" : "Off");

                    if (this.isLit)
                    {
                        // Flickers between full and 90 percent white at a random 80 to 180 ms
                        // period, looping forever.
                        this.colorTween.Start(TweenStyle.Linear, Color.White, Color.White * 0.9f, GameHelper.RandomNext(80, 180), -1);
                        this.Tweens.ColorTween = this.colorTween;
                    }
                    else
                    {
                        // The animation switches to "Off" and the flicker stops, but the tween
                        // stays assigned.
                        this.colorTween.Stop();
                    }
                }
            }
        }

        #endregion
    }
}
