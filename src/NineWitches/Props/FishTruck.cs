/*
 * A large vehicle prop with two overlay sprites, a window and sign lights, that follow the truck's
 * position plus its engine-shake offset. OnUpdate counts down a random 6 to 10 second timer. When
 * the timer runs out with the sign on, a zap cue plays and the blinker starts, and OnDraw skips
 * the sign lights on the blinker's true value, making them flicker. IsSignOn and IsWindowOpen are
 * persistent script properties.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    [TinyEntity]
    public sealed class FishTruck : Vehicle
    {
        /// <summary>
        /// Holds false or true. While it is running, a true value hides the sign lights.
        /// </summary>
        readonly Blinker<bool> blinker = new Blinker<bool>(false, true);
        bool isWindowOpen;
        /// <summary>
        /// Milliseconds until the next flicker attempt, refilled by ResetLightTiltCooldown.
        /// </summary>
        int lightTiltCooldown;
        readonly ImageSprite signLights = new ImageSprite { PivotOrigin = RectanglePoint.Bottom };
        readonly TinyTimer signSoundFxTimer = new TinyTimer();
        readonly AnimatedSprite window = new AnimatedSprite { PivotOrigin = RectanglePoint.Bottom };

        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public bool IsSignOn { get; set; } = true;

        public FishTruck(string name) : base(name)
        {
            this.AllowFastSpeed = true;
            this.CollisionArea = new Rectangle(0, 65, 89, 7);
            this.HitArea = new Rectangle(4, 36, 62, 20);
            this.Size = BodySize.Large;
            this.Speed = 80;
            this.FastSpeed = 110;
            // Two window frames: index 0 is closed and index 1 is open. The animation is stopped
            // so the frame only changes through IsWindowOpen.
            this.window.Animations.Add("").Frames.AddSequence("Window", 1000, 1, 2, "00");
            this.window.StopAnimation();
            this.ResetLightTiltCooldown();
        }

        void ResetLightTiltCooldown() => this.lightTiltCooldown = GameHelper.RandomNext(6000, 10000);

        protected override Vector2 GetLightPosition() => this.GetRelativePoint(75, 55);
        protected override void OnAtlasChanged()
        {
            base.OnAtlasChanged();
            // Both overlays are re-resolved from the truck's atlas and image path on every atlas
            // change. The sign image is the image path plus "SignLights".
            this.signLights.Image = this.Atlas?.GetImage(this.ImagePath + "SignLights");
            this.window.Atlas = this.Atlas;
            this.window.ImagePath = this.ImagePath;
        }
        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);
            this.window.Draw(gameTime);
            if (this.IsSignOn)
            {
                if (!this.blinker.IsRunning || !this.blinker.CurrentValue)
                {
                    this.signLights.Draw(gameTime);
                }
            }
        }
        protected override void OnPositionChanged()
        {
            base.OnPositionChanged();
            this.signLights.Position = this.Position;
            // Adding the shake offset keeps the overlays aligned with the shaking body.
            this.signLights.PositionY += this.EngineShakeVerticalOffset;
            
            this.window.Position = this.Position;
            this.window.PositionY += this.EngineShakeVerticalOffset;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            this.blinker.Update(gameTime);
            this.window.Update(gameTime);
            this.signLights.Update(gameTime);
            this.signSoundFxTimer.Update(gameTime);
            // The countdown pauses during a flicker, so a new flicker cannot start mid-blink.
            if (this.lightTiltCooldown > 0 && !this.blinker.IsRunning)
            {
                this.lightTiltCooldown -= gameTime.ElapsedGameTime.Milliseconds;
                if (this.lightTiltCooldown <= 0)
                {
                    if (this.IsSignOn)
                    {
                        this.PlaySoundCue(SoundCueName.ElectricShockZap);
                        this.blinker.Start(66, 20);
                    }
                    // The cooldown is reset whether or not the sign is on, so a switched-off sign
                    // simply skips this flicker.
                    this.ResetLightTiltCooldown();
                }
            }
        }

        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public bool IsWindowOpen
        {
            get => this.isWindowOpen;
            set
            {
                // Only an actual change moves the window frame.
                if (value != this.isWindowOpen)
                {
                    this.isWindowOpen = value;
                    this.window.CurrentAnimation.GoTo(this.isWindowOpen ? 1 : 0);
                }
            }
        }
    }
}
