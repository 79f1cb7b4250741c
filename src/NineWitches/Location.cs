#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.Effects;
using NineWitches.Environment;
using NineWitches.Locations;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

#endregion

namespace NineWitches
{
	[TinyEntity]
	public class Location : Room
	{
		#region Constructors

		public Location(string name) : base(name)
		{
			AtlasPath = Path.Combine("Atlases", Name);
		}

		#endregion Constructors

		#region Internal

		/// <summary>
		/// Updates the specified area provider list.
		/// </summary>
		private void CacheAreaProviders<T>(List<IAreaProvider<T>> list) where T : Area
		{
			list.Clear();
			for (int i = 0; i < Inventory.Count; i++)
			{
				IAreaProvider<T> provider = Inventory[i] as IAreaProvider<T>;
				if (provider != null)
				{
					list.Add(provider);
				}
			}
		}

		private static bool CanDrawAstralPlaneEffects
		{
			get { return NWGame.Session.AstralPlane.IsVisible; }
		}

		/// <summary>
		/// Draws the common gameplay area.
		/// </summary>
		private void DrawGameplayArea(GameTime gameTime)
		{
			// Near sky, if it exists...
			SpriteBatchHelper.Begin(
				SpriteBatchCamera.Room,
				SamplerState.PointClamp);

			// Sky goes in its own batch before the surface, so the water drawn by DrawSurface lies
			// above it.
			DrawSky(gameTime);

			SpriteBatchHelper.End();

			// Land, water...
			DrawSurface(gameTime);


			// Landscape
			SpriteBatchHelper.Begin(
				SpriteBatchCamera.Room,
				SamplerState.PointClamp);

			DrawThings(gameTime, NWSession.LandscapeLayer);

			// Room image...
			base.OnDraw(gameTime);

			// Water animations
			NWGame.Session.Environment.Water.RenderMode = NineWitches.Environment.WaterRenderMode.Foam;
			NWGame.Session.Environment.Water.Draw(gameTime);

			// Things parented to the scenery, if any...
			DrawThings(gameTime, NWSession.BackgroundMergedLayer);

			NWGame.Session.BloodStains.Draw(gameTime);

			DrawWeatherSurfaceEffects(gameTime);


			// Shadows follow the background merged things and weather surface effects, so they lie
			// over the ground but under the thing piles.
			DrawShadows(gameTime);

			DrawMarkerSpots(gameTime);

			SpriteBatchHelper.End();


			// Background Thing pile
			SpriteBatchHelper.Begin(
				SpriteBatchCamera.Room,
				SamplerState.PointClamp,
				BlendState.AlphaBlend);

			DrawThings(gameTime, NWSession.BackgroundThingsLayer);


			NWGame.Session.Environment.HellLightningBolt.Draw(gameTime);
			NWGame.Session.Environment.HereafterLight.Draw(gameTime);


			SpriteBatchHelper.End();

			// Foreground Things
			SpriteBatchHelper.Begin(
				SpriteBatchCamera.Room,
				SamplerState.PointClamp);

			DrawThings(gameTime, NWSession.ForegroundLayer);
			DrawThings(gameTime, NWSession.OverForegroundLayer);
			DrawThings(gameTime, NWSession.OverlayLayer);

			if( !HideEnvironmentParticles )
			{
				EnvironmentParticles.Draw(gameTime);
			}

			SpriteBatchHelper.End();

			NWGame.Session.Environment.ScreenEffects.Draw(gameTime);

			// The astral atmosphere goes to the screenshot targets while capturing, so the
			// captured image matches the screen.
			if( CanDrawAstralPlaneEffects )
			{
				NWGame.Session.AstralPlane.DrawAtmosphere(
					IsCapturingScreenshot ? screenshotTargets : TinyGame.Instance.RenderTargets );
			}

			SpriteBatchHelper.Begin(
				SpriteBatchCamera.UI,
				SamplerState.PointClamp );

			DrawWeatherEffect( gameTime );
			NWGame.Session.Frame.Draw(gameTime);

			SpriteBatchHelper.End();
		}

