/*
 * A movable wheelchair prop with a separate Wheel sprite that is drawn over the body and updated
 * after it each frame.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.Props {
    [SylaTo.Scripting.TinyEntity]
    public sealed class Wheelchair : Thing25D {
        private readonly Wheel wheel;

        public Wheelchair(string name) : base(name) {
            Atlas = NWGame.EnvironmentAtlas;
            ShadowSize = 10;
            Speed = 50;

            Animations.Add(string.Empty).Frames.Add("Wheelchair", 1000);

            // The wheel is positioned at offset (4, 6) relative to the wheelchair.
            wheel = new Wheel(this, NWGame.EnvironmentAtlas.WheelchairWheel) {
                Position = new Vector2(4, 6)
            };
        }

        protected override void OnDraw(GameTime gameTime) {
            base.OnDraw(gameTime);
            wheel.Draw(gameTime);
        }

        protected override void OnUpdate(GameTime gameTime) {
            base.OnUpdate(gameTime);

            if (IsMoving) {
                // The wheel's rotation speed is set to 8 on every frame in which the chair moves.
                wheel.RotationSpeed = 8;
            }

            wheel.Update(gameTime);
        }
    }
}
