/*
 * Drives a lamp post whose On/Off state switches its animation, a flickering light sprite, a
 * ground shadow and a blinking light area exposed through IAreaProvider. The LightState setter is
 * the single point that starts or stops the flicker tween; OnUpdate then moves the light, copies
 * its tweened color to the shadow and advances the area's blink each frame. Position changes and
 * content loading go through Invalidate, whose override rebuilds the light area's rectangle around
 * the post.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    /// <summary>
    /// The Lamp Post.
    /// </summary>
    [TinyEntity]
    public sealed class LampPost : InteractiveThing, IAreaProvider<LightArea>
    {
        #region Fields

        /// <summary>
        /// Drawn from its top-left corner, which OnUpdate pins to the bounding box's top-left while
        /// the lamp is on.
        /// </summary>
        private readonly ImageSprite light;
        private SwitchState lightState;
        private int lightDelay;
        private readonly ImageSprite shadow;
        private readonly ColorTween colorTween = new ColorTween();
        /// <summary>
        /// Base color of the ground light area; the constructor makes it blink toward a second
        /// color.
        /// </summary>
        private readonly LightArea lightArea = new LightArea(new Color(230, 230, 245));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LampPost"/> class.
        /// </summary>
        /// <param name="name">The name of the thing.</param>
        public LampPost(string name) : base(name)
        {
            this.Atlas = NWGame.PropsAtlas;
            this.ShadowSize = 0;
            this.Animations.Add("Off").Frames.Add("Off", 1000);
            this.Animations.Add("On").Frames.Add("On", 1000);
            // Light and shadow are created only after Atlas is set, because their images are
            // looked up in it.
            this.light = new ImageSprite(this.Atlas[this.ImagePath + "Light"]) { PivotOrigin = RectanglePoint.LeftTop };
            this.shadow = new ImageSprite(this.Atlas[this.ImagePath + "Shadow"]) { PivotOrigin = RectanglePoint.Middle };
            // Goes through the setter, so it plays the "On" animation and attaches the flicker
            // tween to the light; it must follow the creation of light, which the setter uses. The
            // setter acts only if On differs from the field's default.
            this.LightState = SwitchState.On;
            this.lightArea.Blink(TweenStyle.Linear, 300, -1, new Color(200, 230, 230));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Providing null while the lamp is not on means no light area is contributed in that
        /// state.
        /// </summary>
        LightArea IAreaProvider<LightArea>.Area
        {
            get
            {
                if (this.LightState != SwitchState.On)
                {
                    return null;
                }

                return this.lightArea;
            }
        }

        /// <summary>
        /// Gets or sets the state of the lamp.
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public SwitchState LightState
        {
            get => this.lightState;
            set
            {
                if (value != this.lightState)
                {
                    this.lightState = value;

                    // Relies on the enum member names matching the "On" and "Off" animations added
                    // in the constructor.
                    this.PlayAnimation(this.lightState.ToString());

                    if (this.lightState == SwitchState.On)
                    {
                        // Flickers the light's tint between 0.4 and 0.35 of white, with a period
                        // picked at random from 200 to 250 ms so several lamps do not pulse in
                        // step.
                        this.colorTween.Start(TweenStyle.Linear, Color.White * 0.4f, Color.White * 0.35f, GameHelper.RandomNext(200, 250), -1);
                        this.light.Tweens.ColorTween = this.colorTween;
                    }
                    else
                    {
                        this.colorTween.Stop();
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds an 80 by 28 rectangle centered on the post's position; for a post at (100, 50)
        /// the corners are (60, 36), (140, 36), (140, 64) and (60, 64).
        /// </summary>
        private void UpdateLightAreaPosition()
        {
            var points = new Vector2[4];
            points[0] = new Vector2(this.Position.X - 40, this.PositionY - 14);
            points[1] = new Vector2(this.Position.X + 40, this.PositionY - 14);
            points[2] = new Vector2(this.Position.X + 40, this.PositionY + 14);
            points[3] = new Vector2(this.Position.X - 40, this.PositionY + 14);
            this.lightArea.Polygon.SetVertices(points);
        }

        /// <summary>
        /// Called when the atlas folder has changed.
        /// </summary>
        protected override void OnAtlasFolderChanged()
        {
            base.OnAtlasFolderChanged();

            // Light and shadow are assigned later in the constructor, so a call made during
            // construction would find them null.
            if (this.light != null)
            {
                this.light.Image = this.Atlas?.GetImage(this.ImagePath + "Light");
            }

            if (this.shadow != null)
            {
                this.shadow.Image = this.Atlas?.GetImage(this.ImagePath + "Shadow");
            }
        }

        /// <summary>
        /// Called when the thing is being drawn.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);

            if (this.LightState == SwitchState.On)
            {
                if (this.lightDelay <= 0)
                {
                    this.light.Draw(gameTime);
                }
            }
            else if (this.colorTween.IsRunning)
            {
                this.light.Draw(gameTime);
            }
        }

        /// <summary>
        /// Draws the thing's shadow.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnDrawShadow(GameTime gameTime)
        {
            if (this.LightState == SwitchState.On)
            {
                this.shadow.Draw(gameTime);
                this.shadow.Draw(gameTime);
            }
        }

        /// <summary>
        /// Invalidates the object.
        /// </summary>
        protected override void OnInvalidate()
        {
            base.OnInvalidate();

            // The light area is only positioned once the lamp has a location.
            if (this.Location != null)
            {
                this.UpdateLightAreaPosition();
            }
        }

        /// <summary>
        /// Called when the content should be loaded.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // Runs OnInvalidate so the light area is placed once content is ready.
            this.Invalidate();
        }

        /// <summary>
        /// Called when the current position has changed.
        /// </summary>
        protected override void OnPositionChanged()
        {
            base.OnPositionChanged();
            // Keeps the light area rectangle following the post when it moves.
            this.Invalidate();
        }

        /// <summary>
        /// Called when the entity should be updated.
        /// </summary>
        /// <param name="gameTime">A time value for this frame.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            if (this.LightState == SwitchState.On)
            {
                if (this.lightDelay > 0)
                {
                    this.lightDelay -= gameTime.ElapsedGameTime.Milliseconds;
                }

                this.light.Position = this.BoundingBox.GetPoint(RectanglePoint.LeftTop);
            }

            this.light.Update(gameTime);

            if (this.LightState == SwitchState.On)
            {
                // The shadow takes the light's tweened color, so it flickers together with the
                // light.
                this.shadow.Color = this.light.Color;
                this.shadow.PositionX = this.Position.X;
                this.shadow.PositionY = this.Position.Y;
            }

            // Updated in every state so the area's blink keeps advancing.
            this.lightArea.Update(gameTime);
        }

        #endregion
    }
}
