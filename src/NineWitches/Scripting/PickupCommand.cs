/*
 * Script statement that adds an inventory object to the inventory of the session's Akiro
 * character. It shows a pickup message with localizable text unless the statement is silent or the
 * inventory option is off. It then adds an amount to the object's count. IsAwaiting holds the
 * script while the pickup message is visible.
 */
using System;
using System.Linq;
using SylaTo.Scripting;

namespace NineWitches.Scripting;

[TinyStatement("pickup", CodingContext.Execution)]
internal sealed class PickupCommand : LocalizableCommand
{
    internal PickupCommand(Script script, string source, StatementArgs args)
        : base(script, source, args, 2, Statement.AmountFlag, Statement.IndexFlag, Statement.LocalizationIdFlag,
        Statement.ReplaceFlag, Statement.SilentFlag)
    {
        CheckEntity<InventoryObject>(0);
        Parser.ParseQuotedString(this, 1);
        Parser.ParseInt32Flag(this, Statement.IndexFlag);
        Parser.ParseInt32Flag(this, Statement.AmountFlag);
        Parser.ParseEntityFlag<InventoryObject>(this, Statement.ReplaceFlag);
    }

    protected override void OnExecute()
    {
        var akiro = NWGame.Session.Akiro;
        var item = CheckEntity<InventoryObject>(0);

        if (item == null)
        {
            return;
        }

        // An item already held is not moved, but the message and amount still apply.
        if (!akiro.Inventory.Contains(item))
        {
            // The index defaults to the end. A replace item that is actually in the inventory
            // overrides it with its own slot. Example: for [A, B, C] with replace B, the item is
            // inserted at 1, giving [A, item, B, C], and then B is unparented.
            int insertIndex = Parser.ParseInt32Flag(this, Statement.IndexFlag, akiro.Inventory.Count);
            var replaceItem = Parser.ParseEntityFlag<InventoryObject>(this, Statement.ReplaceFlag);

            if (replaceItem != null && !akiro.Inventory.Contains(replaceItem))
            {
                replaceItem = null;
            }

            if (replaceItem != null)
            {
                insertIndex = akiro.Inventory.IndexOf(replaceItem);
            }

            // Any index at or past the count appends instead of inserting.
            if (insertIndex >= akiro.Inventory.Count)
            {
                akiro.Inventory.Add(item);
            }
            else
            {
                akiro.Inventory.Insert(insertIndex, item);
            }

            replaceItem?.Unparent();
        }

        if (NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Inventory) && !HasFlag(Statement.SilentFlag))
        {
            NWGame.Session.HUD.ShowPickupMessage(item, GetDisplayText());
        }

        // The amount defaults to 0, so without the flag the count stays the same.
        int amount = Parser.ParseInt32Flag(this, Statement.AmountFlag, 0);
        item.Amount += amount;
    }

    public override bool IsAwaiting => NWGame.Session.HUD.IsPickupMessageVisible;

    /// <summary>
    /// The quoted clause 1 is the text shown in the pickup message.
    /// </summary>
    protected override int TextClauseIndex => 1;
}
