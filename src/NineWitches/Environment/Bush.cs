/*
 * A decoration that sways by stretching vertically between scale 1 and 1.01, each bush starting at
 * a random point of the cycle so bushes do not move in step.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Environment
{
    [TinyEntity]
    public sealed class Bush : Decoration
    {
        private readonly FloatTween scaleYTween = FloatTween.StartNew(TweenStyle.Linear, 1, 1.01f, 1500, -1);
        public Bush(string name) : base(name)
        {
            scaleYTween.RandomizeTime();
        }
        #region GameObject implementation
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            scaleYTween.Update(gameTime);
            // Overwrites ScaleY every frame after the base update.
            ScaleY = scaleYTween.CurrentValue;
        }
        #endregion
    }
}
