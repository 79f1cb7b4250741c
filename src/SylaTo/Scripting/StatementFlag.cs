/*
 * Represents a "#name:value" statement flag split on colons. Name keeps the leading "#", so
 * "#fade:500" gives Name "#fade" and Value "500". Text after a second colon is dropped. A value
 * that names a defined constant is replaced by the constant's value.
 */
namespace SylaTo.Scripting
{
    #region Using directives

    using System;

    #endregion

    public sealed class StatementFlag
    {
        internal StatementFlag(string value)
        {
            string[] tokens = value.Split(':');
            Name = tokens[0];
            // Without a colon, Value stays null, and HasValue is false.
            if (tokens.Length > 1)
            {
                if (TinyScript.IsConstant(tokens[1]) && GameSession.Current.TinyScript.IsConstantDefined(tokens[1]))
                    tokens[1] = GameSession.Current.TinyScript.GetConstantValue(tokens[1]);

                Value = tokens[1];
            }
        }

        public bool HasValue
        {
            get
            {
                // An empty or whitespace value, as in "#fade:", also counts as having no value.
                return !String.IsNullOrWhiteSpace(Value);
            }
        }

        public string Name
        {
            get;
            private set;
        }

        public string Value
        {
            get;
            private set;
        }
    }
}
