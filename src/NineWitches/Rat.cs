/*
 * Drives a rat that flees when a living thing on the Earth plane comes within 40 units, and
 * removes itself once it has fled out of view. While the astral plane is visible, it also hops
 * short random distances on a 4 to 7 second cooldown. All of this runs only while the rat is
 * standing still. Loading content resets both the escape flag and the cooldown.
 */
using System;
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	[TinyEntity]
	public sealed class Rat : LivingThing
	{
		private bool hasEscaped;
		private int moveCooldown;

		public Rat(string name) : base(name)
		{
			Atlas = NWGame.CharactersAtlas;
			AllowFastSpeed = true;
			IgnoreObstacles = false;
			IgnoreWalkArea = false;
			IsTerrainSensitive = false;
			UseTerrainSounds = false;
			Speed = 30.0f;
			FastSpeed = 90.0f;
			SpeedTweenDuration = 300;
			ShadowSize = 6;
			GameSession.Current.AnimationData.Load(this);
		}

		/// <summary>
		/// Picks a target in the far part of the room along each axis. For example, with width 320
		/// and x at 200, the right edge is 120 away, so x is drawn from 0 to 100; at x 80 it is
		/// drawn from 200 to 320.
		/// </summary>
		private void Escape()
		{
			hasEscaped = true;
			var xCoord = PositionX;
			var dx = Math.Abs(PositionX - NWGame.Session.Room.Width);
			int x;
			if (xCoord > dx)
			{
				x = (int)GameHelper.RandomNext(0f, PositionX / 2f);
			}
			else
			{
				x = (int)GameHelper.RandomNext(PositionX + dx / 2f, (float)NWGame.Session.Room.Width);
			}
			var yCoord = PositionY;
			var dy = Math.Abs(PositionY - NWGame.Session.Room.Height);
			int y;
			if (yCoord > dy)
			{
				y = (int)GameHelper.RandomNext(0f, PositionY / 2f);
			}
			else
			{
				y = (int)GameHelper.RandomNext(PositionY + dy / 2f, (float)NWGame.Session.Room.Height);
			}

			MoveTo(x, y);
			PlaySoundCue(SoundCueName.Rat);
		}

		private void ResetMoveCooldown()
		{
			moveCooldown = GameHelper.RandomNext(4000, 7000);
		}

		protected override void OnLoadContent()
		{
			base.OnLoadContent();
			hasEscaped = false;
			ResetMoveCooldown();
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			if (!IsMoving)
			{
				// If we're done escaping and out of view, then despawn

				if (hasEscaped && !IsInViewport)
				{
					// hasEscaped is set only by Escape, so only a rat that has fled is removed.
					// The return skips the rest of this update.
					Unparent();
					return;
				}

				// Special blinking move availabe in the astral plane

				if (moveCooldown > 0 && NWGame.Session.AstralPlane.IsVisible)
				{
					moveCooldown -= gameTime.ElapsedGameTime.Milliseconds;
					if (moveCooldown <= 0)
					{
						// A roll of 5 or less picks a negative offset, otherwise a positive one.
						// This gives a hop of 20 to 40 units horizontally and 2 to 6 vertically.
						var dx = DiceBag.Dice10.Roll() <= 5 ? GameHelper.RandomNext(-40, -20) : GameHelper.RandomNext(20, 40);
						var dy = DiceBag.Dice10.Roll() <= 5 ? GameHelper.RandomNext(-6, -2) : GameHelper.RandomNext(2, 6);
						MoveTo(PositionX + dx, PositionY + dy);

						// Mostly silent in this case

						if (DiceBag.Dice10.Roll() < 3)
						{
							PlaySoundCue(SoundCueName.Rat);
						}
						ResetMoveCooldown();
					}
				}

				// Run away when a living thing of the physical plane comes near

				for (int i = 0; i < NWGame.Session.Location.Inventory.Count; i++)
				{
					if (NWGame.Session.Location.Inventory[i] is Rat)
					{
						continue;
					}

					if (NWGame.Session.Location.Inventory[i].DistanceTo(this) < 40 &&
						NWGame.Session.Location.Inventory[i] is LivingThing victim &&
						victim.Plane == Plane.Earth)
					{
						Escape();
					}
				}
			}
		}

	}
}
