/*
 * A scene star that twinkles by fading its colour between white and 80% white, with a random
 * period between 100 and 140 per star so stars flicker out of step.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Environment
{
    [TinyEntity]
    public sealed class Star : Thing25D
    {
        public Star(string name) : base(name)
        {
            Atlas = NWGame.EnvironmentAtlas;
            PivotOrigin = RectanglePoint.Middle;
            Color color = Color.White, anotherColor = color * 0.8f;
            int duration = GameHelper.RandomNext(100, 140);
            Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, color, anotherColor, duration, -1);
        }
    }
}
