/*
 * Gives a Thing a depth-sorted place in a location, with walk-area pathing and clamping, a lazily
 * built collider, a shadow, light-area tinting and positional sound. Position changes,
 * invalidation and parent changes set reclampToBoundaries, and OnUpdate then clamps the position
 * to the walk area unless IgnoreWalkArea is set or a waypoint move is under way. The walk area
 * comes from an explicit WalkAreaName looked up in the current Location, otherwise from the
 * Location's normal or astral walk area depending on Plane. The collider polygon is rebuilt only
 * when isColliderDirty has been set by a position or CollisionArea change. The shadow draws from
 * an atlas image when ShadowImageName resolves, or else as a spot effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Represents an object with the illusion of being in 3D.
    /// </summary>
    [TinyEntity]
    [PersistentInheritedProperty("AllowFastSpeed")]
    [PersistentInheritedProperty("AtlasFolder")]
    [PersistentInheritedProperty("CurrentAnimation", "A")]
    [PersistentInheritedProperty("Effects")]
    [PersistentInheritedProperty("Position", "XY")]
    public class Thing25D : Thing
    {
        #region Fields

        /// <summary>
        /// Depth window, plus or minus, that IsAdjacentTo uses when the target has no collision
        /// area.
        /// </summary>
        private const int adjacencyTolerance = 5;

        /// <summary>
        /// Stored in local coordinates; CollisionBox maps it into world space through
        /// GetRelativeBox.
        /// </summary>
        Rectangle collisionArea;

        /// <summary>
        /// Created on the first GetCollider call and reused afterwards; only its polygon vertices
        /// are refreshed.
        /// </summary>
        Collider collider;

        string displayName = string.Empty;

        string displayNameOverride = string.Empty;

        /// <summary>
        /// True only while ClampToBoundaries runs; GetCollider returns null during that time, so
        /// this thing yields no collider of its own while its position is being clamped.
        /// </summary>
        bool isClampingToBoundaries;

        /// <summary>
        /// Set by position and CollisionArea changes, and cleared in GetCollider once the polygon
        /// has been rebuilt from CollisionBox.
        /// </summary>
        bool isColliderDirty;

        Location location;

        /// <summary>
        /// Pending request to clamp; ClampToBoundaries does nothing until this is set, and clears
        /// it when done.
        /// </summary>
        bool reclampToBoundaries;

        ImageSprite shadow;

        /// <summary>
        /// Name relative to ImagePath; the full atlas key is the two strings joined.
        /// </summary>
        string shadowImageName;

        /// <summary>
        /// Walk area resolved from walkAreaName; null means the WalkArea property falls back to the
        /// Location's own walk area.
        /// </summary>
        WalkArea walkArea;

        string walkAreaName = string.Empty;


        #endregion
        #region Properties

        //##############################
        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public float Altitude { get; set; }

        //##############################
        [TinyProperty(CodingContext.Any)]
        public bool IgnoreWalkArea { get; set; } = true;

        #endregion
        #region Methods

        //##############################
        public static bool AreAdjacentDepths(Thing25D thing1, Thing25D thing2, int bottomOffset)
        {
            #region Validation

            // The result is true when thing1's depth falls in a window that starts 30% of thing2's
            // bounding-box height above thing2's depth and ends bottomOffset below it; for
            // example, with depth 200, height 100 and bottomOffset 10 the window is 170 to 210.
            if (thing1 == null) throw new ArgumentNullException(nameof(thing1));

            if (thing2 == null) throw new ArgumentNullException(nameof(thing2));

            #endregion

            // ignore the upper 30% of the collision area (normally for the head area)
            return GameHelper.IsBetween(thing1.Depth, thing2.Depth - thing2.BoundingBox.Height * 0.3f, thing2.Depth + bottomOffset);
        }

        #endregion
        #region Properties

        //##############################
        [TinyProperty(CodingContext.Any)]
        public bool IsShadowVisible { get; set; } = true;

        #endregion
        #region Initializers

        //##############################
        public Thing25D(string name)
            : base(name)
        {
            // Starting on the background things layer is one of the conditions CanDrawShadow
            // checks.
            LayerName = NWSession.BackgroundThingsLayer.Name;
            SpeedTweenDuration = 1000;
        }

        #endregion

        #region Methods

        //##############################
        void InvalidateShadowImage()
        {
            // Without an atlas or a usable name, the existing sprite is kept but its image is
            // cleared, so OnDrawShadow falls back to the spot shadow.
            if (Atlas == null || string.IsNullOrWhiteSpace(ShadowImageName))
            {
                if (shadow != null) shadow.Image = null;
            }
            else
            {
                if (shadow == null) shadow = new ImageSprite();

                // The full atlas key is ImagePath with ShadowImageName appended directly.
                shadow.Image = Atlas.GetImage(ImagePath + ShadowImageName);
                // The pivot is copied so the shadow lines up with the thing; OnPivotOriginChanged
                // keeps it in step afterwards.
                shadow.PivotOrigin = PivotOrigin;
            }
        }

        //##############################
        void InvalidateWalkArea()
        {
            // Reads the field rather than the property; a blank name or a missing Location gives
            // null, which makes the WalkArea property fall back to the location's default.
            walkArea = string.IsNullOrWhiteSpace(WalkAreaName) ? null : Location?.WalkAreas.Find(walkAreaName);
        }

        //##############################
        void UpdateLightArea()
        {
            // The lookup runs every update, but only for light-sensitive things that are placed in
            // a Location.
            if (IsLightSensitive == false || Location == null) return;

            var lightArea = Location.FindLightArea(Position);
            // Assigns only when the area found differs, so an unchanged area causes no write.
            if (lightArea != LightArea) LightArea = lightArea;
        }

        #endregion
        #region Virtual methods

        //##############################
        protected virtual void ClampToBoundaries()
        {
            // Runs only when a reclamp was requested and some walk area, explicit or default,
            // exists.
            if (WalkArea == null || reclampToBoundaries == false) return;

            // GetCollider returns null while this flag is set, so this thing's own collider is
            // excluded during the Clamp call below.
            isClampingToBoundaries = true;
            Position = WalkArea.Clamp(Position, ColliderBlockingLevel, IgnoreObstacles);

            // In combat the position is also kept inside the location's size, from 0 to Width and
            // 0 to Height; for example, an X of -5 becomes 0 and an X of 1030 in a 1000-wide
            // location becomes 1000.
            if (NWGame.Session.IsCombatInProgress)
            {
                PositionX = MathHelper.Clamp(PositionX, 0, Location.BoundingBox.Width);
                PositionY = MathHelper.Clamp(PositionY, 0, Location.BoundingBox.Height);
            }

            isClampingToBoundaries = false;
            // Cleared after the position writes above, so any OnPositionChanged they raise does
            // not leave a reclamp pending.
            reclampToBoundaries = false;
        }

        //##############################
        /// <summary>
        /// Ensures the player stays in the view port at all times.
        /// </summary>
        protected void ClampToViewport()
        {
            // Skipped when there is no room or it has a zero size.
            if (Room != null && Room.Width > 0 && Room.Height > 0) Clamp(NWGame.Session.Viewport);
        }

        //##############################
        /// <summary>
        /// Moves to the specified destination.
        /// </summary>
        /// <param name="destination"> Destination coordinates to move to. </param>
        protected override Vector2[] MoveToCore(Vector2 destination, MoveToLimit limit)
        {
            // With no walk area, or with the Anywhere limit, the path is the single destination
            // point and no pathfinding is done.
            if (WalkArea == null || limit == MoveToLimit.Anywhere)
            {
                return new Vector2[] { destination };
            }
            var path = WalkArea.FindPath(Position, destination, IgnoreObstacles, ColliderBlockingLevel);

            // A null or empty path is passed back unchanged.
            if (path == null || path.Length == 0) return path;

            // When the walk area is ignored or only the end is free, the exact destination is
            // appended unless the path already ends within 1 unit of it; a path ending at (100,50)
            // with destination (110,50) is 10 away, so the destination is added.
            if (IgnoreWalkArea || limit == MoveToLimit.AnyEnd)
            {
                var list = new List<Vector2>(path);
                if (Vector2.Distance(destination, list[list.Count - 1]) >= 1) list.Add(destination);
                return list.ToArray();
            }

            // Otherwise the move ends where the walk-area pathfinding ended, which can be short of
            // the requested destination.
            return path;
        }

        //##############################
        //##############################
        protected override void OnAtlasChanged()
        {
            // The shadow image is resolved from Atlas, so it must be looked up again whenever the
            // atlas changes.
            base.OnAtlasChanged();
            InvalidateShadowImage();
        }

        //##############################
        //##############################
        protected virtual void OnDrawShadow(GameTime gameTime)
        {
            // An atlas shadow image takes priority over the spot shadow.
            if (shadow?.Image != null)
            {
                // Copies the thing's sprite effects and adds ShadowOffset to its position before
                // each draw, so the shadow follows the thing.
                shadow.Effects = Effects;
                shadow.Position = Position + ShadowOffset;
                shadow.Draw(gameTime);
            }
            else if (ShadowSize > 1)
            {
                // The spot shadow is used only when ShadowSize is greater than 1; at 0 or 1
                // nothing is drawn.
                NineWitches.Effects.ShadowSpotEffect.Draw(gameTime, this, ColorPalette.FloorShadow);
            }
        }

        //##############################
        protected override Color OnGetDrawColor()
        {
            // The draw color is the base Color, tinted by the light area for light-sensitive
            // things.
            return GetColorFromLightArea();
        }

        //##############################
        protected override void OnInvalidate()
        {
            base.OnInvalidate();
            // Invalidation only requests a clamp; the next ClampToBoundaries call does the work.
            reclampToBoundaries = true;
        }

        //##############################
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // Only a thing with an explicitly named walk area is clamped immediately on load;
            // others wait for OnUpdate.
            if (HasCustomWalkArea) ClampToBoundaries();
        }

        //##############################
        protected override void OnParentChanged()
        {
            // The flag is set before Location changes, so the new walk area is clamped against on
            // the next update.
            reclampToBoundaries = true;
            // A parent that is not a Location gives null, which clears the walk area through the
            // Location setter.
            Location = Parent as Location; // needed for walk area
            base.OnParentChanged();
        }

        //##############################
        protected override void OnPivotOriginChanged()
        {
            base.OnPivotOriginChanged();
            // Keeps an existing shadow sprite aligned with the new pivot.
            if (shadow != null) shadow.PivotOrigin = PivotOrigin;
        }

        //##############################
        protected override void OnPositionChanged()
        {
            base.OnPositionChanged();

            // A move invalidates both the clamp and the collider polygon.
            reclampToBoundaries = true;
            isColliderDirty = true;
        }

        //##############################
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // IgnoreWalkArea defaults to true, so this per-frame clamp runs only for things that
            // turn it off, and it is held back while a waypoint move is in progress.
            if (!IgnoreWalkArea && !IsMovingToWaypoint) ClampToBoundaries();

            UpdateLightArea();
        }

        //##############################
        protected override void OnUpdatePositionalSound(SoundCueInstance instance)
        {
            #region Validation

            if (instance == null) throw new ArgumentNullException(nameof(instance));

            #endregion

            // Sound from a thing that is not in the room is silenced rather than stopped.
            if (IsInRoom)
            {
                SetupPositionalSound(Position, instance);
            }
            else
            {
                instance.Volume = 0;
            }
        }

        #endregion

        #region Properties

        //##############################
        /// <summary>
        /// Indicates whether hit detection should be performed with this instance.
        /// </summary>
        public virtual bool CanCollide => true;

        //##############################
        /// <summary>
        /// Indicates whether drawing a shadow relative to this instance is possible.
        /// </summary>
        public virtual bool CanDrawShadow => IsShadowVisible && Layer == NWSession.BackgroundThingsLayer && Color != Color.Transparent;

        //##############################
        [TinyProperty(CodingContext.Any)]
        public virtual bool CanTalk => false;

        //##############################
        [TinyProperty(CodingContext.Any)]
        public int ColliderBlockingLevel { get; set; }

        //##############################
        /// <summary>
        /// Gets or sets the rectangular region used for collision detection.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Rectangle CollisionArea
        {
            get { return collisionArea; }
            set
            {
                // Only a real change marks the collider for rebuild.
                if (value != collisionArea)
                {
                    collisionArea = value;
                    isColliderDirty = true;
                }
            }
        }

        //##############################
        /// <summary>
        /// Gets the collision area expressed as a rectangle in the world space, if available; otherwise
        /// <see cref="RectangleF.Empty"/> if no collision area has been specified.
        /// </summary>
        public virtual RectangleF CollisionBox => CollisionArea.IsEmpty ? RectangleF.Empty : GetRelativeBox((RectangleF)CollisionArea);

        //##############################
        public override float Depth => IsFlying ? FlyDepth : base.Depth + DepthOffset + Altitude;

        //##############################
        [TinyProperty(CodingContext.Any)]
        public int DepthOffset { get; set; }

        //##############################
        [TinyProperty(CodingContext.Any)]
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                // Null is stored as an empty string, so the getter never returns null.
                if (value == null) value = string.Empty;
                if (value != displayName) displayName = value;
            }
        }

        //##############################
        [PersistentProperty(null, "DNO")]
        [TinyProperty(CodingContext.Any)]
        public string DisplayNameOverride
        {
            get { return displayNameOverride; }
            set
            {
                // Null is normalized to empty, which GetCurrentDisplayName treats as having no
                // override.
                if (value == null) value = string.Empty;
                if (value != displayNameOverride) displayNameOverride = value;
            }
        }

        //##############################
        public void DrawShadow(GameTime gameTime)
        {
            // Shadows are drawn only when visible, on the background things layer and not fully
            // transparent.
            if (CanDrawShadow) OnDrawShadow(gameTime);
        }

        //MGXNA--------------------------------------------------------------------
        /// <summary>
        /// Rotates the current <see cref="Thing"/> instance to face the target thing.
        /// </summary>
        public override void FaceTo(Thing target)
        {
            // turn back and forth between left and right faces depending on which
            // wall they are closest to, that way they mirror around walk areas

            if (NWGame.Session.Location != null && target is Thing25D thing && thing.Slanted)
            {
                // Measures the target's gap to each side of the current location; with width 1000
                // and a target box from 100 to 200, the left gap is 100 and the right is 800, so
                // the thing faces left.
                float distToLeft = target.BoundingBox.Left;
                float distToRight = Math.Abs(target.BoundingBox.Right - NWGame.Session.Location.Width);

                // A tie faces left.
                if (distToLeft <= distToRight)
                    FaceLeft();
                else
                    FaceRight();
            }
            else
            {
                // A target that is not a slanted Thing25D, or no current location, uses the normal
                // facing logic.
                base.FaceTo(target);
            }
        }

        //##############################
        [TinyProperty(CodingContext.Any)]
        [PersistentProperty]
        public float FlyDepth { get; set; }

        public Collider GetCollider()
        {
            // Returns null for things without a collision area, for types whose CanCollide is
            // false, or while clamping is under way.
            if (IsCollider == false || isClampingToBoundaries) return null;

            if (collider == null)
            {
                // The new collider is marked dirty so the polygon is filled in right away below.
                collider = new Collider(Name, ColliderKind.Obstacle, 0, null);
                isColliderDirty = true;
            }

            if (isColliderDirty)
            {
                isColliderDirty = false;
                // The vertices come from the world-space CollisionBox, so they reflect the current
                // position.
                collider.Polygon.SetVertices(CollisionBox.GetVertices());
            }

            return collider;
        }

        /// <summary>
        /// Light-sensitive things with a light area are tinted by it at their position; all others
        /// use Color unchanged.
        /// </summary>
        public Color GetColorFromLightArea()
        {
            if (LightArea != null && IsLightSensitive) return LightArea.CalculateColor(Color, Position);
            return Color;
        }

        //##############################
        /// <summary>
        /// Gets the name of the thing to display to the player.
        /// </summary>
        public string GetCurrentDisplayName()
        {
            // A whitespace-only override counts as no override.
            if (string.IsNullOrWhiteSpace(DisplayNameOverride) == false) return DisplayNameOverride;
            return DisplayName;
        }

        //##############################
        public T GetNearbyThing<T>(float radius) where T : Thing
        {
            return GetNearbyThing<T>(radius, null);
        }

        //##############################
        public T GetNearbyThing<T>(float radius, Predicate<T> predicate) where T : Thing
        {
            // Without a room there is nothing to search.
            if (Room == null) return null;

            // Scans the room's inventory in order and returns the first other thing of type T that
            // passes the predicate; it is near when its right edge point is within radius of this
            // thing's left edge point, or its left edge point is within radius of this thing's
            // right edge point.
            for (int i = 0; i < Room.Inventory.Count; i++)
            {
                if (Room.Inventory[i] != this)
                {
                    if (Vector2.Distance(Room.Inventory[i].BoundingBox.GetPoint(RectanglePoint.Right), BoundingBox.GetPoint(RectanglePoint.Left)) < radius ||
                        Vector2.Distance(Room.Inventory[i].BoundingBox.GetPoint(RectanglePoint.Left), BoundingBox.GetPoint(RectanglePoint.Right)) < radius)
                    {
                        // Things of other types are skipped even when they are in range.
                        var thing = Room.Inventory[i] as T;
                        if (thing != null)
                        {
                            if (predicate == null || predicate(thing) == true)
                            {
                                return thing;
                            }
                        }
                    }
                }
            }

            return null;
        }

        //##############################
        public bool HasCustomWalkArea => walkArea != null;

        //##############################
        /// <summary>
        /// Gets or sets a value indicating whether obstacles in the current location should be ignored during path finding.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public bool IgnoreObstacles { get; set; }

        //##############################
        public bool IsAdjacentTo(Thing25D target)
        {
            // A null target is never adjacent.
            if (target == null) return false;

            // A target without a collision area uses a depth window of plus or minus 5; a target
            // at depth 300 accepts depths 295 to 305.
            if (target.CollisionArea.IsEmpty)
                return GameHelper.IsBetween(Depth, target.Depth - adjacencyTolerance, target.Depth + adjacencyTolerance);

            // Otherwise this thing's depth must lie within the target's world collision box, from
            // Top to Bottom minus 1.
            var bounds = target.CollisionBox;
            return GameHelper.IsBetween(Depth, bounds.Top, bounds.Bottom - 1);
        }

        //##############################
        public bool IsCollider => CollisionArea.IsEmpty == false && CanCollide;

        //##############################
        [TinyProperty(CodingContext.Any)]
        public bool IsFlying { get; set; }

        //##############################
        /// <summary>
        /// Determines whether the current thing is in an idle state.
        /// </summary>
        public virtual bool IsIdle => true;

        //##############################
        [TinyProperty(CodingContext.ThingDeclaration)]
        public bool IsLightSensitive { get; set; }

        //##############################
        [TinyProperty(CodingContext.Any)]
        public bool IsInCurrentPlane => NWGame.Session.CurrentPlane == Plane;

        //##############################
        public LightArea LightArea { get; private set; }

        //##############################
        public Location Location
        {
            get { return location; }
            set
            {
                // Setting the same location again keeps the resolved walk area; a new one looks up
                // WalkAreaName in it again.
                if (value != location)
                {
                    location = value;
                    InvalidateWalkArea();
                }
            }
        }

        //##############################
        public bool MoveWithinWalkArea(Vector2 destination)
        {
            return MoveWithinWalkArea(destination, null);
        }

        //##############################
        public bool MoveWithinWalkArea(Vector2 destination, Action onReachDestination)
        {
            // Returns false without moving when already within 2 units of the destination or when
            // there is no walk area.
            if (DistanceTo(destination) < 2 || WalkArea == null) return false;

            // save the current ignore states for restoring later and use default states for this path.
            bool ignoreObstacles = IgnoreObstacles;
            // For this move both flags are forced to false so the path keeps to the walk area and
            // avoids obstacles.
            bool ignoreWalkArea = IgnoreWalkArea;
            IgnoreObstacles = false;
            IgnoreWalkArea = false;

            try
            {
                // The finally block restores the caller's flags even when MoveTo throws.
                return MoveTo(destination, onReachDestination);
            }
            finally
            {
                // restore states.
                IgnoreWalkArea = ignoreWalkArea;
                IgnoreObstacles = ignoreObstacles;
            }

        }

        //##############################
        public bool MoveRandomlyWithinWalkArea()
        {
            return MoveRandomlyWithinWalkArea(null);
        }

        //##############################
        public bool MoveRandomlyWithinWalkArea(int minimumRadius, int maximumRadius)
        {
            return MoveRandomlyWithinWalkArea(null, minimumRadius, maximumRadius);
        }

        //##############################
        public bool MoveRandomlyWithinWalkArea(Action onReachDestination)
        {
            return MoveRandomlyWithinWalkArea(onReachDestination, 0, 0);
        }

        //##############################
        public bool MoveRandomlyWithinWalkArea(Action onReachDestination, int minimumRadius, int maximumRadius)
        {
            // Without a walk area no random move is attempted.
            if (WalkArea == null) return false;

            // Two zero radii pick a random walkable point in the walk area; otherwise a random
            // point around the current position between the two radii is used and checked only by
            // the walk-area move.
            if (minimumRadius == 0 && maximumRadius == 0)
                return MoveWithinWalkArea(WalkArea.RandomWalkablePoint(this), onReachDestination);
            else
                return MoveWithinWalkArea(GameHelper.Random(Position, minimumRadius, maximumRadius), onReachDestination);
        }

        //##############################
        /// <summary>
        /// Gets the plane where the current thing exists.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public virtual Plane Plane => NineWitches.Plane.Earth;

        //##############################
        public SoundCueInstance PlaySoundCue(SoundCueName name)
        {
            // Resolves the cue by name, then plays it through the SoundCue overload.
            return PlaySoundCue(SoundHelper.GetSoundCue(name));
        }

        public static void SetupPositionalSound(Vector2 position, SoundCueInstance sound)
        {
            #region Validation

            if (sound == null) throw new ArgumentNullException(nameof(sound));

            #endregion

            // fade out according to sound distance relative to camera
            Vector2 deltaV = (position - NWGame.Session.RoomCamera.Position) / GameConfig.VirtualCenter;
            // The offset from the camera is divided by the virtual center, and volume is 2 minus
            // its length, clamped from 0.2 to 1; a length of 0.5 gives 1, 1.5 gives 0.5, and 2.5
            // gives 0.2.
            float volume = MathHelper.Clamp(2f - deltaV.Length(), 0.2f, 1f);
            // The result is scaled by the cue's own volume.
            sound.Volume = volume * sound.SoundCue.Volume;

            // Pan follows the horizontal offset, clamped to the range from -1 to 1.
            sound.Pan = MathHelper.Clamp(deltaV.X, -1f, 1f);
        }

        //MGXNA--------------------------------------------------------------------
        [TinyProperty(CodingContext.ThingDeclaration)]
        public string ShadowImageName
        {
            get { return shadowImageName; }
            set
            {
                // Only a real change reloads the shadow image.
                if (value != shadowImageName)
                {
                    shadowImageName = value;
                    InvalidateShadowImage();
                }
            }
        }

        //##############################
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 ShadowOffset { get; set; }

        //##############################
        [TinyProperty(CodingContext.ThingDeclaration)]
        public int ShadowSize { get; set; }

        //##############################
        [TinyProperty(CodingContext.Any)]
        public virtual bool Slanted => false;

        //##############################
        /// <summary>
        /// Vibrates control pad of player with intensity based on distance to thing.
        /// </summary>
        public virtual void Vibrate(int duration, float intensity)
        {
            // The reference X is the avatar's, or the camera's when there is no avatar.
            var left = NWGame.Session.Avatar == null ? NWGame.Session.RoomCamera.Position.X : NWGame.Session.Avatar.PositionX;

            // Within 40 units both intensity arguments get the same value; for example, with
            // reference 500 and thing at 420 the gap is 80, so one side is chosen below.
            if (Math.Abs(left - PositionX) <= 40)
            {
                InputEngine.Vibrate(NWGame.PlayerIndex, duration, intensity, intensity);
            }
            else if (left > PositionX)
            {
                // A thing left of the reference drives only the first intensity argument; one to
                // the right drives only the second.
                InputEngine.Vibrate(NWGame.PlayerIndex, duration, intensity, 0F);
            }
            else
            {
                InputEngine.Vibrate(NWGame.PlayerIndex, duration, 0F, intensity);
            }
        }

        //MGXNA--------------------------------------------------------------------
        [TinyProperty(CodingContext.ThingDeclaration)]
        public SoundCue VoiceSound { get; set; }

        //##############################
        public WalkArea WalkArea
        {
            get
            {
                // An explicitly named walk area takes precedence over the location's walk areas.
                if (walkArea != null) return walkArea;

                // Things on the astral plane use the location's astral walk area; without a
                // Location the result is null.
                return Plane == Plane.Astral ? Location?.AstralWalkArea : Location?.WalkArea;
            }
        }

        //##############################
        /// <summary>
        /// Gets or sets an explicit walk area to use instead of the one that comes from the current location.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public string WalkAreaName
        {
            get { return walkAreaName; }
            set
            {
                if (value != walkAreaName)
                {
                    // Null is stored as empty, which InvalidateWalkArea treats as no explicit walk
                    // area.
                    walkAreaName = value ?? string.Empty;
                    InvalidateWalkArea();
                }
            }
        }

        #endregion

    }
}
