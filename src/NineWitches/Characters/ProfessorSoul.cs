using Microsoft.Xna.Framework;
using NineWitches.Characters;
using NineWitches.Effects;
using NineWitches.Input;
using NineWitches.VisualEffects;
using System;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Characters
{
    /// <summary>
    /// Represents the soul of Professor Gloria Lauden. The soul can be used to influence the thoughts of other characters.
    /// </summary>
    [TinyEntity]
    public sealed class ProfessorSoul : PlayerCharacter
    {
        #region Fields

        /// <summary>
        /// The dust and suggestion particles are built once here and only started and attached in
        /// OnLoadContent.
        /// </summary>
        private readonly AstralDustEffect astralDust;
        private readonly SuggestionParticlesEffect suggestionParticles;

        /// <summary>
        /// Milliseconds; the same duration drives both the fade-in color tween and the 25-pixel
        /// rise in Appear.
        /// </summary>
        private const int colorTweenDuration = 800;

        /// <summary>
        /// The color tween that will animate the soul appearing or vanishing.
        /// </summary>
        private readonly ColorTween colorTween = new ColorTween();

        private readonly PerceptionAura perceptionAura = new PerceptionAura();

        #endregion Fields

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfessorSoul"/> class for the given name.
        /// </summary>
        /// <param name="name">The name for the new instance.</param>
        public ProfessorSoul(string name) : base(name)
        {
            this.astralDust = new AstralDustEffect
            {
                DrawOrder = VisualEffectDrawOrder.Back
            };
            // A large depth offset keeps the soul sorted in front of ordinary room things at the
            // same position.
            this.DepthOffset = 10000;
            // Obstacles are ignored but the walk area still applies, so the soul floats through
            // props yet cannot leave the walkable region.
            this.IgnoreObstacles = true;
            this.IgnoreWalkArea = false;
            this.IsLightSensitive = false;
            this.IsTerrainSensitive = false;
            this.Marker = NWGame.UIAtlas.AvatarMarkerBlue;
            this.MovementStyle = MovementStyle.Floating;
            this.MoveSound = null;
            this.ShadowSize = 0;
            this.SymbolPosition = new Vector2(11, 3);
            this.suggestionParticles = new SuggestionParticlesEffect(this)
            {
                DrawOrder = VisualEffectDrawOrder.Back
            };
            this.InputHandler = new ProfessorSoulInputHandler(this);
            this.Speed = 40.0f;
            this.SpeedTweenDuration = 1000;
            this.FastSpeed = 80.0f;
            this.MarkerOffset = 2; // by how many pixels to adjust the marker vertical pos during a conversation. this gives it a more 'hovering' feel
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// Performs the sequence for the soul appearing, with the option of allowing the soul to appear immediately without any animation.
        /// </summary>
        /// <param name="immediate">
        /// Determines if the soul should appear immediately without any tweening animations.
        /// </param>
        private void Appear(bool immediate)
        {
            // Clearing first drops any running disappear or pass-through tween so it cannot fight
            // the new appear animation.
            this.Tweens.Clear();

            // The immediate path stops the shared color tween and detaches it; otherwise a fade
            // left running would overwrite the color set here.
            if (immediate)
            {
                this.colorTween.Stop();
                this.Tweens.ColorTween = null;
                this.Color = ColorPalette.Soul;
                this.IsAppearing = false;
                return;
            }

            // The flag is consumed here so the snap to the body's position and the vibration
            // happen only once per exit from the body.
            if (this.IsAppearingFromBody)
            {
                this.Effects = NWGame.Session.Professor.Effects;
                this.PositionX = NWGame.Session.Professor.PositionX;
                this.PositionY = NWGame.Session.Professor.PositionY;
                this.IsAppearingFromBody = false;
                Vibrate();
            }

            // IsAppearing is cleared only by this completion callback, so
            // CanDetectInteractiveTarget stays false for the full 800 ms fade.
            this.colorTween.Start(TweenStyle.QuadraticEaseIn, Color.Transparent, ColorPalette.Soul, colorTweenDuration,
                () => this.IsAppearing = false);
            this.Tweens.ColorTween = this.colorTween;
            // The soul rises 25 pixels above its start while fading in, e.g. from Y 120 to Y 95.
            this.Tweens.PositionTween = Vector2Tween.StartNew(TweenStyle.CubicEaseOut, Position, Position + new Vector2(0, -25), colorTweenDuration);
            this.IsAppearing = true;
        }

        /// <summary>
        /// Makes the soul appear immediately without any animation.
        /// </summary>
        public void Appear() => Appear(true);

        /// <summary>
        /// Starts the tweening animation for the soul disappearing.
        /// </summary>
        private void Disappear()
        {
            // In trance the body stays put, so the return-to-host animation is skipped and only
            // the fade plays.
            if (!NWGame.Session.Professor.IsInTrance)
                this.PlayAnimation(AnimationNames.ReturnToHost, false);

            // Fading from the current color, not from the soul color, avoids a jump if the soul is
            // unselected mid-appearance.
            this.colorTween.Start(TweenStyle.CubicEaseOut, this.Color, Color.Transparent, 666);
            this.Tweens.ColorTween = this.colorTween;
        }

        /// <summary>
        /// Vibrates the gamepad for the player index allocated to the game.
        /// </summary>
        private static void Vibrate() => InputEngine.Vibrate(NWGame.PlayerIndex, 500, 0.1f, 0.1f);

        /// <summary>
        /// Clamps the character to the boundaries of the room's frame.
        /// </summary>
        protected override void ClampToBoundaries()
        {
            // An unloaded or zero-sized room gives no usable bounds, so clamping is skipped rather
            // than pinning the soul to a degenerate box.
            if(this.Room == null || this.Room.Width <= 0 ||  this.Room.Height <= 0 )
                return;
            if (this.WalkArea != null)
                base.ClampToBoundaries();
            else
            {
                FrameSize fs = NWGame.Session.Frame.Size;
                if (fs == FrameSize.None)
                    Clamp(this.Room.BoundingBox);
                else
                {
                    // The frame area is in screen terms, so it is shifted by the camera offset
                    // before clamping in room coordinates.
                    RectangleF fa = NWGame.Session.Frame.FrameArea;
                    fa.Offset(NWGame.Session.RoomCamera.Offset);
                    Clamp(fa);
                }
            }
        }

        /// <summary>
        /// Gets the custom outcome script for the specified target.
        /// </summary>
        /// <param name="target">The target other than 'self' for this verb to act on.</param>
        /// <returns>
        /// The script to execute as a custom outcome, if <paramref name="target"/> should elicit a specialized response.
        /// </returns>
        protected override Script GetCustomOutcomeScript(InteractiveThing target)
        {
            // A compound outcome for this target and the soul wins over everything else.
            Script result = NWGame.Session.ScriptLibrary.GetCompoundOutcome(target.BaseName, this.Name);

            if (result == null)
            {
                // Without one, only exits and astral-plane things get the normal outcome;
                // real-plane things get the refusal routine.
                if (target is Connection || target.Plane == Plane.Astral)
                    result = base.GetCustomOutcomeScript(target);
                else
                    result = NWGame.Session.ScriptLibrary.GetRoutine("ProfessorSoul-Outcome-Refusal");
            }

            return result;
        }

        /// <summary>
        /// Draws the <see cref="Character"/>.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            // The aura is drawn before the soul so the soul appears on top of it.
            this.perceptionAura.Draw(gameTime);
            base.OnDraw(gameTime);
        }

        /// <summary>
        /// Performs the necessary work when content for the host should be loaded.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            this.Color = ColorPalette.Soul;
            this.IgnoreWalkArea = false;

            this.astralDust.Start(this);
            this.AddVisualEffect(this.astralDust);

            this.suggestionParticles.Start();
            this.AddVisualEffect(this.suggestionParticles);

            // The event runs once: it is cleared before being awaited so a later content reload
            // does not replay it.
            Script onEnterAstralPlaneEvent = this.OnEnterAstralPlaneEvent;

            if (onEnterAstralPlaneEvent != null)
            {
                this.OnEnterAstralPlaneEvent = null;
                NWGame.Session.AwaitScript(onEnterAstralPlaneEvent);
            }
        }

        /// <summary>
        /// Performs custom work when the host is selected or marked as the active player character.
        /// </summary>
        protected override void OnSelect()
        {
            base.OnSelect();

            // When leaving the body the soul is not yet in the room, so it is added before
            // entering the astral plane.
            if (this.IsAppearingFromBody)
                NWGame.Session.Room.Inventory.Add(this);

            NWGame.Session.AstralPlane.Enter(false);
            Appear(false);
        }

        /// <summary>
        /// Performs custom work when the host is unselected or unmarked as the active player character.
        /// </summary>
        protected override void OnUnselect()
        {
            base.OnUnselect();

            if (NWGame.Session.SuggestionEmitter == this)
                NWGame.Session.EndSuggestion(false);

            NWGame.Session.AstralPlane.Exit(NWGame.Session.Professor.IsInTrance);
            Disappear();
        }

        /// <summary>
        /// Updates the instance.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // Once fully faded out on the real plane the soul is detached from its parent.
            if (this.Color == Color.Transparent && NWGame.Session.CurrentPlane == Plane.Earth && this.Parent != null)
                Unparent();

            this.perceptionAura.Update(gameTime);
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets a value determining if the <see cref="ProfessorSoul"/> can be a target when an object or a character dodges an attack.
        /// </summary>
        public override bool CanDodge => false;

        /// <summary>
        /// Gets or sets a value determining if the thing is capable of detecting other objects or characters.
        /// </summary>
        public override bool CanDetectInteractiveTarget => !this.IsAppearingFromBody && !this.IsAppearing && base.CanDetectInteractiveTarget;

        /// <summary>
        /// Gets a value determining if the thing can draw itself.
        /// </summary>
        public override bool CanDraw => base.CanDraw && NWGame.Session.AstralPlane.IsVisible;

        /// <summary>
        /// Gets a value determining if the character can enter trance.
        /// </summary>
        public override bool CanEnterTrance => true;

        /// <summary>
        /// Gets a value determining if the <see cref="InteractiveThing"/> can move without any kind of restriction.
        /// </summary>
        public override bool CanMove => !this.perceptionAura.IsVisible && base.CanMove;

        /// <summary>
        /// Gets the bounding box for the feet of the character.
        /// </summary>
        public override RectangleF FeetBox
        {
            // A separate bounding box will be calculated for the center of the character.
            get
            {
                // A 4-by-4 box around the sprite middle replaces the usual feet box, since a
                // floating soul has no feet on the ground.
                Vector2 center = this.BoundingBox.GetPoint(RectanglePoint.Middle);
                return new RectangleF(center.X - 2f, center.Y - 2f, 4f, 4f);
            }
        }

        /// <summary>
        /// Gets the current input binding for the A button.
        /// </summary>
        public override GameInputBinding GetBindingA()
        {
            // During a suggestion the A button always plants a thought, whatever is targeted.
            if (NWGame.Session.SuggestionEmitter == this)
                return GameInputBinding.AvatarPlantThought;

            if (this.HasInteractionTarget)
            {
                if (this.InteractiveTarget is Connection)
                    return GameInputBinding.AvatarEnter;
                else if (this.InteractiveTarget.Verb == InteractionVerb.Talk)
                {
                    // Talking is only offered for characters that allow the suggestion action;
                    // anything else falls back to the empty command.
                    if (this.InteractiveTarget is Character c && c.AllowSuggestionAction)
                        return GameInputBinding.AvatarTalk;
                }
            }

            return GameInputBinding.AvatarEmptyCommandA;
        }

        /// <summary>
        /// Gets the current input binding for the B button.
        /// </summary>
        public override GameInputBinding GetBindingB() => GameInputBinding.AvatarExitTrance;

        /// <summary>
        /// Gets the current input binding for the Y button.
        /// </summary>
        public override GameInputBinding GetBindingY() =>
            NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Perception) ?
            GameInputBinding.AvatarPerception : GameInputBinding.AvatarEmptyCommandY;

        /// <summary>
        /// Gets a value indicating if the soul is appearing outside a host's body.
        /// </summary>
        public bool IsAppearing { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating if the soul is appearing from a host's body.
        /// </summary>
        /// <value>
        /// The default value is false.
        /// </value>
        public bool IsAppearingFromBody { get; set; }

        /// <summary>
        /// Gets or sets the script to execute once when the soul's content is loaded on entering the astral plane.
        /// </summary>
        [TinyProperty(CodingContext.Execution)]
        public Script OnEnterAstralPlaneEvent { get; set; }

        /// <summary>
        /// Performs the animation the soul will play when travelling through a portal or a connection (often of the room's exits).
        /// </summary>
        /// <param name="connection">The portal the soul will travel through.</param>
        /// <param name="isEntering">
        /// Indicates if the soul is entering the portal.
        /// If set to false, indicates the soul is exiting the portal.
        /// </param>
        /// <returns>
        /// The duration in milliseconds that will be applied to the travel animation.
        /// </returns>
        public int PassThroughAnimation(Connection connection, bool isEntering)
        {
            // Entering fades the color back in over the reversed vanish and returns without a
            // position tween.
            if (connection == null)
                throw new ArgumentNullException("connection");
            SpriteAnimation animation;
            bool adjustColor;

            if (isEntering)
            {
                animation = PlayAnimation(AnimationNames.Vanish, false, AnimationDirection.Reverse);
                // Since the animation gets reversed, we must use the color tween instead of the main transition animation.
                this.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.Transparent, Color, animation.Duration);
                return animation.Duration;
            }
            else
            {
                PlaySoundCue(SoundCueName.SoulVanish);
                // Except for front exits the fade takes half the animation, e.g. 600 ms of a 1200 ms
                // vanish.
                adjustColor = connection.Orientation != ConnectionOrientation.Front;
                string aniName = adjustColor ? AnimationNames.Vanish : AnimationNames.VanishBack;
                animation = PlayAnimation(aniName, false);
                int totalTime = adjustColor ? (int)(((float)animation.Duration) * 0.5f) : animation.Duration;
                this.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color, Color.Transparent, totalTime);
            }

            if (connection.Orientation == ConnectionOrientation.Front)
                this.Tweens.PositionTween = Vector2Tween.StartNew(TweenStyle.Linear, this.Position, this.Position - new Vector2(0, 5), 500);
            else
            {
                if (connection.Orientation == ConnectionOrientation.Downward)
                {
                    FaceTo(connection);
                    this.Tweens.PositionTween = Vector2Tween.StartNew(TweenStyle.Linear,
                                                                      this.Position,
                                                                      connection.BoundingBox.Center + new Vector2(0, 10),
                                                                      500);
                }
                else
                {
                    // Faces toward the nearer room edge: at X 700 in a 900-wide room, 200 < 700,
                    // so the soul faces right.
                    if (Math.Abs(NWGame.Session.Room.Width - this.PositionX) < this.PositionX)
                        FaceRight();
                    else
                        FaceLeft();

                    this.Tweens.PositionTween = Vector2Tween.StartNew(TweenStyle.Linear,
                                                                      this.Position,
                                                                      this.Position + new Vector2(this.IsFacingRight ? 10 : -10, 0),
                                                                      500);
                }
                // The soul must be allowed off the walk area to drift into the exit.
                this.IgnoreWalkArea = true;
            }

            return animation.Duration;
        }

        /// <summary>
        /// Performs the animation the soul will play when it activates its perception ability.
        /// </summary>
        public void Perceive()
        {
            StopMoving();
            PlayAnimation("Perceive", false);
            SoundHelper.Play(SoundCueName.Perception);
            this.perceptionAura.Show(this.BoundingBox.Center);
        }

        /// <summary>
        /// Interacts with the current <see cref="InteractiveThing"/>.
        /// </summary>
        /// <returns>
        /// True if the script is success and not necessarily the outcome;
        /// False if the script was empty, did not pass the condition or any other condition did not yield any change to the game.
        /// </returns>
        public override bool PerformInteraction()
        {
            // Auto-triggering exits end any running suggestion before the normal interaction.
            if (this.InteractiveTarget is Exit ex && ex.AutoTriggerOutcome)
            {
                NWGame.Session.EndSuggestion(false);
                return base.PerformInteraction();
            }

            // Talking to a real character starts a suggestion routine named after the character,
            // or a fallback, unless suggestion is disabled.
            if (this.InteractiveTarget is Character ch && ch.Verb == InteractionVerb.Talk && ch.Plane == Plane.Earth && !NWGame.Session.IsSuggestionInProgress)
            {
                Script routine;

                if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Suggestion))
                {
                    routine = ch.IsSuggestible ? NWGame.Session.ScriptLibrary.GetRoutine(ch.Name + "-Suggest") : null;

                    if (routine == null)
                        routine = NWGame.Session.ScriptLibrary.GetRoutine("Unhandled-Suggest");
                }
                else
                    routine = NWGame.Session.ScriptLibrary.GetRoutine("ProfessorSoul-Suggestion-Refusal");

                NWGame.Session.BeginOutcome(routine, this.InteractiveTarget);
                return true;
            }

            // Checked after the talk case, which requires no suggestion in progress, so the two
            // never both apply.
            if (NWGame.Session.SuggestionEmitter == this)
            {
                PlantThought();
                return true;
            }

            return base.PerformInteraction();
        }

        /// <summary>
        /// Performs the thought planting during suggestion.
        /// </summary>
        public void PlantThought()
        {
            // Nothing happens without a suggested character, since routine names are built from
            // its name.
            if (NWGame.Session.SuggestedCharacter == null)
                return;

            Script movementEffect;

            Script GetScript(string routineSuffix)
            {
                string routineName = NWGame.Session.SuggestedCharacter.Name + "-Suggest-" + routineSuffix;
                return NWGame.Session.ScriptLibrary.GetRoutine(routineName);
            }

            // With no target the character is told to move; with a target the interaction routine
            // is used, e.g. "Name-Suggest-Interaction".
            movementEffect = this.InteractiveTarget == null ? GetScript("Movement") : GetScript("Interaction");

            // A missing routine is silently ignored.
            if (movementEffect != null)
                NWGame.Session.BeginOutcome(movementEffect, this.InteractiveTarget ?? NWGame.Session.SuggestedCharacter);
        }

        #endregion Methods

        #region Properties (overridden)

        /// <summary>
        /// Gets the plane of existance for the thing.
        /// </summary>
        public override Plane Plane => Plane.Astral;

        #endregion Properties (overridden)
    }
}
