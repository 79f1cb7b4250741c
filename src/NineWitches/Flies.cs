/*
 * Draws a small swarm of fly sprites wandering inside a box around the thing's position, and plays
 * a fly buzz every 6 to 15 seconds. The swarm is built on the first content load. Each fly then
 * picks a new random target whenever its x tween ends. Moving the thing sends every fly on a
 * slower tween toward a fresh point in the new box. Update drives both the flies and the sound
 * countdown; Draw only renders them.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	[TinyEntity]
	public sealed class Flies : Thing25D
	{
		public Flies(string name) : base(name) { }

		private Vector2 GetRandomFlyPosition()
		{
			// The box spans Radius on each side: with the default radius (10, 5) at (100, 200), x
			// lands in 90..110 and y in 195..205.
			float x1 = PositionX - Radius.X;
			float x2 = PositionX + Radius.X;
			float x = GameHelper.RandomNext(x1, x2);
			float y1 = PositionY - Radius.Y;
			float y2 = PositionY + Radius.Y;
			float y = GameHelper.RandomNext(y1, y2);
			return new Vector2(x, y);
		}

		private void ResetSoundCooldown()
		{
			soundCooldown = GameHelper.RandomNext(6000, 15000);
		}

		#region Fly

		private sealed class Fly : GameObject
		{
			internal Fly(Flies flies)
			{
				this.flies = flies;
				sprite = new AnimatedSprite { Atlas = NWGame.EnvironmentAtlas, Scale = new Vector2(0.5f) };
				sprite.Animations.Add(string.Empty).Frames.AddSequence("Fly", 33, 1, 2, "00");
			}

			private readonly Flies flies;
			private readonly AnimatedSprite sprite;
			private readonly FloatTween xTween = new FloatTween();
			private readonly FloatTween yTween = new FloatTween();

			/// <summary>
			/// Durations scale with distance at 50 to 100 ms per pixel, with a floor of 10 pixels.
			/// A 4-pixel hop counts as 10 and takes 500 to 1000 ms; a 40-pixel hop takes 2000 to
			/// 4000 ms.
			/// </summary>
			private static int GetTweenDuration(int distance)
			{
				if (distance < 10)
					distance = 10;

				return GameHelper.RandomNext(50 * distance, 100 * distance);
			}

			private void RandomFly()
			{
				var destination = flies.GetRandomFlyPosition();
				var distanceVector = sprite.Position - destination;
				// X and Y get independent durations, so a fly curves rather than moving in a
				// straight line. Only the x tween decides when the next target is picked, which
				// may cut off a y tween still in flight.
				xTween.Start(TweenStyle.QuadraticEaseInOut, sprite.PositionX, destination.X, GetTweenDuration((int)Math.Abs(distanceVector.X)));
				yTween.Start(TweenStyle.QuadraticEaseInOut, sprite.PositionY, destination.Y, GetTweenDuration((int)Math.Abs(distanceVector.Y)));
			}
			protected override void OnDraw(GameTime gameTime)
			{
				// While a reroute tween owns the sprite position, the wander values must not
				// overwrite it.
				if (sprite.Tweens.PositionTween == null)
				{
					sprite.PositionX = xTween.CurrentValue;
					sprite.PositionY = yTween.CurrentValue;
				}
				sprite.Draw(gameTime);
			}

			protected override void OnUpdate(GameTime gameTime)
			{
				sprite.Update(gameTime);
				if (sprite.Tweens.PositionTween != null)
					return;

				if (!xTween.IsRunning)
				{
					RandomFly();
					return;
				}
				xTween.Update(gameTime);
				yTween.Update(gameTime);
			}

			internal void Reroute(Vector2 destination)
			{
				xTween.Stop();
				yTween.Stop();
				// Both wander tweens are stopped first. Once the position tween is gone, OnUpdate
				// finds xTween idle and starts a fresh wander from wherever the reroute left the
				// fly.
				sprite.Tweens.PositionTween = Vector2Tween.StartNew(TweenStyle.QuadraticEaseInOut, sprite.Position, destination, GameHelper.RandomNext(1000, 5000));
			}

			internal void Start(Vector2 startingPosition)
			{
				xTween.Stop();
				yTween.Stop();
				sprite.Position = startingPosition;
				RandomFly();
			}
		}

		#endregion

		protected override void OnDraw(GameTime gameTime)
		{
			base.OnDraw(gameTime);
			for (int i = 0; i < flies.Count; i++)
			{
				flies[i].Draw(gameTime);
			}
		}

		protected override void OnLoadContent()
		{
			base.OnLoadContent();
			ResetSoundCooldown();
			// The list is not cleared on unload, so a reload keeps the existing swarm and a later
			// Amount change has no effect on it.
			if (flies.Count != 0)
				return;
			for (int i = 0; i < Amount; i++)
			{
				var fly = new Fly(this);
				flies.Add(fly);
				fly.Start(GetRandomFlyPosition());
			}
		}

		protected override void OnPositionChanged()
		{
			base.OnPositionChanged();
			// Rerouting is skipped while the thing is outside a room or its location is not fully
			// loaded.
			if (!IsInRoom || Location.LoadState != LoadState.Loaded)
				return;

			for (int i = 0; i < flies.Count; i++)
			{
				flies[i].Reroute(GetRandomFlyPosition());
			}
		}

		protected override void OnUnloadContent()
		{
			base.OnUnloadContent();
			if (soundInstance != null)
			{
				if (!soundInstance.IsDisposed)
					soundInstance.Stop();
				soundInstance = null;
			}
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);
			for (int i = 0; i < flies.Count; i++)
			{
				flies[i].Update(gameTime);
			}
			if (soundCooldown >= 0)
			{
				soundCooldown -= gameTime.ElapsedGameTime.Milliseconds;
				if (soundCooldown < 0)
				{
					var cue = SoundHelper.GetSoundCue(SoundCueName.Flies);
					soundInstance = cue.PopInstance();
					if (soundInstance != null)
					{
						soundInstance.Volume = SoundVolume;
						PlaySound(soundInstance);
					}
					ResetSoundCooldown();
				}
			}
		}

		private readonly List<Fly> flies = new List<Fly>();
		private int soundCooldown;
		private SoundCueInstance soundInstance;
		private int amount = 1;
		private Vector2 radius = new Vector2(10f, 5f);

		[TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
		public int Amount
		{
			get => amount;
			set
			{
				if (value != amount)
				{
					if (value < 0)
						throw new ArgumentOutOfRangeException(nameof(value), "Value must be greater than zero.");
					amount = value;
				}
			}
		}

		public override bool CanDraw => Radius.X > 0 && Radius.Y > 0 && base.CanDraw;

		[TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
		public Vector2 Radius
		{
			get => radius;
			set
			{
				if (value != radius)
				{
					if (value.X == 0 || value.Y == 0)
						throw new ArgumentOutOfRangeException(nameof(value), "Vector components must be greater than zero.");
					radius = value;
				}
			}
		}

		[TinyProperty(SylaTo.Scripting.CodingContext.Any)]
		public float SoundVolume { get; set; }
	}
}
