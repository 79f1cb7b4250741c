/*
 * Abstract base for invisible hotspots that lead to another Location. The constructor makes them
 * transparent, anchored at the top-left and frameless, with no interaction verb. Whether they can
 * be used depends on NextLocation being set and on no combat being in progress. A Lateral
 * orientation marks them as slanted.
 */
using Microsoft.Xna.Framework;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
	[TinyEntity]
	public abstract class Connection : InteractiveThing
	{
		protected Connection(string name) : base(name)
		{
			Color = Color.Transparent;
			PivotOrigin = RectanglePoint.LeftTop;
			IsHotspot = true;
			HasInteractionFrame = false;
			Verb = InteractionVerb.None;
		}

		[TinyProperty(SylaTo.Scripting.CodingContext.Execution)]
		public virtual bool CanConnect => NextLocation != null;

		public override bool IsDisabled => NWGame.Session.IsCombatInProgress;

		[TinyProperty(SylaTo.Scripting.CodingContext.Execution)]
		public bool IsProfessorInNextLocation => NextLocation != null && NWGame.Session.Professor.Location == NextLocation;

		[TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
		public Location NextLocation { get; set; }

		[TinyProperty(SylaTo.Scripting.CodingContext.Any)]
		public LocationOrientation NextLocationOrientation { get; set; }

		[TinyProperty(SylaTo.Scripting.CodingContext.Any)]
		public Vector2 NextLocationPosition { get; set; }

		[TinyProperty(SylaTo.Scripting.CodingContext.Any)]
		public virtual ConnectionOrientation Orientation => ConnectionOrientation.Front;

		public override bool Slanted => Orientation == ConnectionOrientation.Lateral;
	}
}
