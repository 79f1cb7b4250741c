/*
 * Two awaitable statements that each take one entity argument: "await-scream" makes a player
 * character scream and waits while it is screaming, and "await-idle" waits until a damageable
 * thing is idle.
 */
using TinyEngine;
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    [TinyStatement("await-scream", CodingContext.Execution), ForceAwait]
    internal sealed class AwaitScreamCommand : AwaitableCommand
    {
        private PlayerCharacter character;

        public AwaitScreamCommand(Script script, string source, StatementArgs args) 
            : base(script, source, args, 1)
        {
            // The type is checked when the statement is built; the entity is resolved again in
            // OnExecute, and that instance is the one IsAwaiting reads.
            CheckEntity<PlayerCharacter>(0);
        }

        protected override void OnExecutionCompleted()
        {
            base.OnExecutionCompleted();
            // Clearing the reference keeps IsAwaiting from reporting the last run's character.
            character = null;
        }

        protected override void OnExecute()
        {
            character = CheckEntity<PlayerCharacter>(0);
            // If the entity cannot be resolved, no scream starts and IsAwaiting is false, so the
            // script continues.
            if (character is null)
                return;

            character.Scream();
        }
        public override bool IsAwaiting => character != null && character.IsScreaming;
    }

    [TinyStatement("await-idle", CodingContext.Execution), ForceAwait]
    internal sealed class AwaitIdleCommand : AwaitableCommand
    {
        private DamageableThing thing;
        public AwaitIdleCommand(Script script, string source, StatementArgs args) : base(script, source, args, 1)
        {
            CheckEntity<DamageableThing>(0);
        }

        protected override void OnExecute()
        {
            thing = CheckEntity<DamageableThing>(0);
        }
        /// <summary>
        /// A null thing means there is nothing to wait for.
        /// </summary>
        public override bool IsAwaiting => thing != null && !thing.IsIdle;
    }
}
