using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SylaTo.Scripting;
using TinyEngine;

namespace SylaTo
{
    /// <summary>
    /// Represents a thing.
    /// </summary>
    [TinyEntity]
    [TinyPropertyInherited("AllowDraw", CodingContext.Any)]
    [TinyPropertyInherited("Atlas", CodingContext.Any)]
    [TinyPropertyInherited("AtlasFolder", CodingContext.Any)]
    [TinyPropertyInherited("Color", CodingContext.Any)]
    [TinyPropertyInherited("Degrees", CodingContext.Any)]
    [TinyPropertyInherited("HitArea", CodingContext.Any)]
    [TinyPropertyInherited("PivotOrigin", CodingContext.Any)]
    [TinyPropertyInherited("Position", CodingContext.Any)]
    [TinyPropertyInherited("PositionX", CodingContext.Any)]
    [TinyPropertyInherited("PositionY", CodingContext.Any)]
    [TinyPropertyInherited("Rotation", CodingContext.Any)]
    [TinyPropertyInherited("RotationInertia", CodingContext.Any)]
    [TinyPropertyInherited("RotationSpeed", CodingContext.Any)]
    [TinyPropertyInherited("Scale", CodingContext.Any)]
    public abstract class Thing : Entity, IPauseable
    {
        /// <summary>
        /// Replaced only through the Controller setter, which stops the old controller before the
        /// new one starts.
        /// </summary>
        private IThingController controller;
        /// <summary>
        /// Set when the atlas was borrowed from the room at load, so unloading clears only an atlas
        /// this thing did not bring itself.
        /// </summary>
        private bool                isUsingRoomAtlas;
        /// <summary>
        /// Invoked once, after the last waypoint is reached and StopMoving has already run.
        /// </summary>
        private Action              onFollowPathCompleted;
        /// <summary>
        /// Created on first use and filled only while the thing is in the current room; entries
        /// drop out once they stop playing.
        /// </summary>
        private List<SoundCueInstance> positionalSounds;
        private FloatTween          speedTween;
        /// <summary>
        /// Never null: the State setter turns null into an empty string, and the empty string means
        /// no state.
        /// </summary>
        private string              state = string.Empty;
        /// <summary>
        /// Stays null until a state is declared, so IsStateDeclared returns false for every name
        /// until then.
        /// </summary>
        private List<string>        states;
        /// <summary>
        /// Holds only the waypoints still ahead; the one being walked to has already been removed
        /// and sits in DestinationWaypoint.
        /// </summary>
        private List<Vector2>       waypoints;

        /// <summary>
        /// Initializes a new instance of the <see cref="Thing"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        protected Thing(string name) : base(name)
        {
            // Bottom pivot makes Position the feet of the thing, which Clamp relies on when it
            // sets PositionY to a box edge.
            PivotOrigin = RectanglePoint.Bottom;
        }

