/*
 * A poolable sprite particle that an owner configures through the Set*Behavior methods. Each
 * Update lowers Age by the elapsed milliseconds, then moves, rotates and scales the particle and
 * blends its color. Draw renders the particle through the shared TinyGame sprite batch only while
 * Age is positive. The pool treats the particle as free once Age reaches zero or below, and calls
 * Reset before handing it out again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TinyEngine
{
    public sealed class Particle : IPoolable
    {
        private Color color;
        private Vector2 position;

        /// <summary>
        /// Runs Reset so a new particle starts in the same state that a pooled one gets when it is
        /// reused.
        /// </summary>
        public Particle()
        {
            Reset();
        }

        Boolean IPoolable.IsReusable
        {
            get
            {
                // Setting a positive Age through SetMotionBehavior or the Age property marks the
                // particle as in use until Age counts back down.
                return Age <= 0;
            }
        }
        void IPoolable.ResetForReuse()
        {
            Reset();
        }

        private void UpdateColor()
        {
            // When both colors are white the color field is left alone, so a value written through
            // the Color property stays in effect.
            if (InitialColor == Color.White && FinalColor == Color.White)
            {
                return;
            }

            // Age counts down, so an Age above FadeAge means the fade has not started yet and the
            // initial color is shown.
            if (InitialColor == FinalColor || (Age > FadeAge && FadeAge != 0))
            {
                color = InitialColor;
                return;
            }

            if (FadeAge == 0)
            {
                color = FinalColor;
                return;
            }

            // The weight moves from InitialColor toward FinalColor as Age falls. With FadeAge 1000
            // and Age 250, the blend is 0.25 initial and 0.75 final, so an initial R of 200 and a
            // final R of 0 give R = 50.
            Single percentageComplete = (Single)Age / FadeAge;
            Single inversePercentageComplete = 1.0f - percentageComplete;

            color.R = (Byte)((percentageComplete * InitialColor.R) + (inversePercentageComplete * FinalColor.R));
            color.G = (Byte)((percentageComplete * InitialColor.G) + (inversePercentageComplete * FinalColor.G));
            color.B = (Byte)((percentageComplete * InitialColor.B) + (inversePercentageComplete * FinalColor.B));
            color.A = (Byte)((percentageComplete * InitialColor.A) + (inversePercentageComplete * FinalColor.A));
        }
        private void UpdatePosition(GameTime gameTime)
        {
            // Inertia is applied once per update rather than per second, so a value of 0.9 cuts
            // velocity by a tenth each frame, however long the frame was.
            Velocity *= Inertia;
            Velocity += Acceleration * (Single)gameTime.ElapsedGameTime.TotalSeconds;
            Position += Velocity * (Single)gameTime.ElapsedGameTime.TotalSeconds;
        }
        private void UpdateRotation(GameTime gameTime)
        {
            // This multiplies the angle itself. At the reset value of 0, each update discards the
            // previous angle and keeps only RotationSpeed times the elapsed seconds, while a value
            // of 1 lets the angle accumulate.
            Rotation *= RotationInertia;
            Rotation += RotationSpeed * (Single)gameTime.ElapsedGameTime.TotalSeconds;
        }
        private void UpdateScale(GameTime gameTime)
        {
            ScaleSpeed += ScaleAcceleration * (Single)gameTime.ElapsedGameTime.TotalSeconds;
            Scale += ScaleSpeed * (Single)gameTime.ElapsedGameTime.TotalSeconds;
            // Growth stops at MaximumScale and shrinking stops at zero.
            Scale = MathHelper.Clamp(Scale, 0, MaximumScale);
        }

        internal void Draw()
        {
            if (Age > 0)
            {
                // The origin is Vector2.Zero, so rotation and scale pivot on the image's top-left
                // corner. Because Reset clears Image, an Image must be assigned before a positive
                // Age makes this line run.
                TinyGame.Instance.SpriteBatch.Draw(Image.Texture, Position, Image.SourceRect, color, Rotation, Vector2.Zero, Scale, Effects, 0);
            }
        }
        internal void Update(GameTime gameTime)
        {
            // A particle whose Age is exactly zero still gets one more update, which drives Age
            // negative and stops any further updates.
            if (Age < 0)
            {
                return;
            }

            // Milliseconds is only the millisecond component of the elapsed TimeSpan, so an
            // elapsed time of 1.2 s subtracts 200.
            Age -= gameTime.ElapsedGameTime.Milliseconds;
            UpdatePosition(gameTime);
            UpdateRotation(gameTime);
            UpdateScale(gameTime);
            UpdateColor();
        }

        public Vector2 Acceleration { get; set; }
        public Int32 Age { get; set; }
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                // The channels are copied into the backing field, and UpdateColor overwrites it on
                // the next update unless InitialColor and FinalColor are both white.
                color.R = value.R;
                color.G = value.G;
                color.B = value.B;
                color.A = value.A;
            }
        }
        public SpriteEffects Effects { get; set; }
        public Int32 FadeAge { get; set; }
        public Color FinalColor { get; set; }
        public AtlasImage Image { get; set; }
        public Single Inertia { get; set; }
        public Color InitialColor { get; set; }
        public Single MaximumScale { get; set; }
        public Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                // An unchanged position skips the clamping call through TinyGame.Instance.
                if (value != position)
                {
                    position = TinyGame.Instance.ClampToFloatingPointPrecision(value);
                }
            }
        }
        /// <summary>
        /// Returns motion, rotation, scale and color settings to neutral values: no movement, an
        /// Inertia of 1 that keeps velocity unchanged, a scale of 1 capped at 1, and white for both
        /// colors.
        /// </summary>
        public void Reset()
        {
            Age = 0;
            Position = Vector2.Zero;
            Velocity = Vector2.Zero;
            Acceleration = Vector2.Zero;
            Inertia = 1.0f;
            Rotation = 0.0f;
            RotationInertia = 0.0f;
            RotationSpeed = 0.0f;
            Scale = 1.0f;
            ScaleSpeed = 0.0f;
            ScaleAcceleration = 0.0f;
            MaximumScale = 1.0f;
            InitialColor = Color.White;
            FinalColor = Color.White;
            Image = null;
        }
        public Single Rotation { get; set; }
        public Single RotationInertia { get; set; }
        public Single RotationSpeed { get; set; }
        public Single Scale { get; set; }
        public Single ScaleAcceleration { get; set; }
        public Single ScaleSpeed { get; set; }
        public void SetColorBehavior(Color initialColor, Color finalColor, Int32 fadeAge)
        {
            InitialColor = initialColor;
            FinalColor = finalColor;
            FadeAge = fadeAge;
        }
        public void SetMotionBehavior(Int32 age, Vector2 position, Vector2 velocity, Vector2 acceleration, Single inertia)
        {
            // A positive age makes the particle live, so Update advances it and Draw renders it
            // until Age falls to zero.
            Age = age;
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Inertia = inertia;
        }
        public void SetRotationBehavior(Single rotation, Single rotationSpeed, Single rotationInertia)
        {
            Rotation = rotation;
            RotationSpeed = rotationSpeed;
            RotationInertia = rotationInertia;
        }
        public void SetScaleBehavior(Single scale, Single scaleSpeed, Single scaleAcceleration, Single maximumScale)
        {
            Scale = scale;
            ScaleSpeed = scaleSpeed;
            ScaleAcceleration = scaleAcceleration;
            MaximumScale = maximumScale;
        }
        public Vector2 Velocity { get; set; }
    }
}
