/*
 * Splits a statement's tokens into its parts. The first token is the owner. An "await" token sets
 * Await, tokens starting with "#" become flags, and all others become clauses in their original
 * order. Constant tokens are replaced by their defined values before being stored.
 */
namespace SylaTo.Scripting
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    #endregion
    
    public sealed class StatementArgs
    {
        /// <summary>
        /// The array needs at least one element, because tokens[0] is read unconditionally; an
        /// empty array throws IndexOutOfRangeException.
        /// </summary>
        internal StatementArgs(string[] tokens)
        {
            if (tokens == null)
                throw new ArgumentNullException(nameof(tokens));

            Owner = tokens[0];
            var tokenList = new List<string>();
            var flags = new List<StatementFlag>();

            for (int i = 1; i < tokens.Length; i++)
            {
                string token = tokens[i];
                // Matched exactly and accepted at any position after the owner. The token is never
                // stored as a clause.
                if (token == "await")
                {
                    Await = true;
                    continue;
                }

                if (token.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                {
                    flags.Add(new StatementFlag(token));
                    continue;
                }

                // A constant token may be a comma list. Each defined item is replaced and
                // undefined items are kept as written. For example, "A,B" with only A defined as
                // "3" becomes "3,B".
                if (TinyScript.IsConstant(token))
                {
                    var vals = token.Split(',');
                    for (int j = 0; j < vals.Length; j++)
                    {
                        if (GameSession.Current.TinyScript.IsConstantDefined(vals[j]))
                            vals[j] = GameSession.Current.TinyScript.GetConstantValue(vals[j]);
                    }

                    token = String.Join(",", vals);
                }

                tokenList.Add(token);
            }

            // The read-only wrappers keep the parsed clauses and flags from being changed by
            // commands.
            Clauses = new ReadOnlyCollection<string>(tokenList);
            Flags = new StatementFlagCollection(flags);
        }

        public bool Await
        {
            get;
            private set;
        }

        public ReadOnlyCollection<string> Clauses
        {
            get;
            private set;
        }

        public StatementFlagCollection Flags
        {
            get;
            private set;
        }

        public string Owner
        {
            get;
            private set;
        }
    }
}
