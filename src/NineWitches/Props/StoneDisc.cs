using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using NineWitches.VisualEffects;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// The stone disc.
    /// </summary>
    [TinyEntity]
    public sealed class StoneDisc : Prop
    {
        #region Fields

        private readonly FloatTween verticalTween = new FloatTween();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StoneDisc"/> class.
        /// </summary>
        /// <param name="name">The name of the prop.</param>
        public StoneDisc(string name) : base(name)
        {
            this.Atlas = NWGame.PropsAtlas;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ends the vibration.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public void EndVibration()
        {
            // Stops only the position tween started by StartVibration.
            this.Tweens.PositionTween?.Stop();
        }

        /// <summary>
        /// Shakes the prop.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public override void Shake()
        {
            // Replaces the base shake with a horizontal shake, a ground effect and a short
            // vertical hop.
            this.ShakeHorizontally();

            var groundMound = new CreatureVanishEffect();
            groundMound.Start(this.BoundingBox);
            this.AddVisualEffect(groundMound);

            // Rises 4 pixels over 100 ms, repeated twice with easing, applied as the Y tween. A hop
            // in progress is not restarted, so it never starts from a raised position.
            if (!this.verticalTween.IsRunning)
            {
                this.verticalTween.Start(TweenStyle.QuadraticEaseInOut, this.PositionY, this.PositionY - 4, 100, 2);
                this.Tweens.PositionYTween = this.verticalTween;
            }
        }

        /// <summary>
        /// Shows the floor impact effect.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public void ShowFloorImpactEffect()
        {
            // Two impact effects are added, one behind and one in front of the disc, so dust
            // surrounds it.
            var floorImpact = new FloorImpactEffect
            {
                DrawOrder = VisualEffectDrawOrder.Back
            };

            floorImpact.Start(this.BoundingBox, ColorPalette.MoonDust);
            this.AddVisualEffect(floorImpact);

            floorImpact = new FloorImpactEffect
            {
                DrawOrder = VisualEffectDrawOrder.Front
            };

            floorImpact.Start(this.BoundingBox, ColorPalette.MoonDust);
            this.AddVisualEffect(floorImpact);
        }

        /// <summary>
        /// Starts the vibration.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public void StartVibration()
        {
            // Oscillates 0.5 pixel on both axes around the start position every 90 ms, repeating
            // without end until EndVibration.
            var delta = Vector2.One * 0.5f;
            this.Tweens.PositionTween = Vector2Tween.StartNew(TweenStyle.Linear, this.Position + delta, this.Position - delta, 90, -1);
        }

        #endregion
    }
}
