/*
 * Answers spatial queries about the current room's inventory: which interactive thing a player
 * character can interact with, and which damageable enemy a melee weapon or projectile strikes.
 * Each query returns null when there is no room. Each walks the inventory from last item to first
 * and skips anything beyond a fixed distance before doing box tests. It returns the first match,
 * so later items win ties.
 */
using System;
using SylaTo;
using NineWitches.Characters;
using NineWitches.Items;
using TinyEngine;

namespace NineWitches
{
    public static class LocationService
    {
        /// <summary>
        /// Null whenever the session has no room; each query checks this first.
        /// </summary>
        private static ThingCollection Inventory
        {
            get
            {
                return NWGame.Session.Room?.Inventory;
            }
        }

        public static InteractiveThing FindInteractiveThing(PlayerCharacter requester)
        {
            if (requester == null)
            {
                throw new ArgumentNullException("requester");
            }

            if (Inventory == null)
                return null;

            // In the astral plane the player's interaction box stands in for the feet box.
            var feetBox = requester.Plane == Plane.Astral ? requester.InteractionBox : requester.FeetBox;

            var playerInteractionBox = requester.InteractionBox;

            for (var i = Inventory.Count - 1; i >= 0; i--)
            {
                // The requester itself and anything farther than 180 are skipped.
                if (Inventory[i] == requester || requester.DistanceTo(Inventory[i]) > 180f)
                    continue;

                var thing = Inventory[i] as InteractiveThing;

                // An earth-plane player never reaches astral things, and an astral player only
                // reaches things that allow soul interaction.
                if (thing != null && thing.CanInteract &&
                    (requester.Plane != Plane.Earth || thing.Plane != Plane.Astral) &&
                    (requester.Plane != Plane.Astral || thing.AllowSoulInteraction))
                {
                    if (requester.Plane == Plane.Astral)
                    {
                        // The session's suggested character is never returned to an astral
                        // requester.
                        if (NWGame.Session.SuggestedCharacter != thing)
                        {
                            // Without an absolute interaction frame, the test uses the interaction
                            // box for Souls or flagged things and the bounding box otherwise,
                            // matching either on the player's position or on box overlap.
                            if (!thing.HasInteractionFrame || thing.InteractionFrameOrigin == CoordinateOrigin.Relative)
                            {
                                var astralBox = thing.UseInteractionAreaInAstralPlane || thing is Soul ? thing.InteractionBox : thing.BoundingBox;

                                if (thing.UsePositionForDetectionInAstralPlane)
                                {
                                    if (astralBox.Contains(requester.Position))
                                        return thing;
                                }
                                else if (playerInteractionBox.Intersects(astralBox))
                                {
                                    return thing;
                                }
                            }

                            if (thing.HasInteractionFrame && thing.InteractionFrameOrigin == CoordinateOrigin.Absolute && playerInteractionBox.Intersects(thing.InteractionFrameBox))
                                return thing;
                        }
                    }
                    else if (thing.InteractionDetectionSource == InteractionDetectionSource.FeetBox)
                    {
                        if (feetBox.Intersects(thing.InteractionBox))
                            return thing;
                    }
                    else if (thing.InteractionDetectionSource == InteractionDetectionSource.Area)
                    {
                        if (playerInteractionBox.Intersects(thing.InteractionBox))
                            return thing;
                    }
                    else if (thing.InteractionDetectionSource == InteractionDetectionSource.Position)
                    {
                        if (thing.InteractionBox.Contains(requester.Position))
                            return thing;
                    }
                }
            }

            return null;
        }

        public static DamageableThing HitTestMeleeWeapon(MeleeWeapon meleeWeapon)
        {
            if (Inventory == null || meleeWeapon == null)
                return null;

            for (var i = Inventory.Count - 1; i >= 0; i--)
            {
                if (meleeWeapon.DistanceTo(Inventory[i]) > 50f)
                    continue;

                var thing = Inventory[i] as DamageableThing;

                if (thing != null && thing.IsEnemyOf(meleeWeapon.Wielder) && thing.CanBeHit)
                {
                    // The weapon's hit box is inflated by 2 on both axes, and the wielder must
                    // also be adjacent to the target.
                    if (meleeWeapon.Wielder.IsAdjacentTo(thing) && thing.HitTest(RectangleF.Inflate(meleeWeapon.HitBox, 2f, 2f)))
                        return thing;
                }
            }

            return null;
        }

        public static DamageableThing HitTestProjectile(Projectile projectile)
        {
            if (Inventory == null || projectile == null)
                return null;

            for (var i = Inventory.Count - 1; i >= 0; i--)
            {
                if (projectile.DistanceTo(Inventory[i]) > 100f)
                    continue;

                var thing = Inventory[i] as DamageableThing;

                if (thing != null && thing.IsEnemyOf(projectile.WeaponWielder) && !thing.ProjectileImmunity && thing.CanBeHit)
                {
                    // Projectiles fired by the avatar ignore targets outside the viewport, so
                    // off-screen enemies are not hit by them.
                    if (NWGame.Session.Avatar == projectile.WeaponWielder && !thing.IsInViewport)
                        continue;

                    if (projectile.HitTest(thing) && projectile.IsAdjacentTo(thing))
                        return thing;
                }
            }

            return null;
        }
    }
}
