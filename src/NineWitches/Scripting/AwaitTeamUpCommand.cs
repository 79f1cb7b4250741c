/*
 * Script statement "await-team-up" that, when the avatar has a selectable follower, raises the
 * session's team-up level, sends the follower toward the leader if it can follow, and waits while
 * it moves; on completion it clears the Group gameplay option and turns the avatar to face the
 * follower.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("await-team-up", CodingContext.Execution), ForceAwait]
    internal sealed class AwaitTeamUpCommand : AwaitableCommand
    {
        private PlayerCharacter follower;

        public AwaitTeamUpCommand(Script script, string source, StatementArgs args)
            : base(script, source, args)
        { }

        protected override void OnExecutionCompleted()
        {
            base.OnExecutionCompleted();

            // Group is cleared only when a selectable follower was kept by OnExecute;
            // EndTeamUpCommand is the statement that sets it again.
            if (follower != null)
            {
                NWGame.Session.GameplayOptions &= ~GameplayOptions.Group;
                NWGame.Session.Avatar.FaceTo(follower);
            }
        }

        protected override void OnExecute()
        {
            // The null-conditionals leave follower null when there is no session or avatar.
            follower = NWGame.Session?.Avatar?.Follower;

            if (follower != null)
            {
                if (follower.IsSelectable)
                {
                    NWGame.Session.TeamUpLevel++;
                    if (follower.CanFollowLeader)
                    {
                        follower.ApproachLeader();
                    }
                }
                else
                    follower = null; 
            }
        }
        public override bool IsAwaiting
        {
            get
            {
                if (follower != null && follower.CanFollowLeader && follower.IsMoving)
                   return true;

                return false;
            }
        }
    }
}
