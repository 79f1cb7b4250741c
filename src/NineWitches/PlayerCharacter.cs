using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.Effects;
using NineWitches.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Represents a playable game character
    /// </summary>
    [TinyEntity]
    public abstract class PlayerCharacter : Character
    {
        #region Declarations

        #region Constants

        private const int markerFadeDuration = 100;

        #endregion Constants

        #region Private Fields

        private readonly ImageSprite avatarMarkerSprite = new ImageSprite(NWGame.UIAtlas.AvatarMarkerGreen)
        {
            Color = Color.Transparent,
            PivotOrigin = RectanglePoint.Bottom
        };

        private readonly TargetMarker enemyTargetMarker = new TargetMarker(ColorPalette.EnemyTargetMarker);
        private readonly ImageSprite imageToken;
        private readonly ImageSprite imageTokenDisabled;
        private readonly ColorTween markerTween = new ColorTween();
        private readonly List<DamageableThing> targets = new List<DamageableThing>();
        private int followCooldown;
        private int idleInterval;
        private InteractiveThing interactiveTarget;
        private bool isSelectable;
        private SylaTo.Side lastApproachSide;
        private readonly Miniature miniature;
        private readonly CharacterScreamState screamState;
        private DamageableThing[] weaponTargets;

        #endregion Private Fields

        #region Fields

        /// <summary>
        /// The vertical offset of the avatar marker above the character
        /// </summary>
        protected float MarkerOffset { get; set; } = -2;

        #endregion Fields

        #endregion Declarations

        #region Constructors

        /// <summary>
        /// Initializes a new instance of PlayerCharacter class with a specified name
        /// </summary>
        protected PlayerCharacter(string name) : base(name)
        {
            ColliderBlockingLevel = 1;
            IgnoreWalkArea = false;
            imageToken = new ImageSprite(NWGame.UIAtlas.GetImage(BaseName + "Token"));
            imageTokenDisabled = new ImageSprite(NWGame.UIAtlas.GetImage(BaseName + "TokenDisabled"));
            FastSpeed = 80;
            SpeedTweenDuration = 2000;
            Speed = 50;
            miniature = new Miniature("Mini" + Name);
            screamState = new CharacterScreamState(this);
        }

        #endregion Constructors

        #region Methods

        #region Private Methods

        private void BeginOutcome(SylaTo.Scripting.Script script)
        {
            if (script != null)
            {
                StopMoving();

                // Outcomes that trigger on their own skip the turn, so the character does not
                // swing round toward an object it merely walked into.
                if (!InteractiveTarget.AutoTriggerOutcome && InteractiveTarget.OrientateBeforeOutcome)
                {
                    Orientate(InteractiveTarget);
                }

                // The session takes over from here; the character is already stopped so the
                // outcome does not start mid-walk.
                NWGame.Session.BeginOutcome(script, InteractiveTarget);
            }
        }

        private DamageableThing[] FindDamageableTargets(RectangleF attackHitBox)
        {
            // Returns null rather than an empty array when the character has no location; callers
            // treat null and empty alike as no targets.
            if (Location == null)
            {
                return null;
            }

            // Find objects considered valid targets.

            targets.Clear();

            if (Location.Inventory != null)
            {
                for (int i = 0; i < Location.Inventory.Count; i++)
                {
                    // Skips the character itself, since it can be a DamageableThing in the same
                    // inventory.
                    if (ReferenceEquals(Location.Inventory[i], this))
                    {
                        continue;
                    }

                    if (Location.Inventory[i] is DamageableThing thing && IsDamageableTarget(thing, attackHitBox))
                    {
                        targets.Add(thing);
                    }
                }
            }

            return targets.ToArray();
        }

        private bool IsDamageableTarget(DamageableThing target, RectangleF attackHitBox)
        {
            if (!target.IsHostile || !target.CanBeHit)
            {
                return false;
            }

            // A target standing exactly level with the character passes both facing checks.
            if (IsFacingLeft && target.PositionX > PositionX)
            {
                // The target is on the right side.
                return false;
            }

            if (IsFacingRight && target.PositionX < PositionX)
            {
                // The target is on the left side.
                return false;
            }

            if (!IsAdjacentTo(target))
            {
                // Not in the area for attack prediction.
                return false;
            }

            // An empty hit box turns off this test, leaving facing and adjacency as the only range
            // checks; this is how per-frame target prediction calls it.
            if (!attackHitBox.IsEmpty && !target.HitTest(attackHitBox))
            {
                // Not near combat range.
                return false;
            }

            return true;
        }

        private void Orientate(InteractiveThing target)
        {
            if (Location == null)
            {
                return;
            }

            // For a lateral connection the character faces the nearer room edge instead of the
            // connection itself, so it looks toward where it will exit.
            if (target is Connection connection && connection.Orientation == ConnectionOrientation.Lateral)
            {
                // The left edge is at zero, so the connection's X is its distance from the left
                // edge.
                float distanceLeft = target.PositionX;
                // Distance to the right edge; for a room 320 wide and a connection at X 300 this
                // gives 20, so the character faces right.
                float distanceRight = Math.Abs(target.PositionX - Location.BoundingBox.Width);

                if (distanceLeft < distanceRight)
                {
                    FaceLeft();
                }
                else
                {
                    FaceRight();
                }
            }
            else
            {
                FaceTo(target);
            }
        }

        /// <summary>
        /// Computes a spot next to the leader and the side to face once there; returns false only
        /// when the character may not follow.
        /// </summary>
        private bool TryApproachLeader(out Vector2 destination, out SylaTo.Side side)
        {
            if (CanFollowLeader == false)
            {
                destination = Vector2.Zero;
                side = Side.Left;
                return false;
            }

            // This uses the session avatar, while CanFollowLeader checks the session leader for
            // null.
            PlayerCharacter leader = NWGame.Session.Avatar;

            // The early return skips the offset and clamp below; the character heads straight to
            // the leader's position.
            if (leader.IsInViewport == false && SylaTo.GameSession.Current.RoomCamera.Target != null)
            {
                // Focus on the leader if it's away from the viewport while a camera target is set.
                destination = leader.Position;
                side = leader.IsFacingLeft ? Side.Left : Side.Right;
                return true;
            }

            // On a map the party is drawn as miniatures, so the gap and the leader box both shrink
            // to the miniature scale.
            int gap = Location.IsMap ? 2 : 10;
            RectangleF leaderBox = Location.IsMap ? leader.miniature.BoundingBox : leader.BoundingBox;
            // Spot A is behind the leader, on the side opposite its facing, pushed out by the gap;
            // spot B is the matching point on the other side.
            Vector2 spotA = leaderBox.GetPoint(leader.IsFacingLeft ? RectanglePoint.LeftBottom : RectanglePoint.RightBottom, leader.IsFacingLeft ? gap : -gap, 0);
            Vector2 spotB = leaderBox.GetPoint(leader.IsFacingLeft ? RectanglePoint.RightBottom : RectanglePoint.LeftBottom, leader.IsFacingRight ? gap : -gap, 0);

            // Only spot A is clamped into the walk area; spot B is used as is.
            destination = WalkArea.Clamp(spotA, ColliderBlockingLevel);
            side = leader.IsFacingLeft ? Side.Left : Side.Right;

            // A clamp that pulls spot A to within half a gap of the leader on X, or moves it more
            // than a gap on Y, means A is blocked. Gap / 2 is integer division: 5 in rooms, 1 on
            // maps.
            if (Math.Abs(destination.X - leader.Position.X) < gap / 2 || Math.Abs(destination.Y - spotA.Y) > gap)
            {
                // If one point is too close to the leader in either horizontal or vertical position
                // then set the other point as the destination instead.
                destination = spotB;
                // On spot B the follower faces away from the leader's facing, which points it back
                // toward the leader.
                side = leader.IsFacingLeft ? Side.Right : Side.Left;
            }

            return true;
        }

        private void UpdateInteractiveTarget()
        {
            // Cleared to null whenever interaction is not possible, so leaving this state always
            // deactivates the old target through the setter.
            InteractiveTarget = NWGame.Session.AllowInteractions && IsInRoom && IsCurrentAvatar && CanDetectInteractiveTarget ?
                LocationService.FindInteractiveThing(this) :
                null;
        }

        private void UpdateMarker(GameTime gameTime)
        {
            // The marker and the health meter share the space above the head; the meter wins.
            if (IsHealthMeterVisible && IsAvatarMarkerVisible)
            {
                // Don't render the arrow if the health meter is visible.
                HideMarker();
                return;
            }

            if (IsCurrentAvatar && !IsMoving && !IsAvatarMarkerVisible && !NWGame.Session.IsAwaiting && !IsHealthMeterVisible)
            {
                // Show the avatar selection arrow only when the player chara is not moving.
                idleInterval += gameTime.ElapsedGameTime.Milliseconds;

                // About 1.5 seconds of standing still before the marker fades in.
                if (idleInterval > 1500)
                {
                    // Skip the marker while the inventory is open
                    if (NWGame.Session.HUD.Inventory.IsSceneActive)
                    {
                        // Resetting here makes the full 1.5 second wait start again after the
                        // inventory closes, instead of showing the marker at once.
                        idleInterval = 0;
                        return;
                    }

                    // Once shown, the IsAvatarMarkerVisible guard above stops this from restarting
                    // the fade every frame.
                    ShowMarker();
                }
            }
        }

        #endregion Private Methods

        #region Protected Internal Methods

        /// <summary>
        /// Return any script associated to the character when interacting with an interactive target
        /// </summary>
        /// <param name="target">The target to get the script from</param>
        protected virtual SylaTo.Scripting.Script GetCustomOutcomeScript(InteractiveThing target)
        {
            return null;
        }

        #endregion Protected Internal Methods

        #endregion Methods

        #region Properties

        #region Protected Properties

        /// <summary>
        /// The player character has an interaction target
        /// </summary>
        protected bool HasInteractionTarget => InteractiveTarget != null && !InteractiveTarget.AutoTriggerOutcome && InteractiveTarget.Verb != InteractionVerb.None;

        /// <summary>
        /// The player character is a follower
        /// </summary>
        protected static bool IsFollower(PlayerCharacter character)
        {
            if (character == null)
            {
                throw new ArgumentNullException(nameof(character));
            }

            // A grouped character that is not in a room does not count as a follower.
            return character.TeamMode == TeamMode.Group && character.IsInRoom;
        }

        /// <summary>
        /// The arrow image on the top of the player character
        /// </summary>
        protected AtlasImage Marker
        {
            get => avatarMarkerSprite.Image;
            set => avatarMarkerSprite.Image = value;
        }

        #endregion Protected Properties

        #region Public Properties

        /// <summary>
        /// The ability to accept input to perform action
        /// </summary>
        [TinyProperty]
        public bool AllowInput { get; set; } = true;

        /// <summary>
        /// The index of the selected inventory object
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public int InventoryObjectIndex { get; set; } = -1;

        /// <summary>
        /// The index of the selected journal object
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public int JournalObjectIndex { get; set; } = -1;

        /// <summary>
        /// The can be hit state has taken into account the combat state
        /// </summary>
        public override bool CanBeHit => NWGame.Session.IsCombatInProgress && base.CanBeHit;

        /// <summary>
        /// The character can be selected at runtime
        /// </summary>
        public bool CanBeSelected => (IsCurrentAvatar == false) && (NWGame.Session.CurrentPlane == Plane) && (IsSelectable);

        /// <summary>
        /// The character can be targeted
        /// </summary>
        public bool CanBeTargeted => IsInRoom && IsAlive && IsSoul == false;

        /// <summary>
        /// The character can detect interactive target
        /// </summary>
        public virtual bool CanDetectInteractiveTarget => true;

        /// <summary>
        /// Determines if the character shadow is visible depending on the rendering context
        /// </summary>
        public override bool CanDrawShadow => IsMiniatureActive == false && base.CanDrawShadow;

        /// <summary>
        /// Determines if the character can enter its trance state
        /// </summary>
        public virtual bool CanEnterTrance => false;

        /// <summary>
        /// This character can move toward the leader.
        /// </summary>
        public bool CanFollowLeader
        {
            get
            {
                // Followers stop repositioning while they are talking, and need a walk area in the
                // current room to walk in.
                if (NWGame.Session.Leader != null && IsCurrentAvatar == false && TeamMode == TeamMode.Group && !IsSoul)
                {
                    if (NWGame.Session.Location?.WalkArea != null)
                    {
                        // Note that this checks the session's current location, not this
                        // character's own location.
                        return !HasSpeechBubble;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The character can perform interaction with any game object
        /// </summary>
        public override bool CanInteract => NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.PlayerCharacterInteraction) && base.CanInteract;

        /// <summary>
        /// The character can start executing an interaction command
        /// </summary>
        public virtual bool CanPerformInteraction => (NWGame.Session.State == GameSessionState.Idle) && (InteractiveTarget != null) && (!InteractiveTarget.IsDisabled) && (IsIdle);

        /// <summary>
        /// The character can scream
        /// </summary>
        public virtual bool CanScream => IsDead == false && IsInRoom;

        /// <summary>
        /// The character's position with an ingame coordinates system
        /// </summary>
        public Vector2 CompassCoordinates => Location != null ? (Position / 10f).Round(0) : Vector2.Zero;

        /// <summary>
        /// The temporary weapon an player character holds at some point
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public Weapon DefaultWeapon { get; set; }

        /// <summary>
        /// The feet area
        /// </summary>
        public virtual RectangleF FeetBox => new RectangleF(
                    PositionX - 8,
                    PositionY - 4,
                    16,
                    4);

        /// <summary>
        /// The follower character
        /// </summary>
        public virtual PlayerCharacter Follower => null;

        /// <summary>
        /// Determines if the avatar arrow is visible
        /// </summary>
        public bool IsAvatarMarkerVisible => avatarMarkerSprite.Color != Color.Transparent && !IsDead && !IsSoul;

        /// <summary>
        /// The character is the current avatar actor
        /// </summary>
        [TinyProperty]
        public bool IsCurrentAvatar => ReferenceEquals(NWGame.Session.Avatar, this);

        /// <summary>
        /// The miniature is visible
        /// </summary>
        public bool IsMiniatureActive => Location != null && Location.IsMap;

        /// <summary>
        /// The character is in a scream state
        /// </summary>
        [TinyProperty]
        public bool IsScreaming => CharacterState is CharacterScreamState;

        /// <summary>
        /// The character can be selected
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public bool IsSelectable
        {
            get => isSelectable;
            set
            {
                // Setting the same value again does nothing, so the current avatar is not dropped
                // twice.
                if (value != isSelectable)
                {
                    isSelectable = value;

                    // A character that can no longer be selected cannot stay the avatar, so the
                    // selection is cleared.
                    if (!isSelectable && ReferenceEquals(NWGame.Session.Avatar, this))
                    {
                        NWGame.Session.SelectAvatar(null);
                    }
                }
            }
        }

        /// <summary>
        /// The character is in a spectral form
        /// </summary>
        [TinyProperty]
        public bool IsSoul => Plane == Plane.Astral;

        /// <summary>
        /// The entity that caused the player character's death
        /// </summary>
        [TinyProperty]
        public Character KilledBy { get; private set; }

        /// <summary>
        /// Determines if the character has enough space to store any inventory object
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public bool HasInventory { get; set; }

        /// <summary>
        /// The input controller of the character
        /// </summary>
        public InputHandler InputHandler { get; protected set; }

        /// <summary>
        /// The input binding for the button A
        /// </summary>
        public virtual GameInputBinding GetBindingA()
        {
            // An auto-triggered target or a target with no verb falls back to the empty command,
            // so the prompt never offers an action that would do nothing.
            if (HasInteractionTarget)
            {
                if (InteractiveTarget.Verb == InteractionVerb.Enter)
                {
                    return GameInputBinding.AvatarEnter;
                }
                if (InteractiveTarget.Verb == InteractionVerb.Talk)
                {
                    return GameInputBinding.AvatarTalk;
                }
                return GameInputBinding.AvatarUse;
            }
            return GameInputBinding.AvatarEmptyCommandA;
        }

        /// <summary>
        /// The input binding for the button B
        /// </summary>
        public virtual GameInputBinding GetBindingB() => GameInputBinding.AvatarEmptyCommandB;

        /// <summary>
        /// The input binding for the button X
        /// </summary>
        public virtual GameInputBinding GetBindingX()
        {
            if (InteractiveTarget == null || InteractiveTarget.AutoTriggerOutcome)
            {
                return GameInputBinding.AvatarEmptyCommandX;
            }

            return GameInputBinding.AvatarLookAt;
        }

        /// <summary>
        /// The input binding for the button Y
        /// </summary>
        public virtual GameInputBinding GetBindingY() => GameInputBinding.AvatarEmptyCommandY;

        /// <summary>
        /// The interactive object that catches the player character's attention
        /// </summary>
        public InteractiveThing InteractiveTarget
        {
            get => interactiveTarget;
            private set
            {
                // Swapping targets must deactivate the old one before activating the new one; a
                // repeat of the same reference is ignored so the HUD isn't redrawn every frame.
                if (!ReferenceEquals(value, interactiveTarget))
                {
                    interactiveTarget?.Deactivate();
                    interactiveTarget = value;
                    interactiveTarget?.Activate();
                    // Any change of target counts as player activity for the inactivity timer.
                    NWGame.Session.ResetInactivityTimer();
                    NWGame.Session.HUD.Prompt.Target = value;
                    NWGame.Session.HUD.Invalidate();
                }
            }
        }

        /// <summary>
        /// The prompt color for the player character. 
        /// </summary>
        public Color PromptColor
        {
            get
            {
                if (IsSoul)
                {
                    return ColorPalette.SoulPrompt;
                }
                return ColorPalette.Prompt;
            }
        }

        #endregion Public Properties

        #endregion Properties

        #region Methods

        #region Protected Internal Methods

        /// <summary>
        /// Handles the death of the character
        /// </summary>
        protected override void OnDie(DamageStats damageStats)
        {
            base.OnDie(damageStats);

            // Set the killer
            if (damageStats?.Attacker is Character killer)
            {
                KilledBy = killer;
            }

            // The death of any player character ends the game.
            NWGame.Session.GameOver();
        }

        /// <summary>
        /// Draws the game entity based on the specified game time
        /// </summary>
        protected override void OnDraw(GameTime gameTime)
        {
            if (IsMiniatureActive)
            {
                // Draw the miniature instead while on a map.
                miniature.Draw(gameTime);
            }
            else
            {
                base.OnDraw(gameTime);
            }

            if (IsCurrentAvatar && !NWGame.Session.IsAwaiting && IsAvatarMarkerVisible)
            {
                ImageSprite marker = avatarMarkerSprite;
                RectangleF box = IsMiniatureActive ? miniature.BoundingBox : BoundingBox;
                // In the astral plane the marker moves with the character's movement offset;
                // miniatures use a fixed 4 pixel lift.
                float offset = IsMiniatureActive ? -4 : MarkerOffset + (Plane == Plane.Astral ? -MoveTweenOffset : 0);
                marker.Position = box.GetPoint(RectanglePoint.Top, 0, offset);
                avatarMarkerSprite.Draw(gameTime);
            }
        }

        /// <summary>
        /// Invalidates the interaction area
        /// </summary>
        protected virtual void OnInvalidateInteractionArea()
        {
        }

        /// <summary>
        /// Set the state after loading this component content
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            OnInvalidateInteractionArea();
            // Followers are put next to the leader as soon as content loads, so they do not walk
            // in from their saved spots.
            StandNearLeader();
        }

        /// <summary>
        /// Performs events when this component is about to move
        /// </summary>
        protected override void OnMove()
        {
            base.OnMove();
            // Any movement restarts the 1.5 second idle count and fades out the marker.
            idleInterval = 0;

            if (IsAvatarMarkerVisible)
            {
                // Fades from the current colour, so a half-shown marker fades from where it is
                // rather than jumping.
                markerTween.Start(TweenStyle.Linear, avatarMarkerSprite.Color, Color.Transparent, markerFadeDuration);
                avatarMarkerSprite.Tweens.ColorTween = markerTween;
            }

            if (IsMiniatureActive)
            {
                // The miniature is animated only on a map.
                miniature.PlayAnimation(AnimationNames.Move);
            }
        }

        /// <summary>
        /// Triggers events when the parent has changed its value
        /// </summary>
        protected override void OnParentChanged()
        {
            base.OnParentChanged();
            HideMarker();
            // The miniature keeps its own position; it is synced here so a room or map change
            // doesn't draw it at the old spot for one frame.
            miniature.Position = Position;
            // A target from the previous location must not stay active after the character moves
            // to another location.
            InteractiveTarget = null;
        }

        protected override void OnPositionChanged()
        {
            base.OnPositionChanged();
            miniature.Position = Position;
        }

        protected override void OnRevive()
        {
            base.OnRevive();
            KilledBy = null;
        }

        /// <summary>
        /// Triggers events when this component is selected at runtime
        /// </summary>
        protected virtual void OnSelect()
        {
        }

        protected override void OnStopMoving()
        {
            base.OnStopMoving();

            if (IsMiniatureActive)
            {
                // Only switches when needed, so a standing miniature doesn't restart its
                // animation.
                if (miniature.CurrentAnimation?.Name != AnimationNames.Stand)
                {
                    miniature.PlayAnimation(AnimationNames.Stand);
                }
            }
        }

        /// <summary>
        /// Handles changes when the character takes a hit.
        /// </summary>
        /// <param name="damageStats">Updated <see cref="DamageStats"/></param>
        protected override void OnTakeDamageCompleted(DamageStats damageStats)
        {
            base.OnTakeDamageCompleted(damageStats);
            NWGame.Session.HUD.ShowBloodVignette();
        }

        protected override void OnThingAdded(Thing thing)
        {
            base.OnThingAdded(thing);

            if (thing is InventoryObject)
            {
                // Selects the item just added, if it can be found in the inventory.
                int index = Inventory.IndexOf(thing);
                if (index != -1)
                {
                    InventoryObjectIndex = index;
                }
            }
        }

        /// <summary>
        /// Triggers events when this component is unselected at runtime
        /// </summary>
        protected virtual void OnUnselect()
        {
            InteractiveTarget = null;
        }

        /// <summary>
        /// Updates the state of this component
        /// </summary>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            // Counted in milliseconds; followers try to catch up about every 1.5 seconds, or every
            // 0.75 seconds in combat since the time is counted twice.
            followCooldown += gameTime.ElapsedGameTime.Milliseconds;

            if (NWGame.Session.IsCombatInProgress)
            {
                // Double speed during combat.
                followCooldown += gameTime.ElapsedGameTime.Milliseconds;
            }

            // On reaching the last waypoint the follower tries again at once instead of waiting
            // for the cooldown.
            if (followCooldown >= 1500 || IsMovingToLastWaypoint)
            {
                followCooldown = 0;
                ApproachLeader();
            }

            UpdateInteractiveTarget();
            UpdateMarker(gameTime);
            avatarMarkerSprite.Update(gameTime);

            if (IsMiniatureActive)
            {
                // Synchronize the miniature with the character.
                miniature.Effects = Effects;
                miniature.Position = Position;
                miniature.Update(gameTime);
                // On a map the combat targeting below is skipped, so weaponTargets keeps whatever
                // it held before.
                return;
            }

            if (NWGame.Session.IsAwaiting == false)
            {
                if ((Plane == Plane.Earth) && !NWGame.Session.IsDisposed && IsCurrentAvatar && !IsDead)
                {
                    // Only the living corporeal avatar holding a weapon predicts targets; an empty
                    // hit box means a target must only be faced and adjacent.
                    weaponTargets = Item is Weapon ? FindDamageableTargets(RectangleF.Empty) : null;
                }
                else
                {
                    weaponTargets = null;
                }

                enemyTargetMarker.Update(gameTime);
            }
        }

        /// <summary>
        /// Converts a direction vector relative to the character
        /// </summary>
        protected override Vector2 TransformDodgeDirection(Vector2 direction)
        {
            return base.TransformDodgeDirection(direction);
        }

        #endregion Protected Internal Methods

        #region Public Methods

        /// <summary>
        /// Searches for a position to approach to the leader
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public void ApproachLeader()
        {
            // The side is kept in a field because the arrival callback reads it later, after a
            // later call may have overwritten it.
            if (!TryApproachLeader(out Vector2 destination, out lastApproachSide))
            {
                return;
            }

            // Within 10 units the character only turns, which stops small back-and-forth moves
            // around the leader.
            if (Vector2.Distance(Position, destination) > 10)
            {
                MoveTo(destination.Round(0), () =>
                {
                    if (lastApproachSide == Side.Left)
                    {
                        FaceLeft();
                    }
                    else
                    {
                        FaceRight();
                    }
                });
            }
            else
            {
                if (lastApproachSide == Side.Left)
                {
                    FaceLeft();
                }
                else
                {
                    FaceRight();
                }
            }
        }

        /// <summary>
        /// Draws any prompt about targetable items
        /// </summary>
        public virtual void DrawTargetMarkers(GameTime gameTime)
        {
            if (NWGame.Session.IsAwaiting || weaponTargets == null || weaponTargets.Length == 0)
            {
                return;
            }

            for (int i = 0; i < weaponTargets.Length; i++)
            {
                enemyTargetMarker.Position = weaponTargets[i].Position;
                enemyTargetMarker.Draw(gameTime);
            }
        }

        /// <summary>
        /// Draws the character token at the specified position
        /// </summary>
        public Vector2 DrawToken(GameTime gameTime, Vector2 position, bool inactive)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            // The disabled image is drawn when the character cannot be selected, but the return
            // value is always worked out from the enabled token's box.
            var sprite = isSelectable ? imageToken : imageTokenDisabled;
            sprite.Scale = inactive ? ScaleInfo.CharacterTokenSmall : ScaleInfo.CharacterTokenLarge;
            sprite.Position = position;
            sprite.Draw(gameTime);
            SpriteBatchHelper.End();

            // Returns the right-top corner of the token as an anchor for whatever is drawn next;
            // large tokens get an extra 4 pixels.
            return inactive ? imageToken.BoundingBox.GetPoint(RectanglePoint.RightTop) : imageToken.BoundingBox.GetPoint(RectanglePoint.RightTop, 4, 0);
        }

        /// <summary>
        /// Equips the default weapon
        /// </summary>
        public virtual void EquipDefaultWeapon()
        {
        }

        /// <summary>
        /// Returns a valid position near this character within the specified radius
        /// </summary>
        public Vector2 GetNearByPosition(int radius)
        {
            // A square of side 2 × radius centred on the rounded position; its corners are the
            // spots tried.
            var vertex = new RectangleF(PositionX.Round(0), PositionY.Round(0), radius * 2, radius * 2);
            vertex.Offset(-radius, -radius);
            var vertices = vertex.GetVertices();

            // Simple solution for no wlk areas defined.
            if (WalkArea == null)
            {
                // With no walk area the first corner is returned without any check.
                return vertices[0];
            }

            for (int i = 0; i < vertices.Length; i++)
            {
                if (WalkArea.Polygon.Contains(vertices[i]))
                {
                    return vertices[i];
                }
            }
            // If no corner lies in the walk area the character's own position is used.
            return Position;
        }

        /// <summary>
        /// Returns the position over this character to instantiate a speech bubble
        /// </summary>
        public override Vector2 GetSpeechBubblePosition()
        {
            if (!IsMiniatureActive)
            {
                return base.GetSpeechBubblePosition();
            }

            return miniature.BoundingBox.GetPoint(RectanglePoint.Top);
        }

        /// <summary>
        /// Hides the avatar arrow
        /// </summary>
        public void HideMarker()
        {
            idleInterval = 0;
            avatarMarkerSprite.Color = Color.Transparent;
        }

        /// <summary>
        /// Opens the inventory
        /// </summary>
        public void OpenInventory()
        {
            StopMoving();
            NWGame.Session.HUD.ShowInventory();
        }

        /// <summary>
        /// Executes a custom action command
        /// </summary>
        public virtual bool PerformInteraction()
        {
            if (!CanPerformInteraction)
            {
                return false;
            }

            SylaTo.Scripting.Script script = null;

            // The first check always passes since script starts null. The lookup order is
            // character-specific, then target in its current state, then target in any state, then
            // the generic unhandled routine.
            if (script == null)
            {
                script = GetCustomOutcomeScript(InteractiveTarget);
            }

            if (script == null)
            {
                script = NWGame.Session.ScriptLibrary.GetOutcome(InteractiveTarget.BaseName, InteractiveTarget.State);
            }

            if (script == null)
            {
                script = NWGame.Session.ScriptLibrary.GetOutcome(InteractiveTarget.BaseName);
            }

            if (script == null)
            {
                script = NWGame.Session.ScriptLibrary.GetRoutine("Unhandled-Outcome");
            }

            if (script != null)
            {
                BeginOutcome(script);
            }

            return script != null;
        }

        /// <summary>
        /// Executes a custom action command for an "Look-At" interaction
        /// </summary>
        public bool PerformLookAtInteraction()
        {
            if (InteractiveTarget == null)
            {
                return false;
            }

            // Look-at lookup goes from the state-specific script to the stateless one, then to the
            // unhandled look-at routine; auto-trigger targets are not filtered here.
            var script = NWGame.Session.ScriptLibrary.GetOutcome(InteractiveTarget.BaseName, InteractiveTarget.State, SupportedVerb.LookAt.ToString());
            if (script == null)
            {
                script = NWGame.Session.ScriptLibrary.GetOutcome(InteractiveTarget.BaseName, null, SupportedVerb.LookAt.ToString());
            }

            if (script == null)
            {
                script = NWGame.Session.ScriptLibrary.GetRoutine("Unhandled-LookAt-Outcome");
            }

            if (script != null)
            {
                BeginOutcome(script);
            }

            return script != null;
        }

        /// <summary>
        /// Follows the leader character
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public bool Relocate()
        {
            if (CanFollowLeader == false)
            {
                return false;
            }

            PlayerCharacter leader = NWGame.Session.Leader;

            // With the leader off in no location the follower is unparented too; otherwise it
            // joins the leader's location first, so the walk-area clamp uses the new room.
            if (leader.Location == null)
            {
                Unparent();
                return true;
            }
            else
            {
                leader.Location.Inventory.Add(this);
            }

            if (TryApproachLeader(out Vector2 destination, out Side side))
            {
                Position = destination;
                if (side == Side.Left)
                {
                    FaceLeft();
                }
                else
                {
                    FaceRight();
                }
            }

            return true;
        }

        public void RemoveWeaponsFromInventory()
        {
            // Copies the weapons to a list first because unparenting takes them out of the
            // inventory being walked through.
            foreach (var weapon in new List<Weapon>(Inventory.OfType<Weapon>()))
            {
                weapon.Unparent();
            }
        }

        [TinyMethod(CodingContext.Execution)]
        public bool Scream()
        {
            if (CanScream)
            {
                // The held item is cleared before the scream state starts.
                Item = null;
                return ChangeState(screamState);
            }
            return false;
        }

        /// <summary>
        /// Executes events to mark this PlayerCharacter as the selected game object on screen
        /// </summary>
        public void Select() => Select(true);

        /// <summary>
        /// Executes events to mark this PlayerCharacter as the selected game object on screen
        /// </summary>
        public void Select(bool follow)
        {
            // The hooks run even in the first room, where the rest of selection is skipped.
            OnSelect();
            OnInvalidateInteractionArea();

            if (NWGame.Session.IsFirstRoom)
            {
                // In first room no player character can be selected since cutscenes must be played.
                return;
            }

            // Selecting a character in another room moves the session there and places the camera
            // on it instead of following.
            if (!ReferenceEquals(Location, NWGame.Session.Location) && Location != null)
            {
                NWGame.Session.EnterRoom((Room)Location);
                NWGame.Session.RoomCamera.Position = Position;
            }
            else if (follow)
            {
                NWGame.Session.RoomCamera.Target = this;
            }

            StopMoving();
            // Selection shows the marker at once, skipping both the idle wait and the fade.
            if (NWGame.Session.State == GameSessionState.Idle && (!NWGame.Session.IsAwaiting))
            {
                ShowMarker(true);
            }
        }

        /// <summary>
        /// Shows the avatar selection arrow
        /// </summary>
        public void ShowMarker() => ShowMarker(false);

        /// <summary>
        /// Shows the avatar marker
        /// </summary>
        public void ShowMarker(bool immediate)
        {
            if (immediate)
            {
                // Stops a running fade so it can't overwrite the colour set just after.
                avatarMarkerSprite.Tweens.ColorTween?.Stop();
                avatarMarkerSprite.Color = Color.White;
            }
            else
            {
                markerTween.Start(TweenStyle.Linear, avatarMarkerSprite.Color, Color.White, markerFadeDuration);
                avatarMarkerSprite.Tweens.ColorTween = markerTween;
            }
        }

        /// <summary>
        /// Searches for a position near the leader before the player character follows
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public bool StandNearLeader()
        {
            if (TryApproachLeader(out Vector2 destination, out Side side))
            {
                Position = destination;
                if (side == Side.Left)
                {
                    FaceLeft();
                }
                else
                {
                    FaceRight();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// The character group mode
        /// </summary>
        [PersistentProperty]
        [TinyProperty]
        public TeamMode TeamMode { get; set; }

        /// <summary>
        /// The trigger area's name (if any) where the character is located
        /// </summary>
        [TinyProperty(CodingContext.Execution)]
        public string TriggerAreaName => Location?.TriggerAreas.Find(Position)?.Name ?? String.Empty;

        /// <summary>
        /// Executes events to remove any selected marker from this PlayerCharacter.
        /// </summary>
        public void Unselect()
        {
            StopMoving();

            // The camera is released only if it was following this character.
            if (ReferenceEquals(NWGame.Session.RoomCamera.Target, this))
            {
                NWGame.Session.RoomCamera.Target = null;
            }
            OnUnselect();
            OnInvalidateInteractionArea();
        }

        #endregion Public Methods

        #endregion Methods

        #region Nested Types

        private sealed class Miniature : AnimatedSprite
        {
            private readonly ImageSprite shadow = new ImageSprite(NWGame.EnvironmentAtlas.MiniatureShadow)
            {
                Color = ColorPalette.FloorShadow,
                PivotOrigin = RectanglePoint.Bottom
            };

            internal Miniature(string name)
            {
                Atlas = NWGame.CharactersAtlas;
                PivotOrigin = RectanglePoint.Bottom;

                // Stand has one frame; Move is a numbered sequence built from the "Move" prefix at
                // 120 ms per frame.
                ImagePath = name + TinyEngine.Atlas.AssetsSuffix;
                Animations.Add(AnimationNames.Stand).Frames
                    .Add("Stand01", 100);

                Animations.Add(AnimationNames.Move).Frames
                    .AddSequence("Move", 120, 1, 2, "00");
            }

            protected override void OnDraw(GameTime gameTime)
            {
                // The shadow goes first so it sits under the figure.
                shadow.Draw(gameTime);
                base.OnDraw(gameTime);
            }

            protected override void OnUpdate(GameTime gameTime)
            {
                base.OnUpdate(gameTime);

                shadow.PositionX = PositionX;
                // Put one pixel below the feet so it peeks out from under the miniature.
                shadow.PositionY = PositionY + 1;
            }
        }

        #endregion Nested Types
    }
}
