/*
 * Implements a script statement of the form character with item, which equips an item from the
 * character's inventory and optionally recharges it.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the equip Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("equip", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class EquipCommand : SylaTo.Scripting.NonAwaitableCommand
    {
        #region Constants

        private const string ReloadFlag = "#reload";

        #endregion Constants

        #region Lifecycle

        public EquipCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 3, ReloadFlag)
        {
            CheckEntity<Character>(0);
            CheckKeyword(1, "with");
            // This only checks that clause 2 names an item; at execution the item is looked up in
            // the actor's own inventory.
            CheckEntity<NineWitches.Items.Item>(2);
        }
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            Character actor = CheckEntity<Character>(0);
            if (actor == null) return;
            // The lookup covers static and dynamic inventory entries, and a result that is not an
            // Item becomes null.
            NineWitches.Items.Item item = actor.Inventory.FindFirstStaticOrDynamic(Args.Clauses[2]) as NineWitches.Items.Item;
            // If the item is not found, the currently equipped item stays in place.
            if (item != null) actor.Item = item;
            // The reload flag recharges whatever is equipped after this step, which may be the
            // earlier item.
            if (HasFlag(ReloadFlag)) actor.Item?.Recharge();
        }
        #endregion Protected methods
    }
}
