/*
 * Implements a script statement that appends a choice to the option block currently held by the
 * HUD option menu. The clauses are a numeric value and quoted display text. Flags add an emitter,
 * a hit count, a localization id, required values, tags and three behavior switches. The
 * constructor parses each value once and discards the results, and OnExecute parses them again
 * when building the option.
 */
using SylaTo.Scripting;

namespace NineWitches.Scripting
{
    /// <summary>
    /// Represents the add-option Grimoire command.
    /// </summary>
    [SylaTo.Scripting.TinyStatement("add-option", SylaTo.Scripting.CodingContext.Any)]
    internal sealed class AddOptionCommand : SylaTo.Scripting.LocalizableCommand
    {
        #region Constants

        private const string EmmiterFlag = "#emitter";
        private const string HitsFlag = "#hits";
        private const string PopBlockFlag = "#pop-block";
        private const string QuitFlag = "#quit";

        #endregion Constants

        #region Lifecycle

        internal AddOptionCommand(SylaTo.Scripting.Script script, string source, SylaTo.Scripting.StatementArgs args) : base(script, source, args, 2, EmmiterFlag, HitsFlag, SylaTo.Scripting.Statement.LocalizationIdFlag, SylaTo.Scripting.Statement.OnceFlag, PopBlockFlag, QuitFlag, SylaTo.Scripting.Statement.RequiresFlag, SylaTo.Scripting.Statement.TagsFlag)
        {
            Parser.ParseInt32(this, 0);
            Parser.ParseQuotedString(this, 1);
            Parser.ParseInt32Flag(this, HitsFlag);
            Parser.ParseInt32Flag(this, SylaTo.Scripting.Statement.LocalizationIdFlag);
            Parser.ParseInt32ArrayFlag(this, SylaTo.Scripting.Statement.RequiresFlag);
            Parser.ParseTagsFlag(this, SylaTo.Scripting.Statement.TagsFlag);
            Parser.ParseEntityFlag<InteractiveThing>(this, EmmiterFlag);
        }
        #endregion Lifecycle

        #region Protected methods

        protected override void OnExecute()
        {
            // The block is read at execution time, so the option goes into whichever block is
            // current at that moment.
            OptionBlock block = NWGame.Session.HUD.OptionMenu.CurrentBlock;
            int value = Parser.ParseInt32(this, 0);
            // The display text comes from the localizable base, which TextClauseIndex points at
            // clause 1.
            string text = GetDisplayText();
            string[] tags = Parser.ParseTagsFlag(this, SylaTo.Scripting.Statement.TagsFlag);
            int[] requires = Parser.ParseInt32ArrayFlag(this, SylaTo.Scripting.Statement.RequiresFlag);
            int hits = Parser.ParseInt32Flag(this, HitsFlag);
            // The switches combine as bit flags. For example, #once with #quit yields Once | Quit,
            // and with no switches the settings stay 0.
            OptionSettings settings = 0;
            if (HasFlag(SylaTo.Scripting.Statement.OnceFlag)) settings |= OptionSettings.Once;
            if (HasFlag(QuitFlag)) settings |= OptionSettings.Quit;
            if (HasFlag(PopBlockFlag)) settings |= OptionSettings.PopBlock;
            // Without the emitter flag the emitter is null.
            InteractiveThing emmiter = Parser.ParseEntityFlag<InteractiveThing>(this, EmmiterFlag, null);
            // Inserting at index block.Count places the option after all existing ones.
            block.Insert(block.Count, value, text, settings, emmiter, tags, requires, hits);
        }

        protected override int TextClauseIndex => 1;
        /// <summary>
        /// The option text is attributed to the fixed name Player for the localizable base.
        /// </summary>
        internal override string GetTextEmitter() => "Player";
        #endregion Protected methods
    }
}
