/*
 * A read-only list of a statement's flags that adds lookup by flag name.
 */
namespace SylaTo.Scripting
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    #endregion

    public sealed class StatementFlagCollection : ReadOnlyCollection<StatementFlag>
    {
        internal StatementFlagCollection(IList<StatementFlag> list)
            : base(list)
        {
        }

        public bool Contains(string name)
        {
            return GetFlag(name) != null;
        }

        /// <summary>
        /// Scans in order with a case-sensitive, exact string comparison, including the "#" stored
        /// in Name. The first match wins when names repeat. A missing flag gives null, and a null
        /// name throws.
        /// </summary>
        public StatementFlag GetFlag(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            for (int i = 0; i < Count; i++)
            {
                if (this[i].Name == name)
                    return this[i];
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetFlag: a missing name gives null, not an exception.
        /// </summary>
        public StatementFlag this[string name]
        {
            get 
            {
                return GetFlag(name);
            }
        }
    }
}
