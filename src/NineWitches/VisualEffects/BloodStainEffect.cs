/*
 * Plays a blood stain as a sprite that steps through ten atlas frames over a random 15000 to 30000
 * while its tint fades. OnStart picks a stain image set and starts a frame tween from 1 to 10 and
 * a color tween of the same duration. OnUpdate advances both and swaps image and color only when
 * the whole frame number changes. The effect reports completion once the frame tween is no longer
 * running. A BloodKind of None returns from OnStart before any tween starts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;
using TinyEngine;

namespace NineWitches.VisualEffects
{
    public sealed class BloodStainEffect : VisualEffect
    {
        private const int frameCount = 10;

        private readonly ColorTween fadeTween = new ColorTween();
        private readonly FloatTween frameTween = new FloatTween();
        private readonly ImageSprite sprite = new ImageSprite { PivotOrigin = RectanglePoint.Middle };

        private BloodKind bloodKind = 0;
        private int imageIndex = 0;
        private string imagePrefix = null;
        private Vector2 spawnPosition = new Vector2();

        protected override bool IsCompleted()
        {
            // Ties completion to the frame tween only; the fade shares its duration.
            return frameTween.State != RunningState.Running;
        }

        protected override void OnDraw(GameTime gameTime)
        {
            sprite.Draw(gameTime);
        }

        protected override void OnStart()
        {
            base.OnStart();

            if (bloodKind == BloodKind.None)
                return;

            Color color = ColorPalette.GetBloodColor(bloodKind);

            sprite.Position = spawnPosition;

            // Image set prefix built from a random number in RandomNext(1, 3).
            imagePrefix = "BloodStain" + GameHelper.RandomNext(1, 3) + "-";
            frameTween.Start(TweenStyle.QuadraticEaseOut, 1, frameCount, GameHelper.RandomNext(15000, 30000));

            // Creature blood starts at full color, other kinds at 70 percent; both fade to 10
            // percent.
            float factor = bloodKind == BloodKind.Creature ? 1 : 0.7f;
            fadeTween.Start(TweenStyle.QuadraticEaseOut, color * factor, color * 0.1f, frameTween.Duration);
            // Sets the tint now, because OnUpdate changes color only on frame changes.
            sprite.Color = fadeTween.CurrentValue;

            // -1 never equals a tween frame, so the first running update always loads an image.
            imageIndex = -1;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            frameTween.Update(gameTime);
            fadeTween.Update(gameTime);

            if (frameTween.State == RunningState.Running && imageIndex != (int)frameTween.CurrentValue)
            {
                // The cast truncates, so values 1.0 to 1.99 all show frame 1.
                imageIndex = (int)frameTween.CurrentValue;

                sprite.Color = fadeTween.CurrentValue;
                // Frame names are the prefix plus a two-digit index; e.g. prefix BloodStain2- and
                // index 7 give BloodStain2-07. Invariant culture keeps the digits the same under
                // any locale.
                sprite.Image = NWGame.EnvironmentAtlas[imagePrefix + imageIndex.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')];
            }
        }

        public void Start(Vector2 spawnPosition, BloodKind bloodKind)
        {
            this.spawnPosition = spawnPosition;
            this.bloodKind = bloodKind;

            Start();
        }
    }
}