		private void DrawGameplaySurface(GameTime gameTime)
		{
			OnDrawGameplayArea(gameTime);

			DrawGameplayArea(gameTime);

			OnDrawGameplayAreaCompleted(gameTime);

			// Plane deformation runs after the whole gameplay area, including the UI batch with
			// weather effects and frame.
			if( CanDrawAstralPlaneEffects )
			{
				Environment.AstralPlane.DrawPlaneDeformation(
					IsCapturingScreenshot ? screenshotTargets : TinyGame.Instance.RenderTargets );
			}
		}

		/// <summary>
		/// Draws the shadow of things and creatures that are projected into the ground.
		/// </summary>
		private void DrawShadows(GameTime gameTime)
		{
			for (int i = 0; i < Inventory.Count; i++)
			{
				( Inventory[i] as Thing25D )?.DrawShadow( gameTime );
			}
		}

		private static void DrawMarkerSpots(GameTime gameTime)
		{
			NWGame.Session.Avatar?.DrawTargetMarkers( gameTime );
		}

		/// <summary>
		/// Gets an area for a given position in the room.
		/// </summary>
		private static T GetAreaCore<T>(
			Vector2 position,
			AreaReadOnlyCollection<T> staticAreas,
			List<IAreaProvider<T>> areaProviders,
			T defaultArea) where T : Area
		{
			// Static areas declared on the location win over areas supplied by things; providers
			// are only searched when no static area contains the point.
			T area = staticAreas.Find(position);
			if (area == null)
			{
				// Providers are checked in list order and the first polygon containing the point
				// is returned; null providers, areas or polygons are skipped.
				for (int i = 0; i < areaProviders.Count; i++)
				{
					IAreaProvider<T> provider = areaProviders[i];
					if (provider != null)
					{
						T dynamicArea = provider.Area;
						if (dynamicArea != null)
						{
							Polygon polygon = dynamicArea.Polygon;
							if (polygon != null && polygon.Contains(position))
							{
								return dynamicArea;
							}
						}
					}
				}
			}
			// With no match anywhere, the location's default area is returned, which may itself be
			// null.
			if (area == null)
			{
				area = defaultArea;
			}
			return area;
		}

		/// <summary>
		/// Adds rats, ravens and worms to the current location.
		/// </summary>
		private void PrepareEnvironment()
		{
			// Force release of all global environment particle
			// as this may happen not only during scene transitions and
			// global objects may be scattered if the user has exitted
			// to main menu.
			Thing.UnparentAll( NWGame.Session.Environment.Rats );
			// The shared pests are released first because they may still be parented to another
			// room, for instance after leaving to the main menu.
			Thing.UnparentAll( NWGame.Session.Environment.Ravens );
			Thing.UnparentAll( NWGame.Session.Environment.Worms );

			// Pests need a walk area to pick positions from, and maps never get any.
			if( WalkArea != null && !IsMap )
			{
				if( AllowWorms && NWGame.Session.GameplayOptions.HasFlag( GameplayOptions.Worms ) )
				{
					// Worm count scales with room width: an outdoor location 640 wide gives 640 *
					// 10 / 320 = 20 worms, an indoor one gives 640 * 2 / 320 = 4, capped at 25.
					int maxFactor = ( this is OutdoorLocation ) ? 10 : 2;
					int wormCount = Width * maxFactor / 320;
					wormCount = Math.Min( wormCount, 25 );
					for ( int i = 0; i < wormCount; i++ )
					{
						// Worms are taken from the shared pool by index, so the pool must hold at
						// least as many worms as the cap of 25 allows.
						Worm worm = NWGame.Session.Environment.Worms[i];
						Inventory.Add( worm );
						// The worm is added before it is positioned, so the walk area sees it as
						// part of this location when picking a point.
						worm.Position = WalkArea.RandomWalkablePoint( worm );

					}
				}

				// The random count is clamped to the pool size so indexing into the shared ravens
				// never runs past the end.
				int currentRavens = Math.Min( RavenCount.Random(), NWGame.Session.Environment.Ravens.Count );
				for ( int i = 0; i < currentRavens; i++ )
				{
					Raven raven = NWGame.Session.Environment.Ravens[i];
					Inventory.Add( raven );
					raven.Position = WalkArea.RandomWalkablePoint( raven );
				}

				int currentRats = Math.Min( RatCount.Random(), NWGame.Session.Environment.Rats.Count );
				for ( int i = 0; i < currentRats; i++ )
				{
					Rat rat = NWGame.Session.Environment.Rats[i];
					Inventory.Add( rat );
					rat.Position = WalkArea.RandomWalkablePoint( rat );
				}
			}
		}

