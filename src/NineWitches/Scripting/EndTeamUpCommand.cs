/*
 * Script statement "end-team-up" that, when the team-up level is positive and the avatar's
 * follower is selectable, flips the avatar, sets the Group gameplay option and lowers the level.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("end-team-up", CodingContext.Execution)]
    internal sealed class EndTeamUpCommand : NonAwaitableCommand
    {
        public EndTeamUpCommand(Script script, string source, StatementArgs args) 
            : base(script, source, args, 0, AllFlag)
        { }

        protected override void OnExecute()
        {
            // Example: at level 2, no flag gives 1 and the all flag gives 0; at level 0 nothing
            // changes, so this statement never makes the level negative.
            if (NWGame.Session.TeamUpLevel > 0)
            {
                var avatar = NWGame.Session.Avatar;
                if (avatar?.Follower?.IsSelectable == true)
                {
                    avatar.FlipHorizontally();
                    NWGame.Session.GameplayOptions |= GameplayOptions.Group;

                    if (HasFlag(AllFlag))
                        NWGame.Session.TeamUpLevel = 0;
                    else
                        NWGame.Session.TeamUpLevel--;
                }
            }
        }
    }
}