        /// <summary>
        /// Gets the game object's name should it be loaded from an XML file.
        /// </summary>
        /// <returns>
        /// The name if the XML file.
        /// </returns>
        internal string DefaultAnimationFileName
        {
            get
            {
                // Swaps any extension of BaseName for "xml"; a name without an extension just gets
                // ".xml" appended.
                return Path.ChangeExtension(BaseName, "xml");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it's allowed to move faster when the running tweener reached its end.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if [can move fast]; otherwise, <see langword="false" />.
        /// </value>
        [TinyProperty]
        public bool AllowFastSpeed
        {
            get; set;
        }

        /// <summary>
        /// Determines whether two specified things are facing each other.
        /// </summary>
        /// <param name="thing1">The thing 1.</param>
        /// <param name="thing2">The thing 2.</param>
        /// <returns>
        /// <see langword="true"/> if the two things are facing each; otherwise, <see langword="false"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="thing1"/> or <paramref name="thing2"/> is <see langword="null" />.
        /// </exception>
        public static bool AreFacingEachOther(Thing thing1, Thing thing2)
        {
            // Both arguments are checked before either is used, so the exception names the first
            // null one.
            if (thing1 == null) throw new ArgumentNullException(nameof(thing1));
            if (thing2 == null) throw new ArgumentNullException(nameof(thing2));
            // Facing is tested both ways, and IsFacingTo uses a strict comparison, so two things
            // at the same PositionX never face each other.
            return thing1.IsFacingTo(thing2) && thing2.IsFacingTo(thing1);
        }

        /// <summary>
        /// Calculates the character's velocity from a direction vector.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <returns>The character velocity.</returns>
        public virtual Vector2 CalculateVelocity(Vector2 direction) => direction * CurrentSpeed * SpeedFactor;

        /// <summary>
        /// Gets a value indicating whether the thing can move faster when the running tweener reached its end.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this thing can move fast; otherwise, <see langword="false" />.
        /// </value>
        public virtual bool CanMoveFast => AllowFastSpeed;

        /// <summary>
        /// Gets a value indicating whether the target object can be updated.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance can update; otherwise, <see langword="false" />.
        /// </value>
        public override bool CanUpdate => base.CanUpdate && !IsPaused;

        /// <summary>
        /// Clamps this thing's position to the specified bounding box.
        /// </summary>
        /// <param name="bounds"></param>
        public void Clamp(RectangleF bounds)
        {
            // An empty bounds rectangle means no limit, and the position is left as it is.
            if (bounds.IsEmpty)
            {
                return;
            }
            // The box is read once before any change, so the horizontal checks still use the box
            // as it was before the vertical correction.
            var box = BoundingBox;
            if (box.Top < bounds.Top)
            {
                // With a bottom pivot the bottom edge is Position, so putting the top on
                // bounds.Top means PositionY = Top + Height; for example Top 10 and Height 40 give
                // 50.
                PositionY = bounds.Top + box.Height;
            }
            else if (box.Bottom > bounds.Bottom)
            {
                // Only one vertical edge is corrected; a box taller than the bounds gets its top
                // fixed and may still stick out below.
                PositionY = bounds.Bottom;
            }

            if (box.Left < bounds.Left)
            {
                // Horizontally the pivot is the centre, so half the width is added; for example
                // Left 0 and Width 30 give PositionX 15.
                PositionX = bounds.Left + (box.Width / 2);
            }
            else if (box.Right > bounds.Right)
            {
                PositionX = bounds.Right - (box.Width / 2);
            }
        }

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>
        /// The controller.
        /// </value>
        public IThingController Controller
        {
            get => controller;
            set
            {
                // Setting the same controller again does nothing, so it is not restarted.
                if (value != controller)
                {
                    // The old controller is stopped first, which also makes the host stop moving.
                    controller?.Stop();
                    controller = value;
                    if (controller != null)
                    {
                        // Stop before Start lets a controller that is already running start again
                        // cleanly, because Start returns false while it is running.
                        controller.Stop();
                        // Start does nothing unless the host is in the current room, so a
                        // controller set earlier is started again in OnLoadContent.
                        controller.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this entity can his horizontal facing.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance can flip; otherwise, <see langword="false" />.
        /// </value>
        public virtual bool CanFlip => true;

        /// <summary>
        /// Gets a value indicating whether this instance can move.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance can move; otherwise, <see langword="false" />.
        /// </value>
        public virtual bool CanMove => IsInRoom;

        // https://www.redblobgames.com/pathfinding/a-star/introduction.html

        /// <summary>
        /// Gets the current path taken to reach the destination.
        /// </summary>
        public ReadOnlyCollection<Vector2> CurrentPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the instantaneous speed.
        /// </summary>
        public float CurrentSpeed
        {
            get
            {
                // Once the speed tween has ended, fast speed wins; Math.Max keeps a FastSpeed
                // below Speed from slowing the thing down.
                if (IsAtFastSpeed)
                {
                    return Math.Max(Speed, FastSpeed);
                }
                // While the ramp runs, speed goes from Speed to the target as the tween advances.
                if (speedTween != null && speedTween.IsRunning)
                {
                    return speedTween.CurrentValue;
                }
                return Speed;
            }
        }

        /// <summary>
        /// Declares a state in this thing.
        /// </summary>
        /// <param name="stateName">The name of the state.</param>
        /// <exception cref="System.InvalidOperationException">
        /// This method can only be invoked during the initialization phase of the current game session.
        /// or
        /// Transient entities do not allow states.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="stateName"/> is <see langword="null" />.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The name of a state cannot be null, empty or contain whitespaces only. - stateName
        /// </exception>
        public void DeclareState(string stateName)
        {
            // States may only be declared while the session is initializing, so that the set of
            // valid State values does not change once play has begun.
            if (GameSession.Current.State != GameSessionState.Initializing) throw new InvalidOperationException();
            if (IsTransient) throw new InvalidOperationException("Transient entities do not allow states.");
            if (stateName == null) throw new ArgumentNullException(nameof(stateName));
            if (string.IsNullOrWhiteSpace(stateName)) throw new ArgumentException("The name of a state cannot be null, empty or contain whitespaces only.", nameof(stateName));

            if (states == null)
            {
                states = new List<string>();
            }

            // Just silently ignore already existing states that were read from XML file.
            if (!states.Contains(stateName))
            {
                states.Add(stateName);
            }
        }

        /// <summary>
        /// Gets a value to be used for comparing depsforthings.
        /// </summary>
        public virtual float Depth => PositionY;

        /// <summary>
        /// Point the thing is moving on its way to the destination
        /// </summary>
        public Vector2 DestinationWaypoint
        {
            get;
            private set;
        }

        /// <summary>
        /// Faces the thing to the left.
        /// </summary>
        public void FaceLeft() => Effects = SpriteEffects.FlipHorizontally;

        /// <summary>
        /// Makes the thing face right.
        /// </summary>
        public void FaceRight() => Effects = SpriteEffects.None;

        /// <summary>
        /// Faces to the specified side.
        /// </summary>
        /// <param name="side">The side.</param>
        public virtual void FaceTo(Side side)
        {
            if (side == Side.Left)
            {
                FaceLeft();
            }
            else
            {
                FaceRight();
            }
        }

        /// <summary>
        /// Makes the thing face to the target.
        /// </summary>
        /// <param name="target">The target.</param>
        public virtual void FaceTo(Thing target)
        {
            if (target != null)
            {
                // A thing with the same centre X as the target faces left, because the comparison
                // is strict.
                Effects = BoundingBox.Center.X < target.BoundingBox.Center.X ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            }
        }

        /// <summary>
        /// Gets or sets the maximum speed, in pixels per seconds, when the running tweener reached its end.
        /// </summary>
        /// <value>
        /// The maximum speed.
        /// </value>
        [TinyProperty]
        public float FastSpeed
        {
            get; set;
        }

        /// <summary>
        /// Flips the horizontal facing.
        /// </summary>
        public void FlipHorizontally()
        {
            if (CanFlip)
            {
                // This is a plain toggle: any Effects value other than FlipHorizontally counts as
                // facing left here and so flips to right.
                if (IsFacingLeft)
                {
                    FaceRight();
                }
                else
                {
                    FaceLeft();
                }
            }
        }

        /// <summary>
        /// Point the thing is moving on its way to the destination
        /// </summary>
        public Vector2 FollowPathDestination
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this entity has a parent.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if it has a parent; otherwise, <see langword="false" />.
        /// </value>
        [TinyProperty]
        public bool HasParent => Parent != null;

        /// <summary>
        /// Gets a value indicating whether the character is moving at fast speed.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance is at fast speed; otherwise, <see langword="false" />.
        /// </value>
        public bool IsAtFastSpeed
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the horizontal facing.
        /// </summary>
        /// <value>
        /// The horizontal facing.
        /// </value>
        [TinyProperty]
        public bool IsFacingRight => Effects == SpriteEffects.None;

        /// <summary>
        /// Gets the horizontal facing.
        /// </summary>
        /// <value>
        /// The horizontal facing.
        /// </value>
        [TinyProperty]
        public bool IsFacingLeft => Effects == SpriteEffects.FlipHorizontally;

        /// <summary>
        /// Determines whether this instance is facing to the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>
        /// <see langword="true" /> if this instance is facing to the specified target; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="target"/> is <see langword="null" />.
        /// </exception>
        public bool IsFacingTo(Thing target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // A target with exactly the same PositionX is never faced, whichever way this thing
            // looks.
            return (IsFacingRight && target.PositionX > PositionX) || (IsFacingLeft && target.PositionX < PositionX);
        }
        /// <summary>
        /// Gets a value indicating whether this instance is in the current room.
        /// </summary>
        [TinyProperty]
        public bool IsInRoom => ReferenceEquals(Room, GameSession.Current?.Room) && Room != null;

        /// <summary>
        /// Gets a value indicating whether this instance is inside the visible viewport.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance is visible; otherwise, <see langword="false" />.
        /// </value>
        [TinyProperty(CodingContext.Execution)]
        public virtual bool IsInViewport
        {
            get
            {
                // Anything that does not overlap the viewport gives RectangleF.Empty, so touching
                // counts only when the overlap is not empty.
                return IsInRoom && RectangleF.Intersect(ViewportBox, GameSession.Current.Viewport) != RectangleF.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is fully visible in the viewport.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance is fully visible in viewport; otherwise, <see langword="false" />.
        /// </value>
        [TinyProperty(CodingContext.Execution)]
        public bool IsFullyVisibleInViewport
        {
            get
            {
                if (!IsInRoom)
                {
                    return false;
                }

                var thingBox = BoundingBox;
                var intersection = RectangleF.Intersect(thingBox, GameSession.Current.Viewport);
                // The box is fully visible only when clipping it to the viewport leaves its size
                // unchanged.
                return thingBox.Size == intersection.Size; // Are Width and Height equal?
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is moving.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance is moving; otherwise, <see langword="false" />.
        /// </value>
        public bool IsMoving
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the character is moving to a waypoint which happens to be its last one.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance is moving to last waypoint; otherwise, <see langword="false" />.
        /// </value>
        public bool IsMovingToLastWaypoint => IsMovingToWaypoint && waypoints.Count == 0;

        /// <summary>
        /// Gets a value indicating whether this instance is moving to a waypoint.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance is moving to waypoint; otherwise, <see langword="false" />.
        /// </value>
        public bool IsMovingToWaypoint
        {
            get;
            private set;
        }

        /// <summary>
        /// Determines whether the specified state has been declared in this instance.
        /// </summary>
        /// <param name="name">The state to test.</param>
        /// <returns>
        ///   <see langword="true"/> if specified name is in declared, in this instance; otherwise, <see langword="false"/>.
        /// </returns>
        public bool IsStateDeclared(string name)
        {
            if (states == null)
            {
                return false;
            }
            return states.Contains(name);
        }

        /// <summary>
        /// Gets or sets a value specifying whether this entity must survive game session transitions.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this entity survives game session transitions; otherwise, <see langword="false" />.
        /// </value>
        [TinyProperty]
        public bool KeepParented
        {
            get; set;
        }

        /// <summary>
        /// Gets the layer the this ting belongs to.
        /// </summary>
        /// <value>
        /// The layer.
        /// </value>
        public virtual Layer Layer
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the layer name.
        /// </summary>
        /// <value>
        /// The layer name.
        /// </value>
        [TinyProperty]
        public string LayerName
        {
            get => Layer?.Name;
            set
            {
                // Null clears the layer; a name that is not registered also clears it and then
                // throws.
                Layer = SylaTo.Layer.GetLayer(value);
                if (value != null && Layer == null)
                {
                    throw new ArgumentException($"The layer '{value}' is not registered.");
                }
            }
        }

        /// <summary>
        /// Moves the entity to the specified direction.
        /// </summary>
        /// <param name="direction">The direction.</param>
        public void Move(Vector2 direction)
        {
            // A waypoint walk is cancelled by any direct movement, and a zero direction stops a
            // thing that is moving.
            if (IsMovingToWaypoint || (direction == Vector2.Zero && Velocity != Vector2.Zero))
            {
                StopMoving();
            }

            // The stop above still happens when the thing cannot move, so Move(Vector2.Zero)
            // always halts it.
            if (CanMove)
            {
                MoveCore(direction);
            }
        }

        /// <summary>
        /// Moves this instance to the specified destination.
        /// </summary>
        /// <param name="x">The horizontal destination.</param>
        /// <param name="y">The vertical destination.</param>
        /// <returns>
        ///   <see langword="true"/> if this instance is going to the specified destination; otherwise, <see langword="false"/>.
        /// </returns>
        public bool MoveTo(float x, float y) => MoveTo(new Vector2(x, y));

        /// <summary>
        /// Moves the entity to the specified destination.
        /// </summary>
        /// <param name="destination">The destination vector to move to.</param>
        public bool MoveTo(Vector2 destination) => MoveTo(destination, (Action) null);

        /// <summary>
        /// Moves the entity to the specified destination.
        /// </summary>
        /// <param name="destination">The destination vector to move to.</param>
        /// <param name="limit">Defines the limits to follow the specified destination.</param>
        public bool MoveTo(Vector2 destination, MoveToLimit limit) => MoveTo(destination, limit, (Action)null);

        /// <summary>
        /// Moves the entity to the specified destination.
        /// </summary>
        /// <param name="destination">The destination vector to move to.</param>
        /// <param name="onReachDestination">The delegate to invoke once the destination is reached.</param>
        public bool MoveTo(Vector2 destination, Action onReachDestination) =>
            MoveTo(destination, MoveToLimit.Default, onReachDestination);

        /// <summary>
        /// Moves the entity to the specified destination.
        /// </summary>
        /// <param name="destination">The destination vector to move to.</param>
        /// <param name="limit">Defines the limits to follow the specified destination.</param>
        /// <param name="onReachDestination">The delegate to invoke once the destination is reached.</param>
        public bool MoveTo(Vector2 destination, MoveToLimit limit, Action onReachDestination)
        {
            // Nothing is planned outside the current room, and false tells the caller no walk
            // began.
            if (!CanMove)
            {
                return false;
            }

            // Subclasses find the path; the base MoveToCore returns null, so a bare Thing never
            // walks.
            Vector2[] path = MoveToCore(destination, limit);
            if (path == null || path.Length == 0)
            {
                return false;
            }
            // A single point equal to the current position means the thing is already there, so no
            // walk starts and no callback is invoked.
            if (path.Length == 1 && path[0] == Position)
            {
                return false;
            }
            FollowWaypoints(path, onReachDestination);
            // OnMoveTo runs after the first waypoint is chosen, so overrides see
            // IsMovingToWaypoint set to true.
            OnMoveTo(limit);

            return true;
        }

        /// <summary>
        /// Gets the current move to destination.
        /// </summary>
        public Vector2? MoveToDestination
        {
            get
            {
                if (IsMovingToWaypoint)
                {
                    // The last entry of CurrentPath is the final destination; index 0 is the start
                    // position added by FollowWaypoints.
                    return CurrentPath[CurrentPath.Count - 1];
                }
                return null;
            }
        }

        /// <summary>
        /// Places the entity at the left of the screen or faces it to the left if it's already in the screen.
        /// </summary>
        public void Orientate()
        {
            if (Room == null)
            {
                return;
            }

            // The centre of the room splits the sides: a thing in the right half faces left,
            // toward the middle.
            if (PositionX > GameSession.Current.Room.Width / 2)
            {
                FaceLeft();
            }
            else
            {
                FaceRight();
            }
        }

        /// <summary>
        /// Gets or sets the parallax mode.
        /// </summary>
        /// <value>
        /// The parallax mode.
        /// </value>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public ParallaxMode ParallaxMode
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the parallax rate.
        /// </summary>
        /// <value>
        /// The rate.
        /// </value>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 ParallaxRate { get; set; } = Vector2.One;

        /// <summary>
        /// Plays the specified sound.
        /// </summary>
        /// <param name="instance">The instance to play.</param>
        public void PlaySound(SoundCueInstance instance) => PlaySound(instance, true);

        /// <summary>
        /// Plays the specified sound.
        /// </summary>
        /// <param name="instance">The instance to play.</param>
        /// <param name="positional">Has a position.</param>
        public void PlaySound(SoundCueInstance instance, bool positional)
        {
            if (instance != null)
            {
                if (positional)
                {
                    // Registered before Play so its position is applied before the sound is heard.
                    AddPositionalSound(instance);
                }

                instance.Play();
            }
        }

        /// <summary>
        /// Plays the specified sound from a sound cue.
        /// </summary>
        /// <param name="soundCue">The sound cue.</param>
        /// <returns>
        /// The sound cue instance that was played.
        /// </returns>
        public SoundCueInstance PlaySoundCue(SoundCue soundCue) => PlaySoundCue(soundCue, true);

        /// <summary>
        /// Plays the specified sound from a sound cue.
        /// </summary>
        /// <param name="soundCue">The sound cue.</param>
        /// <param name="positional">Has a position..</param>
        /// <returns>
        /// The sound cue instance that was played.
        /// </returns>
        public SoundCueInstance PlaySoundCue(SoundCue soundCue, bool positional)
        {
            // A null cue gives null, and nothing is played.
            SoundCueInstance instance = soundCue?.PopInstance();
            if (instance != null)
            {
                PlaySound(instance, positional);
            }
            return instance;
        }

        /// <summary>
        /// Moves this instance to the inventory of its topmost direct parent.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public void Reload()
        {
            if (Parent == null)
            {
                return;
            }
            // The parent is kept before Unparent so the thing can be put back at the end of that
            // parent's inventory.
            var topParent = Parent;
            Unparent();
            topParent.Inventory.Add(this);
        }

        /// <summary>
        /// Gets the room this entity belongs to.
        /// </summary>
        public Room Room
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a factor by which the speed is multiplied.
        /// </summary>
        public virtual float SpeedFactor => 1f;

        /// <summary>
        /// Gets or sets the state of this instance.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        [PersistentProperty]
        public string State
        {
            get => state;
            set
            {
                // Setting the current value again returns early, so it skips the declared-state
                // check.
                if (value == state)
                {
                    return;
                }
                if (value == null)
                {
                    value = string.Empty;
                }
                // The empty string is always accepted and clears the state; any other value must
                // have been declared first.
                if (value.Length > 0 && !IsStateDeclared(value))
                {
                    throw new InvalidOperationException(value + " is not a valid state.");
                }
                state = value;
            }
        }

        /// <summary>
        /// Stops this instance's movement.
        /// </summary>
        public void StopMoving()
        {
            // The walk flag is cleared first so that OnStopMoving and later reads see the thing as
            // fully stopped.
            IsMovingToWaypoint = false;
            waypoints?.Clear();
            Velocity = Vector2.Zero;
            IsMoving = false;
            IsAtFastSpeed = false;
            // The ramp is stopped too, so the next start begins again from Speed.
            speedTween?.Stop();
            OnStopMoving();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString() => string.IsNullOrWhiteSpace(Name) ? "[" + GetType().Name + "]" : Name;

        /// <summary>
        /// Gets the transient lifetime, which determines the moment transient entities are killed.
        /// </summary>
        public EntityLifetime TransientLifetime
        {
            get;
            protected set;
        }

        /// <summary>
        /// Removes the link between this instance and the container it belongs to, if any.
        /// </summary>
        public void Unparent()
        {
            // Removing through the parent's collection makes the collection clear Parent, which in
            // turn updates Room.
            Parent?.Inventory.Remove(this);
        }

        /// <summary>
        /// Unparents all the specified things.
        /// </summary>
        public static void UnparentAll(IEnumerable<Thing> things)
        {
            if (things == null) throw new ArgumentNullException(nameof(things));
            // Iterating a parent's own Inventory here would remove items from it during the loop.
            foreach (Thing thing in things)
            {
                thing.Unparent();
            }
        }

        /// <summary>
        /// Gets or sets a rectangle in pixels for the viewport area.
        /// </summary>
        /// <value>
        /// The viewport area.
        /// </value>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Rectangle ViewportArea
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the rectangle used to determine whether this entity is inside the camera viewport.
        /// </summary>
        public virtual RectangleF ViewportBox
        {
            get
            {
                // A declared ViewportArea is taken relative to the thing; otherwise the bounding
                // box is used for visibility tests.
                if (!ViewportArea.IsEmpty)
                {
                    return GetRelativeBox((RectangleF)ViewportArea);
                }
                return BoundingBox;
            }
        }

        /// <summary>
        /// Adds the specified sound instance to the collection of sounds being played, if any. Positional
        /// sounds are updated before and after being played.
        /// </summary>
        private void AddPositionalSound(SoundCueInstance instance)
        {
            // Sounds played outside the current room still play but are not tracked by position.
            if (!IsInRoom)
            {
                return;
            }
            if (instance == null) throw new ArgumentNullException(nameof(instance));

            if (positionalSounds == null)
            {
                positionalSounds = new List<SoundCueInstance>();
            }
            // Each instance is tracked once, and it gets one position update at once so its first
            // heard frame is placed right.
            if (!positionalSounds.Contains(instance))
            {
                positionalSounds.Add(instance);
                OnUpdatePositionalSound(instance);
            }
        }

        private bool CheckDestination()
        {
            float distance = Vector2.Distance(DestinationWaypoint, Position);
            // Two pixels of tolerance stop the thing overshooting a waypoint it cannot land on
            // exactly at its per-frame step.
            return distance < 2;
        }

        private void FollowWaypoints(Vector2[] path, Action onComplete)
        {
            // A new walk replaces any earlier callback; the earlier one is never invoked.
            onFollowPathCompleted = onComplete;

            // Current position is also a point in the path because there is no
            // point of reference to find the resulting path.
            var p = new Vector2[path.Length + 1];
            // CurrentPath is one longer than path; for example a 3-point path gives 4 entries,
            // with the start at index 0.
            p[0] = Position;
            for (int i = 0; i < path.Length; i++)
            {
                p[i + 1] = path[i];
            }
            CurrentPath = new ReadOnlyCollection<Vector2>(p);

            if (waypoints == null)
            {
                waypoints = new List<Vector2>();
            }

            // A walk in progress is replaced by the new path.
            waypoints.Clear();
            waypoints.AddRange(path);

            // Read before RemoveAt below, so a one-point path still records its destination.
            FollowPathDestination = waypoints[waypoints.Count - 1];
            IsMovingToWaypoint = true;
            MoveToWaypoint(waypoints[0]);
            waypoints.RemoveAt(0);
        }

        private void MoveCore(Vector2 direction)
        {
            // The state before this call is kept so the speed ramp only starts on a change from
            // standing to moving.
            bool moving = IsMoving;

            // https://gamedev.stackexchange.com/questions/62180/issue-with-2d-tiled-pseudo-isometric-grid-movement-vector-calculation
            Velocity = CalculateVelocity(direction);
            IsMoving = Velocity != Vector2.Zero;

            // Only start the running tweener when the thing goes from standing still to moving.
            if (!moving && IsMoving)
            {
                if (speedTween == null)
                {
                    speedTween = new FloatTween();
                }
                var targetSpeed = CanMoveFast ? Math.Max(Speed, FastSpeed) : Speed;
                // No ramp when the duration is zero or the target equals Speed; IsAtFastSpeed then
                // stays false and CurrentSpeed is Speed.
                if (SpeedTweenDuration > 0 && targetSpeed != Speed)
                {
                    speedTween.Start(TweenStyle.QuarticEaseOut, Speed, targetSpeed, SpeedTweenDuration);
                }

                OnMove();
            }
        }

        private void MoveToWaypoint(Vector2 waypoint)
        {
            DestinationWaypoint = waypoint;
            // A waypoint at the current position gives a zero direction and no velocity change;
            // the next update then reaches it because distance is under two.
            Vector2 direction = waypoint - Position;

            OnNextWaypoint(waypoint);

            if (direction != Vector2.Zero)
            {
                // Normalizing keeps speed independent of the distance; a zero vector cannot be
                // normalized, so it is excluded above.
                MoveCore(Vector2.Normalize(direction));
            }
        }

        /// <summary>
        /// Called after moving to the specified waypoint and before calculating the thing direction (so, its velocity).
        /// </summary>
        /// <param name="waypoint">The waypoint.</param>
        protected virtual void OnNextWaypoint(Vector2 waypoint)
        {
        }

        /// <summary>
        /// Called when a parent is assigned or removed.
        /// </summary>
        protected override void OnParentChanged()
        {
            // Room is null whenever the parent is not a room, such as a character's inventory.
            Room = Parent as Room;
            ClearVisualEffects();

            // Things parented while the session boots are marked to keep that parent across
            // session changes.
            if (GameSession.Current.IsBooting)
            {
                KeepParented = true;
            }
        }

        /// <summary>
        /// Called when the game object or a game component is paused, if pausable.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Called when [draw].
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        protected override void OnDraw(GameTime gameTime)
        {
            // Parallax needs a layer that allows it and a mode other than Disabled; otherwise the
            // thing draws at its real position.
            if (Layer == null || !Layer.AllowParallax || ParallaxMode == ParallaxMode.Disabled)
            {
                base.OnDraw(gameTime);
                return;
            }

            // The real position is saved so that the parallax shift affects drawing only and is
            // put back after base.OnDraw.
            var previous = Position;
            if (ParallaxMode == ParallaxMode.Manual)
            {
                var cameraOffset = GameSession.Current.RoomCamera.Offset;
                // Parallax values above 1f mean that the foreground moves faser than the
                // background. A typical use case is to reuse the same tileset for everything.
                Position = -cameraOffset * ParallaxRate + cameraOffset + previous;
            }
            else // ParallaxMode.Auto
            {
                var roomBox = Room.BoundingBox;
                var thingBox = BoundingBox;
                // The rate depends on how the room compares with the thing; for example room 800
                // and thing 400 wide give 1 + (1 - 2) = 0.
                var factor = 1 + (1 - roomBox.Width / thingBox.Width);
                var factor2 = 1 + (1 - roomBox.Height / thingBox.Height);
                var offsetRate = new Vector2(factor, factor2);
                var cameraOffset = GameSession.Current.RoomCamera.Offset;
                Position = -cameraOffset * offsetRate + cameraOffset + Position;
            }
            base.OnDraw(gameTime);
            Position = previous;
        }

        /// <summary>
        /// Called when [fast speed reached].
        /// </summary>
        protected virtual void OnFastSpeedReached()
        {
        }

        /// <summary>
        /// Called when instantiation has completed.
        /// </summary>
        /// <param name="fromSaveFile">if set to <see langword="true" /> the object was instantiated from a save file.</param>
        protected override void OnInstantiated(bool fromSaveFile)
        {
            base.OnInstantiated(fromSaveFile);
            // Clears movement state brought in from instantiation or a save file so the thing
            // starts standing still.
            StopMoving(); // To make sure no zombie animations remain
        }

        /// <summary>
        /// Called when content loading starts.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();

            // Any ramp left from before the load is stopped.
            speedTween?.Stop();

            // A thing with no atlas of its own draws from the room atlas; the flag makes unloading
            // clear only that borrowed one.
            isUsingRoomAtlas = Atlas == null;
            if (isUsingRoomAtlas)
            {
                Atlas = GameSession.Current.Room.Atlas;
            }

            CurrentAnimation?.GoTo(FramePosition.FirstFrame);
            // The controller is started again here because it stopped when the thing left the
            // room.
            Controller?.Start();

            // Only named things look up a load script, keyed by BaseName.
            if (!string.IsNullOrWhiteSpace(Name))
            {
                var script = GameSession.Current.ScriptLibrary.GetScript(ScriptType.LoadThing, BaseName);
                if (script != null)
                {
                    GameSession.Current.ScriptMachine.DoScript(script);
                }
            }
        }

        /// <summary>
        /// Called when the entity starts moving.
        /// </summary>
        protected virtual void OnMove()
        {
        }

        /// <summary>
        /// Called after initiating the movement to a destination.
        /// </summary>
        protected virtual void OnMoveTo(MoveToLimit limit)
        {
        }

        /// <summary>
        /// Called when the moving to destination is completed.
        /// </summary>
        protected virtual void OnMoveToCompleted()
        {
        }

        /// <summary>
        /// Called before moving to a path to find the location of the destination taking into account the specified destination.
        /// </summary>
        /// <param name="destination">
        /// The destination desired to reach.
        /// </param>
        /// <param name="limit">
        /// Determines whether it's allowed to reach an alternative destination, which may be needed in case the desired destination is unreachable.
        /// </param>
        /// <returns>
        /// An array of points, indicating the path that must be walked to reach the desired destination; if the operation cannot
        /// proceed (e.g. the destination is unreachable (and it's not allowed to calculate an alternative destination), or the thing
        /// already is at the destination), <see langword="null"/> or an empty array is returned.
        /// </returns>
        /// <remarks>
        /// Even if the destination is unreachable, this method does not guarantee an empty array will be returned if
        /// <see paramref="limit"/> does not have the <see cref="MoveToLimit.Strict"/> flag set.
        /// </remarks>
        protected virtual Vector2[] MoveToCore(Vector2 destination, MoveToLimit limit) => null;

        /// <summary>
        /// Called when the thing stops moving.
        /// </summary>
        protected virtual void OnStopMoving()
        {
        }

        /// <summary>
        /// Called when content is being released.
        /// </summary>
        protected override void OnUnloadContent()
        {
            ClearVisualEffects();
            // Clearing the controller stops it, which also stops movement; StopMoving is still
            // called for things with no controller.
            Controller = null;
            StopMoving();
            if (isUsingRoomAtlas)
            {
                Atlas = null;
                isUsingRoomAtlas = false;
            }
            if (positionalSounds != null && positionalSounds.Count > 0)
            {
                for (int i = 0; i < positionalSounds.Count; i++)
                {
                    if (positionalSounds[i] != null && !positionalSounds[i].IsDisposed)
                    {
                        positionalSounds[i].Stop();
                    }
                }
                positionalSounds.Clear();
            }
            base.OnUnloadContent();
        }

        /// <summary>
        /// Called when the game object is updated.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // The ramp finishing is noticed here, after the tween updates and before facing and
            // movement are handled.
            if (speedTween != null && speedTween.IsRunning)
            {
                speedTween.Update(gameTime);

                if (!speedTween.IsRunning) // Just reached end?
                {
                    // From now on CurrentSpeed uses the fast speed, until StopMoving resets it.
                    IsAtFastSpeed = true;
                    OnFastSpeedReached();
                }
            }

            if (IsMoving || IsMovingToWaypoint)
            {
                // Facing
                if (CanFlip)
                {
                    if (IsMovingToWaypoint)
                    {
                        // The two-pixel margin keeps the facing from flickering when a waypoint is
                        // almost straight above or below.
                        if (DestinationWaypoint.X - PositionX < -2f)
                        {
                            FaceLeft();
                        }
                        else if (DestinationWaypoint.X - PositionX > 2f)
                        {
                            FaceRight();
                        }
                    }
                    else
                    {
                        if (Velocity.X < 0)
                        {
                            FaceLeft();
                        }
                        else if (Velocity.X > 0)
                        {
                            FaceRight();
                        }
                    }
                }

                if (IsMovingToWaypoint)
                {
                    if (!CheckDestination())
                    {
                        // The direction is worked out again every frame toward the same waypoint,
                        // so drift is corrected as the thing walks.
                        MoveCore(Vector2.Normalize(DestinationWaypoint - Position));
                    }
                    else
                    {
                        if (waypoints.Count == 0)
                        {
                            // StopMoving runs before the callbacks, so a callback may start a new
                            // walk without it being cancelled here.
                            StopMoving();
                            OnMoveToCompleted();
                            onFollowPathCompleted?.Invoke();
                        }
                        else
                        {
                            // The next waypoint is taken from the front of the queue and then
                            // removed, the same as in FollowWaypoints.
                            MoveToWaypoint(waypoints[0]);
                            waypoints.RemoveAt(0);
                        }
                    }
                }
            }
            // Sounds and the controller update even while the thing stands still.
            UpdatePositionalSounds();
            controller?.Update(gameTime);
        }

        /// <summary>
        /// Called when updating the specified positional sound.
        /// </summary>
        /// <param name="instance">The sound instance to update.</param>
        protected virtual void OnUpdatePositionalSound(SoundCueInstance instance)
        {
        }

        /// <summary>
        /// Updates the sound being played, if any.
        /// </summary>
        private void UpdatePositionalSounds()
        {
            if (positionalSounds == null || positionalSounds.Count == 0)
            {
                return;
            }
            // The loop runs backward so removing an entry does not skip the one after it.
            for (int i = positionalSounds.Count - 1; i >= 0; i--)
            {
                if (positionalSounds[i] == null || positionalSounds[i].State != SoundState.Playing)
                {
                    positionalSounds.RemoveAt(i); // Remove from list because it has been stopped or streamer hasn't been assigned.
                }
                else
                {
                    OnUpdatePositionalSound(positionalSounds[i]);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value specifying how fast the entity moves.
        /// </summary>
        /// <value>
        /// The speed in pixels per seconds.
        /// </value>
        [TinyProperty]
        public float Speed
        {
            get; set;
        } = 50f;

        /// <summary>
        /// Gets or sets a value specifying the running tweener interval, in milliseconds.
        /// </summary>
        /// <value>
        /// The running tweener interval, in milliseconds.
        /// </value>
        [TinyProperty]
        public int SpeedTweenDuration
        {
            get; set;
        } = 1000;
    }
}
