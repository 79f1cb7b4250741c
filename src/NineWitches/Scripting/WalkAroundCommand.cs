/*
 * Implements a script statement that gives a thing a WalkAroundController built from a waypoint
 * route and an interval range. The syntax is the thing, the keyword waypoints, the points, the
 * keyword interval, then the range. The constructor parses each part once as a check.
 */
using NineWitches.AI.Controllers;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the walk-around Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("walk-around", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class WalkAroundCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Lifecycle

        public WalkAroundCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 5, SylaTo.Scripting.Statement.ImmediateFlag)
        {
            CheckEntity<Thing25D>(0);
            CheckKeyword(1, "waypoints");
            Parser.ParseVector2Array(this, 2);
            CheckKeyword(3, "interval");
            Parser.ParseInt32Range(this, 4);
        }

        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            Thing25D thing = CheckEntity<Thing25D>(0);
            // A thing that does not resolve or is not in a room is left alone.
            if (thing == null || !thing.IsInRoom) return;
            // The route is built with an empty name from the points in clause 2.
            Route route = new Route("", Parser.ParseVector2Array(this, 2));
            Int32Range interval = Parser.ParseInt32Range(this, 4);
            // Assigning Controller replaces any controller the thing had, and the immediate flag
            // is passed to the new one.
            thing.Controller = new WalkAroundController(thing, route, interval, HasFlag(SylaTo.Scripting.Statement.ImmediateFlag));
        }
        #endregion Protected methods
    }
}
