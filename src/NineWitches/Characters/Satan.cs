/*
 * Character that swaps in its own attack controller when combat begins, or on content load if
 * combat is already under way. It targets the nearest valid thing in its location and fades in or
 * out with two-second color tweens.
 */
using System;
using Microsoft.Xna.Framework;
using TinyEngine;
using SylaTo.Scripting;
using NineWitches.AI.Controllers;

namespace NineWitches.Characters
{
    [TinyEntity]
    public sealed class Satan : Character
    {
        private readonly SatanAttackController combatController;

        public Satan(string name) : base(name)
        {
            // The controller is built once and reused for every combat.
            combatController = new SatanAttackController(this);
            KeepParented = true;
            IsLightSensitive = false;
            Speed = 70;
            SpeedTweenDuration = 2000;
        }

        protected override DamageableThing GetCurrentEnemy()
        {
            DamageableThing closestThing = null;
            // Starting at 240 acts as a range cap: only things strictly closer than 240 can be
            // chosen. Ties keep the earlier inventory entry, and when nothing qualifies in range
            // the result is null.
            float closestDist = 240;

            // Iterate through the inventory to find the nearest thing
            for (int i = 0; i < Location.Inventory.Count; i++)
            {
                if (Location.Inventory[i] is DamageableThing thing && IsLightningBoltTarget(thing))
                {
                    float distance = DistanceTo(thing);
                    if (distance < closestDist)
                    {
                        closestDist = distance;
                        closestThing = thing;
                    }
                }
            }
            return closestThing;
        }

        protected override void OnBeginCombat()
        {
            Controller = combatController;
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // Sets the combat controller when the character is already in combat but has no
            // controller at content load.
            if (IsCombating && Controller == null) Controller = combatController;
        }

        public void Appear()
        {
            Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color.Transparent, Color.White, 2000);
        }

        /// <summary>
        /// Gets a value indicating whether the satan is appearing.
        /// </summary>
        public bool IsAppearing => IsTweening && Tweens.ColorTween.IsRunning && Tweens.ColorTween.StartValue == Color.Transparent;

        public void Disappear()
        {
            // Starts from the current color rather than white, so disappearing mid-appear
            // continues without a jump. IsAppearing tells the two fades apart by their start
            // value.
            Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color, Color.Transparent, 2000);
        }

        public static bool IsLightningBoltTarget(DamageableThing thing)
        {
            if (thing == null) throw new ArgumentNullException(nameof(thing));

            return !thing.IsDead && thing.IsHostile && !thing.HellImmunity && thing.IsFullyVisibleInViewport;
        }
    }
}
