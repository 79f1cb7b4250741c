/*
 * Sends each entity from the first clause toward a random walkable point in its own walk area.
 */
using Microsoft.Xna.Framework;
using SylaTo;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement( "random-move", CodingContext.Any )]
    internal sealed class RandomMoveCommand : NonAwaitableCommand
    {
        internal RandomMoveCommand( Script script, string source, StatementArgs args ) : base( script, source, args, 1 ) => CheckEntities<Thing25D>( 0 );

        protected override void OnExecute()
        {
            foreach (Thing25D item in CheckEntities<Thing25D>( 0 ))
                if (item?.WalkArea != null)
                {
                    Vector2 point = item.WalkArea.RandomWalkablePoint( item );
                    item.MoveTo( point );
                }
        }
    }
}