		/// <summary>
		/// Raises an exception if the name of an area already exists in the current location.
		/// </summary>
		private void RaiseDuplicatedAreaNameException(string name)
		{
			throw new InvalidOperationException(
				String.Concat("An area named ", name, " already exists in location ", Name, ".") );
		}

		private void TestTriggerAreas()
		{
			// No trigger is tested while a script is being awaited, so an awaiting trigger blocks
			// every other trigger until its script ends.
			if( !NWGame.Session.IsAwaiting && TriggerAreas.Count > 0 && NWGame.Session.Avatar != null )
			{
				for( int i = 0; i < TriggerAreas.Count; i++ )
				{
					TriggerAreas[i].Test( NWGame.Session.Avatar.Position );
					// Testing stops at the first awaiting trigger that started a script, leaving
					// later triggers for a later update.
					if( TriggerAreas[i].Await && NWGame.Session.IsAwaiting )
					{
						break;
					}
				}
			}
		}

		#endregion Internal

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether worms can appear
		/// in the current location.
		/// </summary>
		[TinyProperty]
		public bool AllowWorms { get; set; }

		/// <summary>
		/// Gets a list of <see cref="WalkArea"/> that can be walked in astral plane.
		/// </summary>
		public WalkArea AstralWalkArea { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether the
		/// pillarbox is allowed to be displayed.
		/// </summary>
		[TinyProperty( CodingContext.RoomDeclaration )]
		public bool AllowPillarbox { get; set; } = true;

		/// <summary>
		/// Gets a list of <see cref="LightArea"/> attached to the scene.
		/// </summary>
		public AreaReadOnlyCollection<LightArea> LightAreas { get; private set; } = new AreaReadOnlyCollection<LightArea>(new LightArea[0]);

		/// <summary>
		/// Gets the current spot light color.
		/// </summary>
		[TinyProperty( CodingContext.RoomDeclaration )]
		public Color LightColor { get; set; } = Color.Transparent;

		/// <summary>
		/// Gets or sets the speed factor of the current location.
		/// </summary>
		[TinyProperty( CodingContext.RoomDeclaration )]
		public float SpeedFactor { get; set; } = 1f;

		/// <summary>
		/// Gets a list of <see cref="TerrainArea"/> attached to the scene.
		/// </summary>
		public AreaReadOnlyCollection<TerrainArea> TerrainAreas { get; private set; } = new AreaReadOnlyCollection<TerrainArea>(new TerrainArea[0]);

		/// <summary>
		/// Gets a list of <see cref="TriggerArea"/> attached to the scene.
		/// </summary>
		public AreaReadOnlyCollection<TriggerArea> TriggerAreas { get; private set; } = new AreaReadOnlyCollection<TriggerArea>(new TriggerArea[0]);

		/// <summary>
		/// Gets a list of <see cref="WalkArea"/>attached to the scene.
		/// </summary>
		public AreaReadOnlyCollection<WalkArea> WalkAreas { get; private set; } = new AreaReadOnlyCollection<WalkArea>(new WalkArea[0]);

		/// <summary>
		/// Gets a list of <see cref="Area"/> that are currently in view and defining spots with variated weather.
		/// </summary>
		public AreaReadOnlyCollection<Area> WeatherAreas { get; private set; } = new AreaReadOnlyCollection<Area>(new Area[0]);

		/// <summary>
		/// Gets or sets the number of rats that are allowed to appear at the current
		/// location, according to the pests level.
		/// </summary>
		[TinyProperty]
		public Int32Range RatCount { get; set; }

		/// <summary>
		/// Gets or sets the number of ravens that are allowed to appear at the current
		/// location, according to the pests level.
		/// </summary>
		[TinyProperty]
		public Int32Range RavenCount { get; set; }

		public override RenderTarget2D Screenshot
		{
			get
			{
				return screenshotTargets?.CurrentTarget;
			}
		}

		

		/// <summary>
		/// Declares a new light area for this location.
		/// </summary>
		/// <param name="name">The name of the area.</param>
		/// <param name="direction">Indicates where the light source is located.</param>
		/// <param name="color">The color provided by the light source.</param>
		/// <param name="vertices">Vertices of the polygon that represents the barrier area.</param>
		/// <returns>The <see cref="LightArea"/> object that represent the new area.</returns>
		public LightArea DeclareLightArea(
			string name,
			LightDirection direction,
			Color color,
			params Vector2[] vertices)
		{
			// Each Declare method rebuilds the read-only collection with the new area appended, so
			// references held to the previous collection never change.
			if (LightAreas.Contains(name))
			{
				RaiseDuplicatedAreaNameException(name);
			}

			List<LightArea> temp = new List<LightArea>(LightAreas);

			LightArea area = new LightArea(name, direction, color, vertices); ;
			temp.Add(area);

			LightAreas = new AreaReadOnlyCollection<LightArea>(temp);


			return area;
		}

		/// <summary>
		/// Declares a new terrain area for this location.
		/// </summary>
		/// <param name="name">The name of the area.</param>
		/// <param name="terrainKind">A value that indicates the type surface.</param>
		/// <param name="moveSpeedFactor">The walk speed factor attributed to the terrain.</param>
		/// <param name="vertices">Vertices of the polygon that represents the barrier area.</param>
		/// <returns>The <see cref="Area"/> object that represent the new area.</returns>
		public TerrainArea DeclareTerrainArea(
			string name,
			TerrainKind terrainKind,
			float moveSpeedFactor,
			params Vector2[] vertices)
		{
			if (TerrainAreas.Contains(name))
			{
				RaiseDuplicatedAreaNameException(name);
			}

			List<TerrainArea> temp = new List<TerrainArea>(TerrainAreas);

			TerrainArea area = new TerrainArea(name, terrainKind, moveSpeedFactor, vertices); ;
			temp.Add(area);

			TerrainAreas = new AreaReadOnlyCollection<TerrainArea>(temp);


			return area;
		}

		/// <summary>
		/// Declares a new trigger for this location.
		/// </summary>
		/// <param name="name">The name of the area.</param>
		/// <param name="plane">A value indicating in which plane the are is being tested to trigger.</param>
		/// <param name="routine">Indicates the routine that should be executed when the area is triggered.</param>
		/// <param name="await">A value indicating whether to wait the script to finish running before testing all other trigger areas.</param>
		/// <param name="vertices">Vertices of the polygon that triggers the script.</param>
		/// <returns>The <see cref="Area"/> object that represent the new area.</returns>
		public TriggerArea DeclareTrigger(
			string name,
			Plane plane,
			Script routine,
			bool await,
			params Vector2[] vertices)
		{
			if (TriggerAreas.Contains(name))
			{
				RaiseDuplicatedAreaNameException(name);
			}

			List<TriggerArea> temp = new List<TriggerArea>(TriggerAreas);

			TriggerArea area = new TriggerArea(name, plane, routine, await, vertices);
			temp.Add(area);

			TriggerAreas = new AreaReadOnlyCollection<TriggerArea>(temp);


			return area;
		}

		/// <summary>
		/// Declares a new walk area for this location.
		/// </summary>
		/// <param name="name">The name of the area.</param>
		/// <param name="plane">A value indicating in which plane the visitor can walk.</param>
		/// <param name="vertices">Vertices of the polygon that represents the barrier area.</param>
		/// <returns>The <see cref="WalkArea"/> object that represent the new area.</returns>
		public WalkArea DeclareWalkArea(string name, Plane plane, params Vector2[] vertices)
		{
			if (WalkAreas.Contains(name))
			{
				RaiseDuplicatedAreaNameException(name);
			}

			List<WalkArea> temp = new List<WalkArea>(WalkAreas);

			WalkArea area = new WalkArea(name, this, plane, vertices);
			temp.Add(area);

			WalkAreas = new AreaReadOnlyCollection<WalkArea>(temp);

			// in case this is the first entry, make it the default
			if (WalkAreas.Count == 1)
			{
				WalkArea = WalkAreas[0];
			}

			// With several astral walk areas, the last one declared is kept.
			if (plane == Plane.Astral)
			{
				AstralWalkArea = area;
			}

			return area;
		}

		/// <summary>
		/// Declares a new weather area for this location.
		/// </summary>
		/// <param name="name">The name of the area.</param>
		/// <param name="vertices">Vertices of the polygon that represents the barrier area.</param>
		/// <returns>The <see cref="Area"/> object that represent the new area.</returns>
		public Area DeclareWeatherArea(string name, params Vector2[] vertices)
		{
			if (WeatherAreas.Contains(name))
			{
				RaiseDuplicatedAreaNameException(name);
			}

			List<Area> temp = new List<Area>(WeatherAreas);

			Area area = new Area(name, vertices); ;
			temp.Add(area);

			WeatherAreas = new AreaReadOnlyCollection<Area>(temp);


			return area;
		}



		/// <summary>
		/// Generates a noise for one second, a state that may disturb pests.
		/// </summary>
		public static void EmmitNoise()
		{
			EmmitNoise(1000);
		}

		/// <summary>
		/// Generates a noise over a time, a state that may disturb pests.
		/// </summary>
		public static void EmmitNoise(int duration)
		{
			// Noise is shared by all locations because the interval is static; a new call replaces
			// the remaining time instead of adding to it.
			noiseInterval = duration;
		}

		/// <summary>
		/// Gets or sets the value indicating the particle effect that should
		/// be generated in the current environment.
		/// </summary>
		[TinyProperty]
		public EnvironmentParticleKind EnvironmentParticleKind { get; set; }

		/// <summary>
		/// Returns an area for a given position in the room.
		/// </summary>
		public LightArea FindLightArea(Vector2 position)
		{
			return GetAreaCore(position, LightAreas, lightAreaProviders, LightArea);
		}

		/// <summary>
		/// Returns an area for a given position in the room.
		/// </summary>
		public TerrainArea FindTerrainArea(Vector2 position)
		{
			return GetAreaCore(position, TerrainAreas, terrainAreaProviders, TerrainArea);
		}

		/// <summary>
		/// Gets or sets the rectangle point at which <see cref="Foam"/> is pivoted.
		/// </summary>
		[TinyProperty( CodingContext.RoomDeclaration )]
		public RectanglePoint FoamPivotOrigin { get; set; }

		/// <summary>
		/// Gets or sets the position of <see cref="Foam"/> in the current location.
		/// </summary>
		[TinyProperty( CodingContext.RoomDeclaration )]
		public Vector2 FoamPosition { get; set; }

		/// <summary>
		/// Gets or sets the value indicating the size of the frame to be
		/// used in the current location.
		/// </summary>
		[TinyProperty( CodingContext.RoomDeclaration )]
		public FrameSize FrameSize { get; set; }

		/// <summary>
		/// Gets a <see cref="Connection"/> that points to a specified <see cref="Location"/>,
		/// if there is any.
		/// </summary>
		public Connection GetConnection( Location targetLocation )
		{
			if (targetLocation == null)
			{
				throw new ArgumentNullException( "targetLocation" );
			}
			for( int i = 0; i < Inventory.Count; i++ )
			{
				Connection connection = Inventory[i] as Connection;
				if( connection != null && connection.NextLocation == targetLocation )
				{
					return connection;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets a value indicating whether the current location
		/// has a valid walk area.
		/// </summary>
		public bool HasWalkArea
		{
			get
			{
				return WalkArea != null && !WalkArea.IsEmpty;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the
		/// <see cref="EnvironmentParticleKind"/> can be displayed.
		/// </summary>
		[TinyProperty]
		public bool HideEnvironmentParticles { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether <see cref="LightAreas"/> can be used
		/// for spot lighting effects
		/// </summary>
		[TinyProperty]
		public bool IgnoreLightAreas { get; set; }

		/// <summary>
		/// Gets or sets a value whether the current location
		/// should be illuminated.
		/// </summary>
		[PersistentProperty]
		[TinyProperty]
		public bool IsDark { get; set; }

		/// <summary>
		/// Gets an value indicating whether this instance describes a map.
		/// </summary>
		[TinyProperty]
		public virtual bool IsMap
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current room is generating
		/// noise right now.
		/// </summary>
		public static bool IsNoisy
		{
			get
			{
				return noiseInterval > 0;
			}
		}

		/// <summary>
		/// Gets the current spot <see cref="LightArea"/>.
		/// </summary>
		public LightArea LightArea { get; private set; }

		/// <summary>
		/// Plays an ambient sound, creating an instance of the specified <see cref="SoundCue"/>
		/// and remembering to <see cref="SoundCueInstance.Recycle"/> it when the sound is finished.
		/// </summary>
		/// <param name="soundCue">Ambient sound cue.</param>
		public SoundCueInstance PlayAmbientSound(SoundCue soundCue)
		{
			if (soundCue == null)
			{
				throw new ArgumentNullException("soundCue");
			}
			SoundCueInstance instance = soundCue.PopInstance();
			if (instance != null)
			{
				// The sound is placed at a random horizontal position between 0 and the room
				// width, with a vertical coordinate equal to that same random value.
				Thing25D.SetupPositionalSound(new Vector2(
					GameHelper.RandomNext(0, Width)),
					instance);

				instance.Play();
			}
			return instance;
		}

		/// <summary>
		/// Gets the current terrain area <see cref="TerrainArea"/>.
		/// </summary>
		public TerrainArea TerrainArea { get; private set; }

		/// <summary>
		/// Gets or sets the value indicating the type of surface
		/// currently defined in the room scene.
		/// </summary>
		[TinyProperty( CodingContext.RoomDeclaration )]
		public TerrainKind TerrainKind { get; set; }

		/// <summary>
		/// Gets the active <see cref="WalkArea"/>.
		/// </summary>
		public WalkArea WalkArea { get; private set; }

		/// <summary>
		/// Gets or sets the value indicating the kind of water that
		/// should be displayed.
		/// </summary>
		[TinyProperty( CodingContext.RoomDeclaration )]
		public WaterKind WaterKind { get; set; }

		/// <summary>
		/// Gets or sets the rectangle point at which <see cref="Water"/> is pivoted.
		/// </summary>
		[TinyProperty( CodingContext.RoomDeclaration )]
		public RectanglePoint WaterPivotOrigin { get; set; }

		/// <summary>
		/// Gets or sets the position of <see cref="Water"/> in the current location.
		/// </summary>
		[TinyProperty( CodingContext.RoomDeclaration )]
		public Vector2 WaterPosition { get; set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Sets the active walk area.
		/// </summary>
		/// <param name="name">Name of the walk area.</param>
		public void SetWalkArea(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			// An unknown name throws instead of leaving the active walk area unchanged.
			WalkArea = WalkAreas.Find(name) ?? throw new ArgumentException( "The specified walk area does not exist.", "name" );
		}

		/// <summary>
		/// Creates instances of worms from a creature, spawning them in
		/// specified position.
		/// </summary>
		/// <param name="position">The position at which the worms are spawned.</param>
		/// <param name="amount">The amount of worms to be inserted in the environment.</param>
		public void SpawnWormsFromCreature(Vector2 position, int amount)
		{
			for (int i = 0; i < amount; i++)
			{
				// Stops early when the pool has no free worm, so fewer than amount worms may
				// appear.
				var worm = NWGame.Session.Environment.GetUnusedWorm();
				if (worm == null)
				{
					break;
				}
				worm.IsLeavingHost = true;
				// Each worm spawns at a random point around the creature, using a spread of 5.
				worm.Position = GameHelper.Random(position, 5);
				Inventory.Add(worm);
			}
		}
		#endregion

		#region Virtual


		/// <summary>
		/// Draws the HUD.
		/// </summary>
		protected virtual void DrawHUD(GameTime gameTime)
		{
			if ( !NWGame.Session.IsGameOver )
			{
				NWGame.Session.HUD.Draw( gameTime );
			}
		}

		/// <summary>
		/// Draws the near sky, if any, of the room.
		/// </summary>
		protected virtual void DrawSky(GameTime gameTime)
		{
		}

		/// <summary>
		/// Draws the surface, it can be water, or anything else.
		/// </summary>
		protected virtual void DrawSurface(GameTime gameTime)
		{
			NWGame.Session.Environment.Water.RenderMode = NineWitches.Environment.WaterRenderMode.Water;
			NWGame.Session.Environment.Water.Draw(gameTime);
		}

		/// <summary>
		/// Draws weather effects.
		/// </summary>
		protected virtual void DrawWeatherEffect(GameTime gameTime)
		{
		}

		/// <summary>
		/// Draws weather effects that affect any object in the scene.
		/// </summary>
		protected virtual void DrawWeatherSurfaceEffects(GameTime gameTime)
		{
		}

		protected override void OnCaptureScreenshot()
		{
			// The render target chain is created on first capture and then reused by every
			// location, since the field is static.
			if (screenshotTargets == null)
			{
				screenshotTargets = TinyGame.Instance.CreateRenderTargetChain();
			}
			GraphicsDevice device = NWGame.Instance.GraphicsDevice;
			// Swapping first makes the capture draw into a fresh target, leaving the previous one
			// as Screenshot until this one completes.
			screenshotTargets.Swap();
			DrawGameplaySurface(new GameTime());
			// Drawing is sent back to the game's own targets, otherwise the next frame would also
			// go into the screenshot.
			device.SetRenderTarget(TinyGame.Instance.RenderTargets.CurrentTarget);
		}

		/// <summary>
		/// Draws the specified room surface. Drawing on screenshot targets,
		/// when <see cref="IsCapturingScreenshot"/> is <c>true</c>.
		/// </summary>
		protected override void OnDraw(GameTime gameTime)
		{
			DrawGameplaySurface( gameTime );

			// Pillarbox, if allowed in this screen...
			if( NWGame.Session.GameplayOptions.HasFlag( GameplayOptions.Pillarbox ) && AllowPillarbox )
			{
				NWGame.Session.HUD.Pillarbox.Draw( gameTime );
			}

			// HUD...
			DrawHUD( gameTime );


			// Flashback
			if( NWGame.Session.Environment.FlashbackEffect.IsRunning )
			{
				NWGame.Session.Environment.FlashbackEffect.Draw( gameTime );
			}
		}

		/// <summary>
		/// Executes custom drawing code before the gameplay area is drawn.
		/// </summary>
		protected virtual void OnDrawGameplayArea( GameTime gameTime )
		{
		}

		/// <summary>
		/// Executes custom drawing code after the main part of gameplay area is completed.
		/// </summary>
		protected virtual void OnDrawGameplayAreaCompleted( GameTime gameTime )
		{
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			NWGame.Session.HUD.NoiseMessage.Hide();

			if( NWGame.Session.IsFirstRoom && NWGame.Session.Avatar != null )
			{
				StartingCameraPosition = NWGame.Session.Avatar.Position;
			}
			NWGame.Session.Frame.Size = FrameSize;
		}

		protected override void OnInvalidate()
		{
			Inventory.Sort( depthComparer );
		}

		protected override void OnLoadContent()
		{
			base.OnLoadContent();

			PrepareEnvironment();

			// Without declared light or terrain areas, a location-wide default with no polygon is
			// built from LightColor or TerrainKind.
			if (LightArea == null && LightColor != Color.Transparent)
			{
				LightArea = new LightArea(String.Empty, LightDirection.Center, LightColor, (Vector2[])null);
			}

			if (TerrainArea == null && TerrainKind != TerrainKind.None)
			{
				TerrainArea = new TerrainArea(String.Empty, TerrainKind, 1, null);
			}

			NWGame.Session.Environment.Water.Kind = WaterKind;
			NWGame.Session.Environment.Water.Foam.Image = Atlas?.GetImage("Foam");
			NWGame.Session.Environment.Water.Water.Image = Atlas?.GetImage("Water");
			NWGame.Session.Environment.Water.Water.Position = WaterPosition;
			NWGame.Session.Environment.Water.Water.PivotOrigin = WaterPivotOrigin;
			NWGame.Session.Environment.Water.Foam.Position = FoamPosition;
			NWGame.Session.Environment.Water.Foam.PivotOrigin = FoamPivotOrigin;

			// Noise left over from the previous location is cleared on load.
			noiseInterval = 0;

			EnvironmentParticles.ParticleKind = EnvironmentParticleKind;

			NWGame.Session.AstralPlane.Invalidate();

			// Provider lists are static and rebuilt from this location's inventory; OnThingAdded
			// and OnThingRemoved keep them in step afterwards.
			CacheAreaProviders(lightAreaProviders);
			CacheAreaProviders(terrainAreaProviders);
		}

		protected override void OnThingAdded( Thing thing )
		{
			base.OnThingAdded( thing );

			// Only the current room touches the shared provider lists and astral plane, since
			// other rooms' lists are not loaded.
			if( IsCurrentRoom )
			{
				NWGame.Session.AstralPlane.Invalidate();

				// A thing that provides light areas is never also recorded as a terrain provider,
				// here or on removal.
				IAreaProvider<LightArea> lightAreaProvider = thing as IAreaProvider<LightArea>;
				if( lightAreaProvider != null )
				{
					lightAreaProviders.Add( lightAreaProvider );
				}
				else
				{
					IAreaProvider<TerrainArea> terrainAreaProvider = thing as IAreaProvider<TerrainArea>;
					if( terrainAreaProvider != null )
					{
						terrainAreaProviders.Add( terrainAreaProvider );
					}
				}
			}
		}

		protected override void OnThingRemoved( Thing thing )
		{
			base.OnThingRemoved( thing );

			if( IsCurrentRoom )
			{
				NWGame.Session.AstralPlane.Invalidate();

				IAreaProvider<LightArea> lightAreaProvider = thing as IAreaProvider<LightArea>;
				if( lightAreaProvider != null )
				{
					lightAreaProviders.Remove( lightAreaProvider );
				}
				else
				{
					IAreaProvider<TerrainArea> terrainAreaProvider = thing as IAreaProvider<TerrainArea>;
					if( terrainAreaProvider != null )
					{
						terrainAreaProviders.Remove( terrainAreaProvider );
					}
				}
			}
		}

		/// <summary>
		/// Updates the location, inclusive all walkable areas.
		/// </summary>
		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			// The inventory is sorted by depth each update, before drawing, so things are drawn
			// back to front.
			Invalidate();

			NWGame.Session.Environment.Update(gameTime);
			EnvironmentParticles.Update(gameTime);

			if (noiseInterval > 0)
			{
				// The interval may drop below zero; IsNoisy only checks for a positive value.
				noiseInterval -= gameTime.ElapsedGameTime.Milliseconds;
			}

			// Triggers are tested after the environment update, against the avatar's position for
			// this frame.
			TestTriggerAreas();

			for (int i = 0; i < LightAreas.Count; i++)
			{
				LightAreas[i].Update(gameTime);
			}
		}

		#endregion

		#region Static

		/// <summary>
		/// Orders things by depth and breaks ties in a fixed order, so things at the same depth do
		/// not swap draw order between frames.
		/// </summary>
		private class DepthComparer : IComparer<Thing>
		{
			public DepthComparer()
			{
			}

			/// <summary>
			/// Equal depths are ordered by anonymous id for two anonymous things, then
			/// non-damageable before damageable, then by name ignoring case, so the sort order
			/// stays stable.
			/// </summary>
			public int Compare(Thing x, Thing y)
			{
				if (x.Depth == y.Depth)
				{
					if (x.EntityInfo == EntityInfo.Anonymous && y.EntityInfo == EntityInfo.Anonymous)
					{
						return x.AnonymousId.CompareTo(y.AnonymousId);
					}
					if (x is DamageableThing && !(y is DamageableThing))
					{
						return 1;
					}
					if (!(x is DamageableThing) && y is DamageableThing)
					{
						return -1;
					}
					return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
				}
				return x.Depth.CompareTo(y.Depth);
			}
		}

		private static readonly DepthComparer depthComparer = new DepthComparer();

		private static readonly List< IAreaProvider<LightArea> > lightAreaProviders = new List< IAreaProvider<LightArea> >();
		private static readonly List< IAreaProvider<TerrainArea> > terrainAreaProviders = new List< IAreaProvider<TerrainArea> >();

		private static int noiseInterval;

		private static RenderTarget2DChain screenshotTargets;

		#endregion
	}
}
