/*
 * Plays a balloon flight in which the second character starts at the first character's spot,
 * rises, drifts sideways and lands, while the script waits. Three position legs share one
 * Vector2Tween and chain through callbacks: OnExecute starts the rise, TweenMove the drift and
 * TweenLand the descent. altitudeTween drives Altitude during the rise and the landing. When
 * execution completes, the first character is moved to the landing point.
 */
using System;
using Microsoft.Xna.Framework;
using NineWitches.Characters;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Scripting
{
    [TinyStatement( "await-balloon-act", CodingContext.Execution )]
    [ForceAwait]
    internal sealed class AwaitBalloonActCommand:AwaitableCommand
    {
        private Character character;
        private Character characterWithBalloon;
        private Vector2 destination;
        /// <summary>
        /// Duration shared by the rise and the landing; the position and altitude tweens both use
        /// it, so each pair ends together.
        /// </summary>
        private const int verticalTweenDuration = 800;
        private readonly FloatTween altitudeTween = new FloatTween();
        /// <summary>
        /// X is the sideways flight distance and Y the height reached; for example, the rise moves
        /// the position from (300,200) up to (300,170).
        /// </summary>
        private readonly Vector2 flyingDistance = new Vector2(120,30);
        /// <summary>
        /// Reused for all three legs, so each Start replaces the previous leg; IsAwaiting watches
        /// it.
        /// </summary>
        private readonly Vector2Tween tween = new Vector2Tween();

        internal AwaitBalloonActCommand( Script script,string source,StatementArgs args )
            :base( script,source,args,2 )
        {
            CheckEntity<Character>(0);
            CheckEntity<Character>(1);
        }

        /// <summary>
        /// Starts from the balloon character's position and shifts it 120 along its facing, for
        /// example X 300 becomes 420 facing right or 180 facing left, then clamps the result to the
        /// walk area when there is one.
        /// </summary>
        private void CalculateDestination()
        {
            destination = characterWithBalloon.Position;
            destination.X += characterWithBalloon.IsFacingRight ? flyingDistance.X : flyingDistance.X*-1;
            
            if (NWGame.Session.Location.WalkArea != null) destination = NWGame.Session.Location.WalkArea.Clamp( destination, characterWithBalloon.ColliderBlockingLevel );
        }

        private void TweenLand()
        {
            // Final leg: restores the first character's movement style and eases down to
            // destination while altitude falls from Y to 0; it has no callback, so its end ends
            // the wait.
            characterWithBalloon.MovementStyle = character.MovementStyle;
            tween.Start( TweenStyle.CubicEaseOut,characterWithBalloon.Position,destination,verticalTweenDuration );
            characterWithBalloon.Tweens.PositionTween = tween;
            altitudeTween.Start( TweenStyle.CubicEaseOut,flyingDistance.Y,0,verticalTweenDuration );
        }

        private void TweenMove()
        {
            // Middle leg: floats sideways while keeping the raised Y, then calls TweenLand.
            characterWithBalloon.MovementStyle = MovementStyle.Floating;
            tween.Start( TweenStyle.Linear,characterWithBalloon.Position,new Vector2( destination.X,characterWithBalloon.Position.Y ),2000,TweenLand );
            characterWithBalloon.Tweens.PositionTween = tween;
        }

        protected override void OnExecutionCompleted()
        {
            // The guard skips this when OnExecute returned early, and clearing the field makes
            // IsAwaiting false.
            if (characterWithBalloon == null) return;
            characterWithBalloon = null;
            character.Position = destination;
        }

        protected override void OnExecute()
        {
            character = CheckEntity<Character>( 0 );
            if (character == null) return;

            characterWithBalloon = CheckEntity<Character>( 1 );
            if (characterWithBalloon == null) return;

            // The balloon character takes the first character's movement style and position before
            // the destination is computed.
            characterWithBalloon.MovementStyle = character.MovementStyle;
            characterWithBalloon.Position = character.Position;
            
            CalculateDestination();

            // If clamping left the target within 20 of the first character on X, the balloon
            // character flips and recomputes so it flies the other way.
            if (Math.Abs( destination.X - character.PositionX ) < 20)
            {
                characterWithBalloon.FlipHorizontally();
                CalculateDestination();
            }

            // First leg: rises by flyingDistance.Y, then TweenMove takes over.
            tween.Start( TweenStyle.CubicEaseIn,characterWithBalloon.Position,
                         characterWithBalloon.Position - new Vector2( 0,flyingDistance.Y ),verticalTweenDuration,
                         TweenMove );
            characterWithBalloon.Tweens.PositionTween = tween;
            altitudeTween.Start( TweenStyle.CubicEaseIn,0,flyingDistance.Y,verticalTweenDuration );
        }

        protected override void OnUpdate( GameTime gameTime )
        {
            base.OnUpdate( gameTime );

            // While the altitude tween runs, it sets Altitude alone.
            if (altitudeTween.IsRunning)
            {
                altitudeTween.Update( gameTime );
                characterWithBalloon.Altitude = altitudeTween.CurrentValue;
                return;
            }

            // Between legs, Altitude is flyingDistance.Y when the character is above the
            // destination's Y, and 0 otherwise.
            characterWithBalloon.Altitude = characterWithBalloon.PositionY < destination.Y ? flyingDistance.Y : 0;
        }

        /// <summary>
        /// False when either entity was missing; otherwise true until the last leg stops.
        /// </summary>
        public override bool IsAwaiting => characterWithBalloon != null && tween.IsRunning;
    }
}
