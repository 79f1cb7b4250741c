/*
 * A polygon area that runs a script routine when a tested position enters it, only while switched
 * on and while the session is on the area's plane.
 */
using System;
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    public sealed class TriggerArea : Area
    {
        public TriggerArea(string name, Plane plane, Script routine, bool await, params Vector2[] vertices)
            : base(name, vertices)
        {
            Plane = plane;
            // A null script, or one that is not a routine, is rejected at construction.
            Routine = routine ?? throw new ArgumentNullException("routine");

            Await = await;
            
            if (routine.ScriptType != ScriptType.Routine)
                throw new ArgumentException("The supplied script is not a routine.", "routine");
        }

        public bool Await { get; private set; }
        public bool IsActive { get; private set; }
        public bool Once { get; set; }
        public Plane Plane { get; private set; }
        public Script Routine { get; private set; }

        public void Test(Vector2 position)
        {
            if (State == SwitchState.Off || NWGame.Session.CurrentPlane != Plane)
                return;

            // IsActive makes firing edge-triggered: the routine starts on entering, and can start
            // again only after the position has left.
            if (IsActive)
            {
                if (!Polygon.Contains(position))
                    IsActive = false;
            }
            else if (Polygon.Contains(position))
            {
                if (Await)
                    NWGame.Session.AwaitScript(Routine);
                else
                    NWGame.Session.ScriptMachine.StartScript(Routine);

                // A one-shot trigger switches itself off after firing.
                if (Once)
                    State = SwitchState.Off;

                IsActive = true;
            }
        }
    }
}
