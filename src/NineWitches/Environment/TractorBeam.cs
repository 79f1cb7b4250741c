/*
 * A script-driven beam that is transparent after loading. Show fades it in to 70% white, then
 * Blink keeps fading between that colour and 70% of it, while particles rise behind it.
 * ShowImmediatly does the same fade in 100 instead of 1000, without particles. Hide fades the
 * colour to transparent.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;
using NineWitches.VisualEffects;

namespace NineWitches.Environment
{
    [TinyEntity]
    public sealed class TractorBeam : Thing25D
    {
        private const float alpha = 0.7f;
        public TractorBeam(string name) : base(name)
        {
            Atlas = NWGame.EnvironmentAtlas;
            // A single-frame animation holding the beam image.
            Animations.Add(string.Empty).Frames.Add(NWGame.EnvironmentAtlas.TractorBeam.Name, 1000);
        }
        /// <summary>
        /// Fades from the present colour to alpha times it: after Show, from white*0.7 to
        /// white*0.49.
        /// </summary>
        private void Blink() => Tweens.ColorTween = ColorTween.StartNew(TweenStyle.QuadraticEaseIn, Color, Color * alpha, 500, -1);
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // Set after the base load so the beam stays invisible until Show.
            Color = Color.Transparent;
        }
        [TinyMethod(CodingContext.Execution)]
        public void Hide() => Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color, Color.Transparent, 1000);
        [TinyMethod(CodingContext.Execution)]
        public void Show()
        {
            Tweens.ColorTween = ColorTween.StartNew(TweenStyle.QuadraticEaseIn, Color.Transparent, Color.White * alpha, 1000, Blink);
            AscendingParticlesEffect particlesEffect = new AscendingParticlesEffect
            {
                DrawOrder = VisualEffectDrawOrder.Back
            };
            particlesEffect.Start(this, ColorPalette.TractorBeamParticle, 20, -1);
            // Each Show adds a new particle effect. Hide fades only the beam's colour.
            AddVisualEffect(particlesEffect);
        }
        [TinyMethod(CodingContext.Execution)]
        public void ShowImmediatly() => Tweens.ColorTween = ColorTween.StartNew(TweenStyle.QuadraticEaseIn, Color.Transparent, Color.White * alpha, 100, Blink);
    }
}
