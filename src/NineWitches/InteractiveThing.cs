/*
 * Models a scene object that the player's avatar can interact with. It decides whether interaction
 * is currently possible and computes the boxes used for hit detection, the highlight frame and the
 * viewport. It also works out where another thing should stand to approach it. The interaction
 * frame is drawn and updated only while the avatar's current target is this object, and hotspots
 * stay invisible unless DrawHotspots is set. The verb is kept in sync with a text key, and
 * perceiving the thing can fire a one-shot script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.Effects;
using NineWitches.UI;
using NineWitches.VisualEffects;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    [TinyEntity]
    public class InteractiveThing : Thing25D
    {
        internal static bool DrawHotspots { get; set; }

        /// <summary>
        /// These verbs need no physical action. RequiresPhysicalAction is true for every verb
        /// outside this list, including Use, which the constructor sets.
        /// </summary>
        private static readonly List<InteractionVerb> nonPhysicalVerbs = new List<InteractionVerb>
        {
            InteractionVerb.Climb,
            InteractionVerb.Enter,
            InteractionVerb.Talk,
            InteractionVerb.LookAt,
            InteractionVerb.None
        };

        private InteractionVerb verb;

        public InteractiveThing(string name) : base(name)
        {
            this.Verb = InteractionVerb.Use;
        }

        [TinyProperty(CodingContext.Any)]
        [PersistentProperty(true, null, false)]
        public bool AllowInteraction { get; set; } = true;

        [TinyProperty(CodingContext.Any)]
        public bool AllowSoulInteraction { get; set; } = true;

        [TinyProperty(CodingContext.ThingDeclaration)]
        public bool HasInteractionFrame { get; set; } = true;

        [TinyProperty(CodingContext.ThingDeclaration)]
        public virtual bool OrientateBeforeOutcome { get; set; } = true;

        /// <summary>
        /// True only when the session avatar exists and its InteractiveTarget is this instance. The
        /// null-conditional makes a missing avatar read as false.
        /// </summary>
        private bool OwnsInteractionFrame => NWGame.Session.Avatar?.InteractiveTarget == this;

        [TinyProperty(CodingContext.Any)]
        public virtual bool AllowCompoundInteraction => true;

        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 ApproachPosition { get; set; }

        [TinyProperty(CodingContext.ThingDeclaration)]
        public virtual bool AutoTriggerOutcome => false;

        public virtual bool CanInteract
        {
            get
            {
                // Any one of these alone blocks interaction: no location, disabled, or interaction
                // switched off.
                if (Location == null || IsDisabled || !AllowInteraction)
                {
                    return false;
                }

                // Beyond that, the thing needs a display name or an auto-triggered outcome, must
                // not be moving and must not be locked. It must also have no controller, or a
                // controller that permits interactions.
                return (HasDisplayName || AutoTriggerOutcome) && !IsMoving && !InteractionLock && (Controller == null || Controller.AllowInteractions);
            }
        }

        public virtual bool CanShowSpeechBubble => IsInRoom;

        [TinyProperty(CodingContext.Any)]
        [PersistentProperty(null, null, false)]
        public int Counter { get; set; }

        protected void DrawInteractionFrame(GameTime gameTime)
        {
            // All four conditions must hold, so only the avatar's current target shows a frame,
            // and only while the session allows interactions.
            if (NWGame.Session.AllowInteractions && HasInteractionFrame && OwnsInteractionFrame && AllowInteraction)
            {
                InteractionFrame.Draw(gameTime, InteractionFrameBox);
            }
        }

        protected override void OnDraw(GameTime gameTime)
        {
            // Non-hotspots always draw normally. Hotspots draw their sprite only when the static
            // DrawHotspots switch is on.
            if (!IsHotspot || DrawHotspots)
            {
                base.OnDraw(gameTime);
            }
            else
            {
                // An invisible hotspot still shows its visual effects, with the back layer drawn
                // before the front.
                DrawVisualEffects(gameTime, VisualEffectDrawOrder.Back);
                DrawVisualEffects(gameTime, VisualEffectDrawOrder.Front);
            }

            // The interaction frame is left out while the inventory scene is active.
            if (!NWGame.Session.HUD.Inventory.IsSceneActive)
            {
                DrawInteractionFrame(gameTime);
            }
        }

        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();
            // CanInteract refuses while InteractionLock is set, so a lock left over would keep the
            // thing unusable after it is loaded again.
            InteractionLock = false;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            if (OwnsInteractionFrame)
            {
                InteractionFrame.Update(gameTime);
            }
        }

        protected void ShakeHorizontallyCore(Vector2 intensity, int duration, int bounds)
        {
            // Tweens the position from the current point to that point plus intensity over the
            // given duration, and assigns the result as the position tween.
            Tweens.PositionTween = Vector2Tween.StartNew(TweenStyle.Linear, this.Position, this.Position + intensity, duration, bounds);
        }

        public virtual void Activate() { }

        public virtual void Deactivate() { }

        public virtual bool IsDisabled => false;

        public Vector2 GetCurrentApproachPosition(InteractiveThing target)
        {
            return GetCurrentApproachPosition(target, NineWitches.ApproachPosition.FaceToFace);
        }

        /// <summary>
        /// Returns the point this thing should move to in order to interact with the target. Throws
        /// ArgumentNullException for a null target.
        /// </summary>
        public Vector2 GetCurrentApproachPosition(InteractiveThing target, ApproachPosition approachPosition)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if (target.Slanted)
            {
                // Slanted targets ignore approachPosition. They get the point offset from the
                // bounding box's left-bottom corner by half its width and minus half its height.
                return target.BoundingBox.GetPoint(RectanglePoint.LeftBottom, target.BoundingBox.Width / 2, -target.BoundingBox.Height / 2);
            }

            // When a collision box exists, the interaction box is widened to include it, so the
            // target's solid extent is counted too.
            RectangleF area = target.CollisionBox.IsEmpty ? target.InteractionBox : RectangleF.Union(target.InteractionBox, target.CollisionBox);
            if (approachPosition == NineWitches.ApproachPosition.Front)
            {
                return area.GetPoint(RectanglePoint.Bottom);
            }
            if (approachPosition == NineWitches.ApproachPosition.Over)
            {
                return area.GetPoint(RectanglePoint.Middle);
            }

            // This thing's own half width pushes the point beyond the chosen edge. Example: a
            // target facing right with FaceToFace picks RightBottom and keeps a positive offset,
            // so a 12-wide approacher stands 6 to the right. With Back it picks LeftBottom and
            // negates the offset, so the approacher stands 6 to the left.
            float xOffset = this.InteractionBox.Width / 2;
            RectanglePoint side;
            if (approachPosition == NineWitches.ApproachPosition.Back)
            {
                side = target.IsFacingRight ? RectanglePoint.LeftBottom : RectanglePoint.RightBottom;
                if (target.IsFacingRight)
                {
                    xOffset *= -1;
                }
            }
            else
            {
                side = target.IsFacingRight ? RectanglePoint.RightBottom : RectanglePoint.LeftBottom;
                if (target.IsFacingLeft)
                {
                    xOffset *= -1;
                }
            }
            Vector2 edge = area.GetPoint(side, xOffset, 0);
            if (this.Plane == Plane.Earth)
            {
                // On the earth plane the point is clamped into the walk area so it stays reachable.
                edge = this.WalkArea.Clamp(edge, ColliderBlockingLevel);
            }

            return edge;
        }

        public virtual string GetLocalizedDisplayName()
        {
            return TextRepository.GetValue(GetCurrentDisplayName());
        }

        public virtual string GetSentence() => GetLocalizedDisplayName();

        public virtual Vector2 GetSpeechBubblePosition()
        {
            // The configured offset is pushed 5 down, then mirrored horizontally for a left-facing
            // thing. For example, (8, -20) becomes (8, -15), or (-8, -15) when facing left. The
            // result is measured from the top of the bounding box and rounded.
            Vector2 offset = SpeechBubbleOffset + new Vector2(0, 5);
            if (IsFacingLeft)
            {
                offset *= new Vector2(-1, 1);
            }
            return GameHelper.Round(this.BoundingBox.GetPoint(RectanglePoint.Top, offset), 0);
        }

        public bool HasDisplayName => !string.IsNullOrWhiteSpace(this.DisplayName) || !string.IsNullOrWhiteSpace(this.DisplayNameOverride);

        public bool HasSpeechBubble { get; private set; }

        public void HideSpeechBubble()
        {
            // Only a speech bubble that is the current scene and was emitted by this thing is
            // popped; otherwise nothing happens.
            var ui = TinyGame.Instance.CurrentScene as UISpeechBubble;
            if (ui != null && ui.Emitter == this)
            {
                ui.PopScene();
            }
        }

        [TinyProperty(CodingContext.Any)]
        public Rectangle InteractionArea { get; set; }

        public virtual RectangleF InteractionBox
        {
            get
            {
                // A configured InteractionArea is converted relative to this thing; otherwise the
                // whole bounding box is used.
                if (!InteractionArea.IsEmpty)
                {
                    return GetRelativeBox(InteractionArea, 0, 1);
                }
                return this.BoundingBox;
            }
        }

        [TinyProperty(CodingContext.ThingDeclaration)]
        public InteractionDetectionSource InteractionDetectionSource { get; set; }

        [TinyProperty(CodingContext.Any)]
        public Rectangle InteractionFrameArea { get; set; }

        public virtual RectangleF InteractionFrameBox
        {
            get
            {
                // With no frame area set, the frame covers the bounding box, or nothing at all
                // when interaction is switched off.
                if (InteractionFrameArea.IsEmpty)
                {
                    if (!AllowInteraction)
                    {
                        return RectangleF.Empty;
                    }

                    return BoundingBox;
                }

                // Any origin other than Absolute converts the area relative to this thing.
                // Absolute uses the area as given.
                if (InteractionFrameOrigin != CoordinateOrigin.Absolute)
                {
                    return GetRelativeBox(InteractionFrameArea);
                }
                return InteractionFrameArea;
            }
        }

        [TinyProperty(CodingContext.Any)]
        public CoordinateOrigin InteractionFrameOrigin { get; set; }

        [TinyProperty(CodingContext.Any)]
        public bool InteractionLock { get; set; }

        [TinyProperty(CodingContext.ThingDeclaration)]
        public Color InteractionMarkerColor { get; set; }

        [TinyProperty(CodingContext.ThingDeclaration)]
        public MarkerSize InteractionMarkerSize { get; set; }

        public bool IsInteractionTarget => NWGame.Session.HUD.Prompt.Target == this;

        [TinyProperty(CodingContext.ThingDeclaration)]
        public bool IsHotspot { get; set; }

        [TinyProperty(CodingContext.Execution)]
        [PersistentProperty(null, null, false)]
        public SylaTo.Scripting.Script OnPerceivedEvent { get; set; }

        [TinyProperty(CodingContext.ThingDeclaration)]
        public PromptAlignment PromptAlignment { get; set; }

        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 PromptOffset { get; set; }

        public bool RequiresPhysicalAction => !nonPhysicalVerbs.Contains(this.Verb);

        [TinyMethod(CodingContext.Execution)]
        public virtual void ShakeHorizontally()
        {
            ShakeHorizontallyCore(Vector2.UnitX, 100, 4);
        }

        public bool ShowPerceptionParticles()
        {
            if (!CanInteract)
            {
                return false;
            }

            // Effects come from a session-wide pool. An empty pool yields null, and the method
            // then returns false without showing anything.
            PerceptionTargetEffect effect = NWGame.Session.PerceptionTargetParticles.Pop();
            if (effect == null)
            {
                return false;
            }

            Rectangle area = InteractionFrameBox.ToRectangle();
            // The particles run along a 2-pixel strip across the full width of the frame box,
            // starting one pixel above its bottom edge.
            effect.Start(new Rectangle(area.Left, area.Bottom - 1, area.Width, 2));
            AddVisualEffect(effect);

            var script = this.OnPerceivedEvent;
            if (script != null)
            {
                // The script is cleared before it is awaited, so it runs only on the first
                // successful perception.
                this.OnPerceivedEvent = null;
                NWGame.Session.AwaitScript(script);
            }

            return true;
        }

        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 SpeechBubbleOffset { get; set; }

        [TinyProperty(CodingContext.ThingDeclaration)]
        public bool UseInteractionAreaInAstralPlane { get; set; }

        [TinyProperty(CodingContext.ThingDeclaration)]
        public bool UsePositionForDetectionInAstralPlane { get; set; }

        /// <summary>
        /// VerbKey is rebuilt only when the verb actually changes, and the None verb yields a null
        /// key.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public InteractionVerb Verb { get => verb; set { if (value != this.Verb) { verb = value; VerbKey = this.Verb == InteractionVerb.None ? null : TextRepositoryHelper.EncodeVerbKey(this.Verb); } } }

        public string VerbKey { get; private set; } = null;

        /// <summary>
        /// Without its own viewport area, the thing reports its interaction box as its viewport
        /// box.
        /// </summary>
        public override RectangleF ViewportBox => !ViewportArea.IsEmpty ? base.ViewportBox : this.InteractionBox;
    }
}
