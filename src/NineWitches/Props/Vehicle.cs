/*
 * Vehicle is a prop base with an engine that shakes the body, a door, headlights and a passenger
 * drawn over the body. Truck is one concrete kind. These settings are persistent, script-visible
 * properties. OnUpdate places the overlays from the bounding box and the current shake offset.
 * OnDraw shifts the body and the open door by the shake value only while drawing. OnInvalidate
 * sets each overlay's pivot and mirroring from the facing, so the overlays stay on the matching
 * side of the body.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props {
    [TinyEntity]
    public sealed class Truck : Vehicle {
        /// <summary>
        /// CollisionArea and HitArea are rectangles given in the sprite's own pixel space.
        /// </summary>
        public Truck(string name)
            : base(name) {
            CollisionArea = new Rectangle(0, 24, 59, 10);
            HitArea = new Rectangle(2, 15, 56, 13);
            Size = BodySize.Large;
            Speed = 70;
        }

        /// <summary>
        /// The light sits on the front edge of the bounding box (the right side when facing right),
        /// 4 units down.
        /// </summary>
        protected override Vector2 GetLightPosition() => BoundingBox.GetPoint(IsFacingRight ? RectanglePoint.Right : RectanglePoint.Left, offsetX: 0, offsetY: 4);
    }

    public abstract class Vehicle : Prop {
        private readonly ImageSprite openDoorImage = new ImageSprite();

        /// <summary>
        /// The shake tween is created the first time the engine is switched on and stays null until
        /// then. Readers of it check for null unless the engine is on.
        /// </summary>
        private FloatTween engineShakeTween;
        private SwitchState engineState;
        private bool isDoorOpen;
        /// <summary>
        /// The lights sprite is created in OnInstantiated. OnUpdate and OnDraw use it without a
        /// null check, so they depend on instantiation having happened first.
        /// </summary>
        private ImageSprite lights;
        /// <summary>
        /// The passenger sprite is created the first time PassengerName changes value.
        /// </summary>
        private ImageSprite passengerImage;
        private string passengerName;

        protected Vehicle(string name)
            : base(name) {
            AllowFastSpeed = true;
            Atlas = NWGame.PropsAtlas;
            UseTerrainSounds = false;
            Material = Material.Metal;
            ShadowOffset = new Vector2(0, 1);
            TerrainParticleOrigin = TerrainParticleOrigin.Left;
            ShowTerrainParticlesWhenRunningOnly = false;

            SpriteAnimation standAnimation = Animations.Add(AnimationNames.Stand);
            standAnimation.Frames.Add(standAnimation.Name + "01", 1000);

            SpriteAnimation moveAnimation = Animations.Add(AnimationNames.Move);
            moveAnimation.Frames.AddSequence(moveAnimation.Name, 130, 1, 2, "00");

            StopAnimation();
        }

        /// <summary>
        /// A vehicle whose engine is shaking cannot take the base shake as well.
        /// </summary>
        protected override bool CanShake => engineShakeTween == null || !engineShakeTween.IsRunning;

        /// <summary>
        /// The offset is zero when the engine was never started or the tween has stopped.
        /// </summary>
        protected float EngineShakeVerticalOffset => engineShakeTween?.IsRunning == true ? engineShakeTween.CurrentValue : 0;

        protected abstract Vector2 GetLightPosition();

        protected override void OnDraw(GameTime gameTime) {
            // The body's Y is raised by the shake value only for this draw and restored afterward,
            // so the logical position never moves. The door gets the same temporary offset.
            if (EngineState == SwitchState.On) {
                PositionY += engineShakeTween.CurrentValue;
                base.OnDraw(gameTime);
                if (IsDoorOpen) {
                    openDoorImage.PositionY += engineShakeTween.CurrentValue;
                    openDoorImage.Draw(gameTime);
                    openDoorImage.PositionY -= engineShakeTween.CurrentValue;
                }
                PositionY -= engineShakeTween.CurrentValue;
            }
            else {
                base.OnDraw(gameTime);
                if (IsDoorOpen) {
                    openDoorImage.Draw(gameTime);
                }
            }

            // The passenger and the lights are drawn after the body, on top of it. Their positions
            // already include the shake offset added in OnUpdate.
            passengerImage?.Draw(gameTime);

            if (LightState == SwitchState.On) {
                lights.Draw(gameTime);
            }
        }

        protected override void OnInstantiated(bool fromSaveFile) {
            base.OnInstantiated(fromSaveFile);
            // The light image is looked up as the prop's ImagePath plus "Light". Invalidate then
            // applies the current facing to it.
            lights = new ImageSprite(Atlas.GetImage(ImagePath + "Light"));
            Invalidate();
        }

        protected override void OnInvalidate() {
            base.OnInvalidate();

            if (lights != null) {
                // Facing right pivots the overlays on their left edge, and facing left pivots them
                // on their right edge and mirrors them, so they line up with the matching corner
                // of the bounding box.
                lights.PivotOrigin = IsFacingRight ? RectanglePoint.Left : RectanglePoint.Right;
                lights.Effects = IsFacingLeft ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            }

            if (passengerImage != null) {
                passengerImage.PivotOrigin = IsFacingRight ? RectanglePoint.LeftTop : RectanglePoint.RightTop;
                passengerImage.Effects = IsFacingLeft ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            }

            if (openDoorImage != null) {
                openDoorImage.PivotOrigin = IsFacingRight ? RectanglePoint.LeftTop : RectanglePoint.RightTop;
                openDoorImage.Effects = IsFacingLeft ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            }
        }

        protected override void OnInvalidateFrames() {
            base.OnInvalidateFrames();
            // The open-door image is reloaded whenever the frames are invalidated. With no atlas
            // it becomes null.
            openDoorImage.Image = Atlas?.GetImage(ImagePath + "DoorOpen");
        }

        protected override void OnMove() {
            base.OnMove();
            PlayAnimation(AnimationNames.Move);
            // Starting to move always closes the door.
            IsDoorOpen = false;
        }

        protected override void OnPivotOriginChanged() {
            base.OnPivotOriginChanged();
            Invalidate();
        }

        protected override void OnUpdate(GameTime gameTime) {
            base.OnUpdate(gameTime);

            engineShakeTween?.Update(gameTime);
            // Invalidate runs every frame, so any facing change is reflected in the overlay pivots
            // before they are placed.
            Invalidate();

            lights.Position = GetLightPosition();
            lights.PositionY += EngineShakeVerticalOffset;

            // The passenger is placed only when an image was found, at the same top corner that
            // its pivot uses.
            if (passengerImage?.Image != null) {
                passengerImage.Position = BoundingBox.GetPoint(IsFacingRight ? RectanglePoint.LeftTop : RectanglePoint.RightTop);
                passengerImage.PositionY += EngineShakeVerticalOffset;
            }

            if (IsDoorOpen) {
                openDoorImage.Position = IsFacingLeft ? BoundingBox.GetPoint(RectanglePoint.RightTop) : BoundingBox.GetPoint(RectanglePoint.LeftTop);
            }
        }

        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public SwitchState EngineState {
            get => engineState;
            set {
                if (value != engineState) {
                    engineState = value;
                    if (engineState == SwitchState.On) {
                        if (engineShakeTween == null) {
                            engineShakeTween = new FloatTween();
                        }
                        // The shake loops from 0 to 0.5 over 66, with -1 passed as the repeat
                        // argument. Turning the engine on again restarts the same tween.
                        engineShakeTween.Start(TweenStyle.Linear, 0, 0.5f, 66, -1);
                    }
                    else {
                        engineShakeTween?.Stop();
                    }
                }
            }
        }

        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public bool IsDoorOpen {
            get => isDoorOpen;
            set {
                if (value != isDoorOpen) {
                    isDoorOpen = value;
                    // Every change of door state calls OnStopMoving, whether the door opens or
                    // closes.
                    OnStopMoving();
                }
            }
        }

        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public SwitchState LightState { get; set; }

        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public string PassengerName {
            get => passengerName;
            set {
                if (value != passengerName) {
                    passengerName = value;
                    if (passengerImage == null) {
                        passengerImage = new ImageSprite {
                            PivotOrigin = RectanglePoint.LeftTop
                        };
                    }
                    // A null name clears the picture. Any other name is looked up as ImagePath
                    // plus the name.
                    passengerImage.Image = passengerName == null ? null : Atlas?.GetImage(ImagePath + passengerName);
                }
            }
        }
    }
}
