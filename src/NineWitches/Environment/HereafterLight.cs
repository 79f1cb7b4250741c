using Microsoft.Xna.Framework;
using TinyEngine;
using NineWitches.VisualEffects;


namespace NineWitches.Environment
{
    /// <summary>
    /// Represents a beam of light from the Hereafter.
    /// </summary>
    public sealed class HereafterLight : GameObject
    {
        #region Read-only fields

        /// <summary>
        /// Top pivot makes PositionY = 0 hang the beam down from the top of the screen.
        /// </summary>
        private readonly ImageSprite light = new ImageSprite(NWGame.EnvironmentAtlas.HereafterLight) { PivotOrigin = RectanglePoint.Top };

        #endregion

        #region Fields

        /// <summary>
        /// Stays false until Show is first called, so a new light is never drawn.
        /// </summary>
        private bool canDraw;

        #endregion

        #region Methods

        #region Protected methods

        /// <summary>
        /// Only reached while CanDraw is true, which needs canDraw.
        /// </summary>
        protected override void OnDraw(GameTime gameTime)
        {
            light.Draw(gameTime);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            light.Update(gameTime);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Hides the Hereafter light.
        /// </summary>
        public void Hide()
        {
            // Fades out the light
            light.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, light.Color, Color.Transparent, 1000,
                () => canDraw = false);// Once animation end, don't draw it anymore
        }

        /// <summary>
        /// Shows the Hereafter light at the specified X position.
        /// </summary>
        /// <param name="x">The position to place the light object.</param>
        public void Show(int x)
        {
            // Plays sound
            SoundCue sound = NWGame.Session.Location.ContentLibrary.GetSoundCue(SoundCueName.Hereafter.ToString());
            // The cue is loaded into the location library on first use, so later calls find it and
            // skip loading.
            if (sound == null) sound = NWGame.Session.Location.ContentLibrary.LoadSoundCue(SoundCueName.Hereafter.ToString(), SoundCategory.FX, false);
            sound?.Play();

            light.PositionY = 0;
            light.PositionX = x;
            canDraw = true;
            // Show can restart while a Hide fade runs; the new colour tween replaces it, so the
            // hide callback no longer fires.
            light.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.QuadraticEaseIn, Color.Transparent, Color.White, 1000);
            AscendingParticlesEffect particles = new AscendingParticlesEffect();
            particles.DrawOrder = VisualEffectDrawOrder.Back;
            // A new particle effect is added on every Show, so repeated Show calls stack effects
            // on the light.
            particles.Start(light, ColorPalette.SoulParticle, 30, 10);
            light.AddVisualEffect(particles);
        }

        #endregion

        #endregion

        #region Properties

        // Overrides
        public override bool CanDraw => canDraw && base.CanDraw;

        #endregion
    }
}
