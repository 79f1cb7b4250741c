/*
 * Moves the avatar through a connection into the next location. It opens the matching door unless
 * the avatar is on the astral plane, prepares the camera and inventory, enters the room, relocates
 * the team, and plays a soul animation when the soul is the avatar.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
	[TinyStatement("use-connection", CodingContext.Execution)]
	internal sealed class UseConnectionCommand : NonAwaitableCommand
	{
		public UseConnectionCommand(Script script, string source, StatementArgs args)
			: base(script, source, args, 1)
		{
			CheckEntity<Connection>(0);
		}

		protected override void OnExecute()
		{
			var avatar = NWGame.Session.Avatar;
			if (avatar == null)
				return;

			var connection = CheckEntity<Connection>(0);
			if (connection == null || !connection.CanConnect)
				return;
			// This is the connection in the next location that leads back to the current one, kept
			// only if it is a Door.
			var door = connection.NextLocation?.GetConnection(connection.Location) as Door;

			// auto-open doors
			if (door != null && NWGame.Session.Avatar.Plane != Plane.Astral)
				door.IsOpen = true;

			// set new location properties
			connection.NextLocation.StartingCameraPosition = connection.NextLocationPosition;
			// The camera position and inventory are set before EnterRoom, so both are already in
			// place when the room is entered.
			connection.NextLocation.Inventory.Add(NWGame.Session.Avatar);

			// enter target location
			NWGame.Session.EnterRoom(connection.NextLocation);

			// The team is placed at the arrival position and orientation after the room is
			// entered.
			NWGame.Session.RelocateTeam(connection.NextLocationPosition, connection.NextLocationOrientation);

			// A soul passes through the matching door, or simply appears when there is no door.
			if (NWGame.Session.Soul.IsCurrentAvatar)
			{
				// play open/close door animations
				if (door != null)
					NWGame.Session.Soul.PassThroughAnimation(door, true);
				else
					NWGame.Session.Soul.Appear();
			}
		}
	}
}
