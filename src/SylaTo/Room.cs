using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using SylaTo.Scripting;
using TinyEngine;

namespace SylaTo
{
    /// <summary>
    /// Represents a Thing that can contain other Things and can be traversed.
    /// The room create the environment the player evolves in. A room is represented
    /// by a background image and characters and objects can be displayed on this
    /// background. The whole background image must be visible at once so it cannot
    /// be larger than the game display. However, if the game is windowed, the room
    /// will be aligned to the upper-right corner of the window and some parts might
    /// be hidden if the width and the height of the room is smaller than the window.
    /// Check the BackgroundImageName property to know the filename of the texture.
    /// </summary>
    [TinyEntity]
    public abstract class Room : Entity
    {
        /// <summary>
        /// Routes are found by name. AddRoute keeps names unique, and nothing here removes a route.
        /// </summary>
        private readonly List<Route> routes = new List<Route>();

        /// <summary>
        /// Initializes a new instance of the Room class.
        /// </summary>
        /// <param name="name">
        /// The name of the room. Must be a unique identification string. To include the background image,
        /// use the same name as the background image filename, excluding the .xnb extension.
        /// For example, if the background image is Room1.xnb, the room name should be Room1.
        /// </param>
        protected Room(string name)
            : base(name)
        {
            // The background is named from the root of the room atlas, not from a folder.
            AtlasFolder = null;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the background music must
        /// immediately start to play when the room is entered.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool AutoPlayBackgroundSong { get; set; } = true;

        /// <summary>
        /// Gets or sets the filename of the atlas file that will be loaded when the room
        /// is initialized. If null, no atlas will be available but the room background will
        /// fallback to a static image loaded at run-time.
        /// </summary>
        [TinyProperty(CodingContext.RoomDeclaration)]
        public string AtlasPath { get; set; }

        /// <summary>
        /// Gets or sets the name of the room background image. If null or empty,
        /// uses the 'Name' property of the room. Use forward slash '/' as path
        /// separator, for example, "Weird/Backgrounds/Kitty". Do not exclude
        /// the file extension.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public string BackgroundImageName { get; set; }

        /// <summary>
        /// Captures the room and its things as an image. The image will be captured at original size, without scaling.
        /// Retrieve the image through the Screenshot property.
        /// </summary>
        public void CaptureScreenshot()
        {
            // IsCapturingScreenshot is true only while OnCaptureScreenshot runs.
            IsCapturingScreenshot = true;
            OnCaptureScreenshot();
            IsCapturingScreenshot = false;
        }

        /// <summary>
        /// Gets the content library associated to this room. Use it to load
        /// room specific assets.
        /// </summary>
        public ContentLibrary ContentLibrary { get; private set; }

        /// <summary>
        /// Gets or sets the default height of the room. Used when the room height
        /// is less than the viewport height.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public int DefaultHeight { get; set; }

        /// <summary>
        /// Gets or sets the default width of the room. Used when the room width
        /// is less than the viewport width.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public int DefaultWidth { get; set; }

        /// <summary>
        /// Gets a Route for this room. If the Route does not exist, null
        /// is returned.
        /// </summary>
        /// <param name="name">
        /// The name of the Route to find.
        /// </param>
        /// <returns>
        /// A Route instance or null, if this route cannot be found.
        /// </returns>
        public Route GetRoute(string name)
        {
            // Route names cannot be null, so a null name always returns null.
            for (int i = 0; i < routes.Count; i++)
            {
                if (routes[i].Name == name)
                {
                    return routes[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a value indicating if the screenshot is being taken.
        /// </summary>
        public bool IsCapturingScreenshot { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the room is the current one.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool IsCurrentRoom
        {
            // Requires GameSession.Current to be set.
            get { return GameSession.Current.Room == this; }
        }

        /// <summary>
        /// Gets the captured screenshot of the room. If capturing is not
        /// supported, null is returned.
        /// </summary>
        public virtual RenderTarget2D Screenshot => null;

        /// <summary>
        /// Gets or sets a value indicating the extra margin to add to the view as buffer when using
        /// camera scrolling.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 ScrollMargin { get; set; }

        /// <summary>
        /// Gets or sets the starting position of the room camera.
        /// </summary>
        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public Vector2 StartingCameraPosition { get; set; }

        /// <summary>
        /// Returns the name of the room.
        /// </summary>
        /// <returns>
        /// A string that represents the room.
        /// </returns>
        public override string ToString()
        {
            return this.Name;
        }

        #region Private Methods

        private void LoadThing(Thing thing)
        {
            if (this.LoadState == LoadState.LoadingContent)
            {
                // a reloaded thing may have moved so we need to nullify the targets
                thing.StopMoving();
            }

            thing.Initialize();
            thing.LoadContent();
        }

        private void Setup()
        {
            // A blank BackgroundImageName falls back to the room name.
            string name = string.IsNullOrWhiteSpace(this.BackgroundImageName) ? this.Name : this.BackgroundImageName;
            // Any existing animations are replaced by one animation, named by the empty string,
            // holding a single background frame.
            Animations.Clear();
            AnimationFrameCollection frames = Animations.Add(string.Empty).Frames;
            frames.Add(name, 1000);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Unload all things that have the TransientLifetime property set to
        /// EntityLifetime.Room.
        /// </summary>
        protected void CleanUpTransientThings()
        {
            // Unparent removes from Inventory, so the loop runs over a copy; walking the live list
            // would skip items.
            Thing[] things = this.Inventory.ToArray();
            for (int i = 0; i < things.Length; i++)
            {
                if ((things[i].IsTransient) && (things[i].TransientLifetime == EntityLifetime.Room))
                {
                    things[i].Unparent();
                }
            }
        }

        /// <summary>
        /// Draws all things associated to a layer.
        /// </summary>
        /// <param name="gameTime">
        /// A GameTime instance that contains the game time.
        /// </param>
        protected void DrawThings(GameTime gameTime, Layer layer)
        {
            // Things on the same layer draw in Inventory order. Layers are compared by reference,
            // so both sides must hold the same registered instance.
            for (int i = 0; i < this.Inventory.Count; i++)
            {
                if (this.Inventory[i].Layer == layer)
                {
                    this.Inventory[i].Draw(gameTime);
                }
            }
        }

        /// <summary>
        /// Called when the room captures and image of itself and its things for
        /// saving.
        /// </summary>
        protected virtual void OnCaptureScreenshot()
        {
        }

        /// <summary>
        /// Called when the content of the Entity must be loaded.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // The camera is reset before anything loads. It is configured only at the end, once
            // the room size is known.
            GameSession.Current.RoomCamera.Reset();

            ContentLibrary = new ContentLibrary();
            // A blank AtlasPath leaves the room with no atlas.
            Atlas = string.IsNullOrWhiteSpace(AtlasPath) ? null : ContentLibrary.LoadAtlas(Name, AtlasPath, false);
            // Setup runs after the atlas is assigned and before the things load.
            Setup();

            for (int i = 0; i < Inventory.Count; i++)
            {
                LoadThing(Inventory[i]);
            }

            // A zero Width or Height falls back to the viewport base size. For example, Width 0
            // with a base width of 320 gives a camera 320 wide.
            int width = (Width == 0) ? TinyGame.Instance.ViewportAdapter.BaseWidth : Width;
            int height = (Height == 0) ? TinyGame.Instance.ViewportAdapter.BaseHeight : Height;
            // The target is cleared before Setup, so the camera starts at StartingCameraPosition
            // without following any thing.
            GameSession.Current.RoomCamera.Target = null;
            GameSession.Current.RoomCamera.Setup(width, height, StartingCameraPosition);
        }

        /// <summary>
        /// Called when a Thing has been added to the Entity.
        /// </summary>
        /// <param name="thing">
        /// A Thing instance that has been added.
        /// </param>
        protected override void OnThingAdded(Thing thing)
        {
            if (thing == null)
            {
                throw new ArgumentNullException("thing");
            }

            // if the room is currently initializing, don't load the content of the thing because
            // this will be done in the OnLoadContent method when it will be its turn to be loaded.

            if ((GameSession.Current.State == GameSessionState.Initializing) || (!IsCurrentRoom))
            {
                return;
            }

            // Things added to the current room after initialization load at once. Invalidate is
            // requested only when the room itself is fully loaded.
            LoadThing(thing);

            if (LoadState == LoadState.Loaded)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Called when a Thing has been removed to the Entity.
        /// </summary>
        /// <param name="thing">
        /// A Thing instance that has been removed.
        /// </param>
        protected override void OnThingRemoved(Thing thing)
        {
            if (thing == null)
            {
                throw new ArgumentNullException("thing");
            }

            // if the room is currently initializing, don't unload the content of the thing because
            // this will normally not have been loaded.

            if ((GameSession.Current.State == GameSessionState.Initializing) || (!IsCurrentRoom))
            {
                return;
            }

            // Only the current room unloads removed things, since only its things have loaded
            // content.
            thing.UnloadContent();
        }

        /// <summary>
        /// Called when the content of the Entity must be unloaded.
        /// </summary>
        protected override void OnUnloadContent()
        {
            // The camera position is saved into the persistent StartingCameraPosition before
            // unloading, so re-entering or resuming a save starts from the same view.
            StartingCameraPosition = GameSession.Current.RoomCamera.Position;

            // The loop runs over a copy of Inventory.
            Thing[] things = Inventory.ToArray();
            for (int i = 0; i < things.Length; i++)
            {
                things[i]?.UnloadContent();
            }

            // Content is unloaded first, then room-lifetime transients are detached.
            CleanUpTransientThings();

            // The library is disposed only after every thing is unloaded. Setting it to null makes
            // OnLoadContent create a new one.
            ContentLibrary.Dispose();
            ContentLibrary = null;
            Atlas = null;

            base.OnUnloadContent();
        }

        /// <summary>
        /// Called when the time has come to update the current state of the Entity.
        /// </summary>
        /// <param name="gameTime">
        /// A GameTime instance that contains the game time.
        /// </param>
        protected override void OnUpdate(GameTime gameTime)
        {
            // Rooms other than the current one skip updating, and so do their things.
            if (!IsCurrentRoom)
            {
                return;
            }

            base.OnUpdate(gameTime);

            for (int i = 0; i < Inventory.Count; i++)
            {
                Inventory[i].Update(gameTime);
            }
        }

        #endregion

        #region Internal Methods

        internal void AddRoute(Route route)
        {
            if (route == null)
            {
                throw new ArgumentNullException("route");
            }

            // Duplicate names throw. The check goes through GetRoute, so names are compared
            // case-sensitively.
            if (GetRoute(route.Name) != null)
            {
                throw new InvalidOperationException("Routes must have unique names.");
            }

            routes.Add(route);
        }

        #endregion
    }
}
