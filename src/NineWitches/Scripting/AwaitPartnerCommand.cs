/*
 * Script statement "await-partner" that holds the script while the avatar's follower can follow
 * its leader and is still moving.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("await-partner", CodingContext.Execution), ForceAwait]
    internal sealed class AwaitPartnerCommand : AwaitableCommand
    {
        public AwaitPartnerCommand(Script script, string source, StatementArgs args) : base(script, source, args)
        { }

        public override bool IsAwaiting
        {
            get
            {
                var follower = NWGame.Session.Avatar.Follower;

                // With no follower there is nothing to wait for, so the script continues at once.
                if (follower is null)
                    return false;

                return follower.CanFollowLeader && follower.IsMoving;
            }
        }
    }
}
