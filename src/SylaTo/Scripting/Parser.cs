/*
 * Turns the text of script statements, whether positional clauses or named flags, into typed
 * values: numbers, colors, vectors, rectangles, enums, entities, routines, sound cues and tags.
 * Bad script input is reported through ScriptExceptionBuilder together with the statement for
 * context, while null or out-of-range arguments from callers raise the standard argument
 * exceptions. Most value types come in three layers: a clause-index overload that checks the index
 * and takes the clause text, a string overload that does the real parsing, and a flag overload
 * that looks the flag up in statement.Args.Flags. When the flag is absent, the flag overload keeps
 * a default. Lookups of entities, macros, properties, tags, routines and sound cues go through the
 * shared GameSession.Current, so those parsers need a live session. ParsePropertyValues separately
 * rewrites free text by replacing "{entity.Property}" placeholders with current property values.
 */
using Microsoft.Xna.Framework;
using System;
using System.Globalization;
using TinyEngine;

namespace SylaTo.Scripting {

    #region Type Parse Methods

    /// <summary>
    /// Holds no state of its own; all context comes from the statement passed in and from
    /// GameSession.Current.
    /// </summary>
    public static class Parser {

        #region Helper Methods

        /// <summary>
        /// Guard used by the flag parsers: the statement and the flag name must both be non-null,
        /// and a violation raises ArgumentNullException because it is a caller mistake rather than
        /// a script error.
        /// </summary>
        private static void AssertFlagParserArguments(Statement statement, string flagName) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (flagName == null) {
                throw new ArgumentNullException(nameof(flagName));
            }
        }

        /// <summary>
        /// Guard used by the clause-index overloads. The statement is checked first because the
        /// range check reads statement.Args.Clauses. The index must lie in [0, Count), so with
        /// three clauses only 0, 1 and 2 pass.
        /// </summary>
        private static void AssertClauseIndexArguments(Statement statement, int clauseIndex) {

            if (statement == null ) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (clauseIndex < 0 || clauseIndex >= statement.Args.Clauses.Count) {
                throw new ArgumentOutOfRangeException(nameof(clauseIndex));
            }
        }

        /// <summary>
        /// Inspects a string for a property declaration in the form of a string key.
        /// If a declaration is found the string key and value are returned in the out
        /// variables.
        /// </summary>
        /// <param name="text">The text expression to inspect.</param>
        /// <param name="key">A string that represents an entity property.</param>
        /// <param name="propertyValue">A text expression that represents the property value.</param>
        private static bool TryParsePropertyValue(string text, out string key, out string propertyValue) {
            // Both outputs start as null. key can still be set on a false return when a brace pair
            // was found but the entity, property or value could not be resolved.
            key = null;
            propertyValue = null;
            if (text == null) {
                return false;
            }

            // check the formatting of the text
            var start = text.IndexOf("{", StringComparison.Ordinal);
            if (start != -1) {
                var end = text.IndexOf("}", StringComparison.Ordinal);
                // A positive difference means a '}' follows the '{'. A missing '}' gives -1, which
                // fails this test.
                if (end - start > 0) {
                    // Example "HP {hero.Health}": start is 3 and end is 15, so exp is
                    // "hero.Health".
                    var exp = text.Substring(start + 1, end - start - 1); // 1 - Ignore the brackets
                    // Expressions of three characters or fewer are skipped; the shortest one
                    // accepted, such as "ab.c", has four.
                    if (exp.Length > 3) { // ignore {a}
                        // key keeps the braces, here "{hero.Health}", so the caller can replace
                        // the whole placeholder in one step.
                        key = text.Substring(start, end - start + 1); // 1 - Include the brackets
                        var items = exp.Split('.');
                        // Exactly one dot is required, splitting the text into an entity name and
                        // a property name; "a.b.c" splits into three parts and is ignored.
                        if (items.Length == 2) { // valid property expression
                            var entity = GameSession.Current.GetEntity(items[0]);
                            if (entity != null) {
                                // The property is looked up against the entity's runtime type from
                                // GetType, not against a declared base type.
                                var prop = GameSession.Current.TinyScript.GetProperty(entity.GetType(), items[1]);
                                if (prop != null) {
                                    var val = prop.GetValue(entity);
                                    // A property whose current value is null counts as unresolved,
                                    // so the method returns false.
                                    if (val != null) {
                                        propertyValue = val.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Success means a string value was produced; key alone is not enough.
            return propertyValue != null;
        }

        #endregion

        #region Parse Methods

        /// <summary>
        /// Without a default, a missing flag yields null.
        /// </summary>
        public static AtlasImage ParseAtlasImageFlag(Statement statement, string flagName, Atlas atlas) {
            return ParseAtlasImageFlag(statement, flagName, atlas, null);
        }

        /// <summary>
        /// The flag is optional. When it is present, its value is used as an image name in the
        /// given atlas.
        /// </summary>
        public static AtlasImage ParseAtlasImageFlag(Statement statement, string flagName, Atlas atlas, AtlasImage defaultValue) {

            AssertFlagParserArguments(statement, flagName);

            if (atlas == null) {
                throw new ArgumentNullException(nameof(atlas));
            }

            // a flag is considered optional
            AtlasImage image = defaultValue;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) {
                if (flag.HasValue) {
                    image = atlas.GetImage(flag.Value);
                }
                else {
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(AtlasImage));
                }
                // A lookup that produced no image is reported as a missing asset, using the flag's
                // value as the name.
                if (image == null) {
                    ScriptExceptionBuilder.ThrowAssetNotFoundError(statement, flag.Value);
                }
            }

            return image;
        }

        /// <summary>
        /// Reads the clause at the index and hands it to the string overload.
        /// </summary>
        public static bool ParseBoolean(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseBoolean(statement, statement.Args.Clauses[clauseIndex]);
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case, with surrounding whitespace.
        /// A null value fails the parse and takes the script-error path rather than raising
        /// ArgumentNullException.
        /// </summary>
        public static bool ParseBoolean(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (!bool.TryParse(value, out var result)) {
                ScriptExceptionBuilder.ThrowValueParseError(statement, value, typeof(bool));
            }

            return result;
        }

        /// <summary>
        /// An absent flag means false.
        /// </summary>
        public static bool ParseBooleanFlag(Statement statement, string flagName) {

            return ParseBooleanFlag(statement, flagName, false);
        }

        /// <summary>
        /// A flag has three outcomes. If it is absent, the default is kept. If it is present with a
        /// value, the string overload parses that value. If it is present without a value, a
        /// missing-value error is reported. The other flag parsers below follow the same shape.
        /// </summary>
        public static bool ParseBooleanFlag(Statement statement, string flagName, bool defaultValue) {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            bool value = defaultValue;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    value = ParseBoolean(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(bool));
                }
            }

            return value;
        }

        public static Color ParseColor(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseColor(statement, statement.Args.Clauses[clauseIndex]);
        }

        /// <summary>
        /// Accepts one of three color names or integer components written as "r,g,b" or "r,g,b,a".
        /// </summary>
        public static Color ParseColor(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            // Names are compared with exact, case-sensitive equality before any null handling, so
            // "black" does not match here and falls through to the numeric path.
            if (value == "Black") {
                return Color.Black;
            }
            if (value == "White") {
                return Color.White;
            }
            if (value == "Transparent") {
                return Color.Transparent;
            }
            // Null becomes an empty string so that Split can run and the component-count check
            // deals with it instead of a NullReferenceException.
            if (value == null) {
                value = string.Empty;
            }
            var components = value.Split(',');
            if (!GameHelper.IsBetween(components.Length, 3, 4)) {
                ScriptExceptionBuilder.ThrowValueParseError(statement, value, typeof(Color));
            }
            // Each component goes through ParseInt32, so spaces such as in "255, 0, 0" are
            // tolerated and non-integer text is reported against the same statement.
            var r = ParseInt32(statement, components[0]);
            var g = ParseInt32(statement, components[1]);
            var b = ParseInt32(statement, components[2]);
            // Without a fourth component, alpha is 255, which means fully opaque.
            var a = components.Length == 4 ? ParseInt32(statement, components[3]) : 255;
            var color = new Color(r, g, b);
            // Multiplying a Color by a float scales all four channels, giving premultiplied alpha.
            // For example, "255,0,0,128" becomes (255,0,0,255) times about 0.502, which is roughly
            // (128,0,0,128).
            return color * (a / 255.0f);
        }

        /// <summary>
        /// Without a default, a missing flag yields white.
        /// </summary>
        public static Color ParseColorFlag(Statement statement, string flagName) {

            return ParseColorFlag(statement, flagName, Color.White);
        }

        public static Color ParseColorFlag(Statement statement, string flagName, Color defaultValue) {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            Color value = defaultValue;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    value = ParseColor(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(Color));
                }
            }

            return value;
        }

        /// <summary>
        /// Symbols are matched exactly, with no trimming, so " ==" is not recognized. "&lt;=" maps
        /// to the member named LessThan and "&gt;=" to GreaterThan.
        /// </summary>
        public static ComparisonOperator ParseComparisonOperator(Statement statement, string value) {

            switch (value) {

                case "==": return ComparisonOperator.Equality;
                case "!=": return ComparisonOperator.Inequality;
                case "<": return ComparisonOperator.Less;
                case "<=": return ComparisonOperator.LessThan;
                case ">": return ComparisonOperator.Greater;
                case ">=": return ComparisonOperator.GreaterThan;
                default: break;
            }

            // Any other text, including null, is reported as an unrecognized conditional operator.
            ScriptExceptionBuilder.ThrowUnrecognizedConditionalOperatorError(statement, value);

            // code never gets here, but added as super forced early return
            return ComparisonOperator.Equality;
        }

        /// <summary>
        /// The expression syntax is left entirely to DiceRoll.TryParse; a rejected expression is
        /// reported as an invalid roll expression.
        /// </summary>
        public static DiceRoll ParseDiceRoll(Statement statement, string expression) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (expression == null) {
                throw new ArgumentNullException(nameof(expression));
            }

            if (!DiceRoll.TryParse(expression, out DiceRoll diceRoll)) {
                ScriptExceptionBuilder.ThrowInvalidRollExpressionError(statement, expression);
            }

            return diceRoll;
        }

        public static T[] ParseEntities<T>(Statement statement, string value) where T : Entity {

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // Example "a,b,c" yields three names, each resolved by ParseEntity. So "null", "this"
            // and macros are allowed per element, and an element can be null. Names are not
            // trimmed.
            var names = value.Split(',');
            var entities = new T[names.Length];
            for (var i = 0; i < names.Length; i++) {
                entities[i] = ParseEntity<T>(statement, names[i]);
            }

            return entities;
        }

        /// <summary>
        /// Parses an entity frome a statement clause.
        /// </summary>
        public static T ParseEntity<T>(Statement statement, int clauseIndex) where T : Entity {

            // Checks the index and resolves the clause text with the string overload below.
            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseEntity<T>(statement, statement.Args.Clauses[clauseIndex]);
        }

        /// <summary>
        /// Parses an entity of the generic type specified, 
        /// </summary>
        public static T ParseEntity<T>(Statement statement, string name) where T : Entity {

            // 1. Check the explicit 'null' expression that returns a null entity.

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            // Resolution order is: the literal "null", then "this", then an entity macro, then a
            // name lookup. So an entity literally named "null" or "this" is never reached through
            // the name lookup.
            if (name == "null") {
                return null;
            }

            // 2. Check the 'this' keyword. This is only valid inside an entity script and
            // represents the current entity being updated.

            if (name == "this") {

                // "this" needs a script that runs with an entity context; the name comes from
                // statement.Script.EntityName.
                if (!statement.Script.HasEntityContext) {
                    ScriptExceptionBuilder.ThrowParseError(statement, "The 'this' keyword is not available in this script context.");
                }

                // The 'as T' cast turns an entity of another type into null. That null is reported
                // in the same way as a name that matched nothing.
                var entity = GameSession.Current.GetEntity(statement.Script.EntityName) as T;
                if (entity == null) {
                    ScriptExceptionBuilder.ThrowParseError(statement, "The value of 'this' is not of the expected type.");
                }

                return entity;
            }

            // 3. Check for an entity macro name (e.g. $macroName). An entity macro is a variable that stores an entity.
            if (TinyScriptSyntax.IsEntityMacroName(name)) {
                // Macro names are recognized by TinyScriptSyntax and resolved through the
                // session's TinyScript.
                var macro = GameSession.Current.TinyScript.GetEntityMacro(name);
                if (macro == null) {
                    ScriptExceptionBuilder.ThrowParseError(statement, $"The entity macro '{name}' is not valid.");
                }
                if (statement.Script.IsDeclaration) { // macros not allowed in declarations
                    ScriptExceptionBuilder.ThrowParseError(statement, "Declaration scripts do not allow entity macros.");
                }
                // Unlike 'this', a macro that holds an entity of another type is not reported; the
                // cast simply yields null.
                return macro.GetEntity() as T;
            }

            // 4. Call the current session entity lookup service.
            var result = GameSession.Current.GetEntity<T>(name);
            // A null result from the session lookup is reported as an unrecognized entity of type
            // T under the given name.
            if (result == null) {
                ScriptExceptionBuilder.ThrowUnrecognizedEntityError(statement, typeof(T), name);
            }

            return result;
        }

        /// <summary>
        /// Without a default, a missing flag yields null.
        /// </summary>
        public static T ParseEntityFlag<T>(Statement statement, string flagName) where T : Entity {

            return ParseEntityFlag<T>(statement, flagName, null);
        }

        /// <summary>
        /// Follows the optional-flag pattern, with the flag value resolved by the full ParseEntity
        /// rules.
        /// </summary>
        public static T ParseEntityFlag<T>(Statement statement, string flagName, T defaultValue) where T : Entity {

            AssertFlagParserArguments(statement, flagName);

            // a flag is considered optional
            T result = defaultValue;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    result = ParseEntity<T>(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(T));
                }
            }

            return result;
        }

        public static T ParseEnum<T>(Statement statement, int clauseIndex) where T : struct {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseEnum<T>(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static T ParseEnum<T>(Statement statement, string value) where T : struct {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // the Enum class takes care of runtime checking (not compile time) of parameters, 
            // (see page 286, CLR Via C# 3rd Edition, Jeffrey Richter)
            T result;
            // This two-argument Enum.TryParse is case-sensitive. It also accepts numeric text such
            // as "3" and comma-separated member names for flag enums.
            if (!Enum.TryParse(value, out result)) {
                ScriptExceptionBuilder.ThrowValueParseError(statement, value, typeof(T));
            }

            return result;
        }

        /// <summary>
        /// default(T) is the enum value whose number is zero.
        /// </summary>
        public static T ParseEnumFlag<T>(Statement statement, string flagName) where T : struct {

            return ParseEnumFlag<T>(statement, flagName, default(T));
        }

        public static T ParseEnumFlag<T>(Statement statement, string flagName, T defaultValue) where T : struct {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            T value = defaultValue;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    value = ParseEnum<T>(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(T));
                }
            }

            return value;
        }

        public static float ParseFloat(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseFloat(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static float ParseFloat(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            // InvariantCulture makes '.' the decimal separator on every machine.
            // NumberStyles.Float allows a sign, an exponent and surrounding whitespace but not
            // thousands separators, so a comma never belongs to a number and is free to separate
            // components in the array, color, rectangle and vector parsers.
            if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result)) {
                ScriptExceptionBuilder.ThrowValueParseError(statement, value, typeof(float));
            }

            return result;
        }

        public static float[] ParseFloatArray(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseFloatArray(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static float[] ParseFloatArray(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // Example "1.5,2,3" gives {1.5, 2, 3}. An empty entry, as in "1,,2", reaches
            // ParseFloat as an empty string and is reported.
            var strings = value.Split(',');
            var floats = new float[strings.Length];
            for (var i = 0; i < strings.Length; i++) {
                floats[i] = ParseFloat(statement, strings[i]);
            }

            return floats;
        }

        public static float ParseFloatFlag(Statement statement, string flagName) {

            // Without a default, a missing flag yields 0.
            return ParseFloatFlag(statement, flagName, 0.0f);
        }

        public static float ParseFloatFlag(Statement statement, string flagName, float defaultValue) {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            float value = defaultValue;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    value = ParseFloat(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(float));
                }
            }

            return value;
        }

        public static int ParseInt32(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseInt32(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static int ParseInt32(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            // NumberStyles.Integer allows an optional sign and surrounding whitespace with decimal
            // digits only; text outside the int range fails the parse.
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result)) {
                ScriptExceptionBuilder.ThrowValueParseError(statement, value, typeof(int));
            }

            return result;
        }

        public static int[] ParseInt32Array(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseInt32Array(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static int[] ParseInt32Array(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // Example "10,20,30" gives {10, 20, 30}. Each element follows the ParseInt32 rules.
            var strings = value.Split(',');
            var ints = new int[strings.Length];
            for (var i = 0; i < strings.Length; i++) {
                ints[i] = ParseInt32(statement, strings[i]);
            }

            return ints;
        }

        public static int[] ParseInt32ArrayFlag(Statement statement, string flagName) {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            int[] value = new int[0];
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    value = ParseInt32Array(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(int));
                }
            }

            return value;
        }

        public static int ParseInt32Flag(Statement statement, string flagName) {

            // Without a default, a missing flag yields 0.
            return ParseInt32Flag(statement, flagName, 0);
        }

        public static int ParseInt32Flag(Statement statement, string flagName, int defaultValue) {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            int value = defaultValue;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    value = ParseInt32(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(int));
                }
            }

            return value;
        }

        public static Int32Range ParseInt32Range(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseInt32Range(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static Int32Range ParseInt32Range(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            // The range syntax is left to Int32Range.TryParse. A null value takes the same error
            // path.
            if (!Int32Range.TryParse(value, out var result)) {
                ScriptExceptionBuilder.ThrowValueParseError(statement, value, typeof(Int32Range));
            }

            return result;
        }

        public static long ParseInt64(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseInt64(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static long ParseInt64(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            // Same rules as ParseInt32, widened to the long range.
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result)) {
                ScriptExceptionBuilder.ThrowValueParseError(statement, value, typeof(long));
            }

            return result;
        }

        /// <summary>
        /// Parses the name to ensure that it is a valid ID string according to the name validator class.
        /// </summary>
        public static string ParseName(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseName(statement, statement.Args.Clauses[clauseIndex]);
        }

        /// <summary>
        /// Parses an entity name that can be validated against known ID constraints.
        /// </summary>
        public static string ParseName(Statement statement, string name) {

            // Validation is left to NameValidator; on success the name is returned exactly as
            // given.
            var error = NameValidator.Validate(name);
            if (error != NameValidationError.None) {
                ScriptExceptionBuilder.ThrowParseError(statement, NameValidator.GetErrorMessage(error));
            }

            return name;
        }

        public static string ParseNameFlag(Statement statement, string flagName) {

            // Unlike the other flag parsers, this flag is required: an absent flag and a flag
            // without a value both reach the missing-value report, and in the first case the flag
            // passed is null.
            AssertFlagParserArguments(statement, flagName);

            string value = null;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null && flag.HasValue) {
                // The raw flag value is returned.
                value = flag.Value;
            }
            else { // a missing value is considered an error
                ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(string));
            }

            return value;
        }

        public static string[] ParseNames(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // Each comma-separated name must pass ParseName, and the split array is returned as it
            // is, without trimming.
            var components = value.Split(',');
            foreach (var item in components) {
                ParseName(statement, item);
            }

            return components;
        }

        public static string[] ParseNamesFlag(Statement statement, string flagName, string defaultValue) {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            ParseName(statement, defaultValue);
            string[] value = null;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    value = ParseNames(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(string[]));
                }
            }

            // An absent flag yields a one-element array that holds the default.
            if (value == null || value.Length == 0) {
                return new string[] { defaultValue };
            }

            return value;
        }

        public static string ParseQuotedString(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseQuotedString(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static string ParseQuotedString(Statement statement, string value) {

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // The literal "null" is tested before trimming and gives an empty string, not null.
            if (value == "null") {
                return string.Empty;
            }

            value = value.Trim();
            // After trimming, the text must both begin and end with a double quote.
            if (!value.StartsWith("\"", StringComparison.OrdinalIgnoreCase) ||
                !value.EndsWith("\"", StringComparison.OrdinalIgnoreCase)) {
                ScriptExceptionBuilder.ThrowInvalidStringError(statement, value);
            }

            // The outer quotes are stripped, then each "[quote]" token becomes a literal double
            // quote. For example, the quoted text Say [quote]hi[quote] becomes Say "hi".
            return RemoveQuotes(value).Replace("[quote]", "\"");
        }

        public static Polygon ParsePolygon(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParsePolygon(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static Polygon ParsePolygon(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // Points are separated by ';' and each point is "x,y". For example, "0,0;10,0;10,10"
            // gives a three-vertex polygon.
            return new Polygon(ParseVector2Array(statement, value));
        }

        public static Vector2 ParsePosition(Statement statement, int clauseIndex, Vector2 defaultValue) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParsePosition(statement, statement.Args.Clauses[clauseIndex], defaultValue);
        }

        public static Vector2 ParsePosition(Statement statement, string value, Vector2 defaultValue) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            // The default fills in an "x" or "y" placeholder component; see the ParseVector2
            // string overload.
            return ParseVector2(statement, value, defaultValue);
        }

        public static string ParsePropertyValues(string text) {

            // Placeholders look like "{entity.Property}".
            if (text == null) {
                throw new ArgumentNullException(nameof(text));
            }

            // call the property value parser until all property
            // values in the current text have been parsed
            while (TryParsePropertyValue(text, out var key, out var value)) {
                // string.Replace swaps every occurrence of the placeholder. Each pass handles only
                // the first brace pair, so the loop stops at the first pair that cannot be
                // resolved and any later placeholders stay as written.
                text = text.Replace(key, value);
            }

            return text;
        }

        public static Rectangle ParseRectangle(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseRectangle(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static Rectangle ParseRectangle(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // Exactly four integers are required. For example, "10,20,64,32" gives X 10, Y 20,
            // Width 64 and Height 32.
            var components = value.Split(',');
            if (components.Length != 4) {
                ScriptExceptionBuilder.ThrowValueParseError(statement, value, typeof(Rectangle));
            }

            int x = ParseInt32(statement, components[0]);
            int y = ParseInt32(statement, components[1]);
            int width = ParseInt32(statement, components[2]);
            int height = ParseInt32(statement, components[3]);

            return new Rectangle(x, y, width, height);
        }

        public static RectangleF ParseRectangleF(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseRectangleF(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static RectangleF ParseRectangleF(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // Same layout as ParseRectangle, with the components read by ParseFloat.
            var components = value.Split(',');
            if (components.Length != 4) {
                ScriptExceptionBuilder.ThrowValueParseError(statement, value, typeof(RectangleF));
            }

            var x = ParseFloat(statement, components[0]);
            var y = ParseFloat(statement, components[1]);
            var width = ParseFloat(statement, components[2]);
            var height = ParseFloat(statement, components[3]);

            return new RectangleF(x, y, width, height);
        }

        public static Script ParseRoutine(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseRoutine(statement, statement.Args.Clauses[clauseIndex]);
        }

        /// <summary>
        /// Parses the name of a routine script and returns the routine.
        /// </summary>
        public static Script ParseRoutine(Statement statement, string name) {

            // The literal "null" means no routine.
            if (name == "null") {
                return null;
            }

            // The name must satisfy the name rules before the library is searched.
            ParseName(statement, name);

            var result = GameSession.Current.ScriptLibrary.GetRoutine(name);
            if (result == null) {
                ScriptExceptionBuilder.ThrowUnrecognizedScriptError(statement, name);
            }

            // The type of the returned script is checked as well, so a script that is not a
            // Routine is reported.
            if (result.ScriptType != ScriptType.Routine) {
                ScriptExceptionBuilder.ThrowParseError(statement, "The script is not a routine.");
            }

            return result;
        }

        public static Script ParseRoutineFlag(Statement statement, string flagName) {

            return ParseRoutineFlag(statement, flagName, null);
        }

        public static Script ParseRoutineFlag(Statement statement, string flagName, Script defaultValue) {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            Script value = defaultValue;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    value = ParseRoutine(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(Script));
                }
            }

            return value;
        }

        public static SoundCue ParseSoundCue(Statement statement, string name) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (name == null) {
                throw new ArgumentNullException(nameof(name));
            }

            // The literal "null" means no cue; it is tested only after the null argument checks.
            if (name == "null") {
                return null;
            }

            // Cues are looked up by name in the session's content library.
            var result = GameSession.Current.ContentLibrary.GetSoundCue(name);
            if (result == null) {
                ScriptExceptionBuilder.ThrowSoundCueNotFoundError(statement, name);
            }

            return result;
        }

        public static string ParseStringFlag(Statement statement, string flagName) {

            return ParseStringFlag(statement, flagName, string.Empty);
        }

        public static string ParseStringFlag(Statement statement, string flagName, string defaultValue) {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            string value = defaultValue;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    // The raw flag value is used, with no quote handling and no name validation.
                    value = flag.Value;
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(string));
                }
            }

            return value;
        }

        public static string[] ParseTags(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // Tags are separated by commas and are not trimmed.
            var tags = value.Split(',');
            foreach (var item in tags) {

                // Note that a '!' before the tag name is valid, so we trim it off here
                // in order to check the tag name.
                var tag = item;
                // Only the local copy loses its '!', so the returned array keeps the prefixes. For
                // example, "!hidden,boss" is returned as written, while "hidden" and "boss" are
                // the names checked.
                if (tag.StartsWith("!", StringComparison.Ordinal)) {
                    tag = tag[1..];
                }

                // all tags must have been declared to prevent typos, etc.
                if (!GameSession.Current.TinyScript.IsTagDefined(tag)) {
                    ScriptExceptionBuilder.ThrowUndeclaredTagError(statement, tag);
                }

                // Tags are pseudo event IDs and must go through the ID name rules.
                ParseName(statement, tag);
            }

            return tags;
        }

        public static string[] ParseTagsFlag(Statement statement, string flagName) {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            string[] value = null;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    value = ParseTags(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(string[]));
                }
            }

            return value;
        }

        /// <summary>
        /// Parses an x, y expression into a Vector2.
        /// </summary>
        /// <param name="statement">Source statement for the expression.</param>
        /// <param name="clauseIndex">Clause index containing the expression.</param>
        public static Vector2 ParseVector2(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            // With no default, an "x" or "y" placeholder becomes 0.
            return ParseVector2(statement, clauseIndex, null);
        }

        /// <summary>
        /// Parses an x, y expression into a Vector2.
        /// </summary>
        /// <param name="statement">Source statement for the expression.</param>
        /// <param name="clauseIndex">Clause index containing the expression.</param>
        public static Vector2 ParseVector2(Statement statement, int clauseIndex, Vector2? defaultValue) {

            AssertClauseIndexArguments(statement, clauseIndex);
            // Reads the clause at the index and passes the default along to the string overload.
            return ParseVector2(statement, statement.Args.Clauses[clauseIndex], defaultValue);
        }

        /// <summary>
        /// Parses an x, y string expression into a Vector2.
        /// </summary>
        /// <param name="statement">Source statement for the expression.</param>
        /// <param name="value">The expression to parse.</param>
        public static Vector2 ParseVector2(Statement statement, string value) {

            // With no default, an "x" or "y" placeholder becomes 0.
            return ParseVector2(statement, value, null);
        }

        /// <summary>
        /// Parses an x, y string expression into a Vector2.
        /// </summary>
        /// <param name="statement">Source statement for the expression.</param>
        /// <param name="value">The expression to parse.</param>
        public static Vector2 ParseVector2(Statement statement, string value, Vector2? defaultValue) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // Exactly two comma-separated components are required.
            var components = value.Split(',');
            if (components.Length != 2) {
                ScriptExceptionBuilder.ThrowValueParseError(statement, value, typeof(Vector2));
            }

            float x;
            // A component that reads "x" or "y" after trimming takes that component from the
            // default, or 0 without one. For example, "x, 32" with default (10,5) gives (10,32).
            if (components[0].Trim() == "x") {
                x = defaultValue != null ? defaultValue.Value.X : 0.0f;
            }
            else {
                x = ParseFloat(statement, components[0]);
            }

            float y;
            if (components[1].Trim() == "y") {
                y = defaultValue != null ? defaultValue.Value.Y : 0.0f;
            }
            else {
                y = ParseFloat(statement, components[1]);
            }

            return new Vector2(x, y);
        }

        public static Vector2[] ParseVector2Array(Statement statement, int clauseIndex) {

            AssertClauseIndexArguments(statement, clauseIndex);
            return ParseVector2Array(statement, statement.Args.Clauses[clauseIndex]);
        }

        public static Vector2[] ParseVector2Array(Statement statement, string value) {

            if (statement == null) {
                throw new ArgumentNullException(nameof(statement));
            }

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // Points are separated by ';'. No default is passed, so "x" or "y" placeholders become
            // 0.
            var strings = value.Split(';');
            var vector2s = new Vector2[strings.Length];
            for (var i = 0; i < vector2s.Length; i++) {
                vector2s[i] = ParseVector2(statement, strings[i]);
            }

            return vector2s;
        }

        public static Vector2 ParseVector2Flag(Statement statement, string flagName) {

            // Without a default, a missing flag yields Vector2.Zero.
            return ParseVector2Flag(statement, flagName, Vector2.Zero);
        }

        public static Vector2 ParseVector2Flag(Statement statement, string flagName, Vector2 defaultValue) {

            AssertFlagParserArguments(statement, flagName);

            // note that a missing flag is considered optional
            Vector2 value = defaultValue;
            var flag = statement.Args.Flags.GetFlag(flagName);
            if (flag != null) { // the flag exists, check if it has a value
                if (flag.HasValue) {
                    // The flag value is parsed without defaultValue, so an "x" or "y" placeholder
                    // in it becomes 0 rather than taking the default's component.
                    value = ParseVector2(statement, flag.Value);
                }
                else { // a missing value is considered an error
                    ScriptExceptionBuilder.ThrowMissingFlagValueError(statement, flag, typeof(Vector2));
                }
            }

            return value;
        }

        /// <summary>
        /// Removes surrounding quotes from a string.
        /// </summary>
        /// <param name="value">The string to unquote.</param>
        public static string RemoveQuotes(string value) {

            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }

            // The text is trimmed before the first character is examined.
            value = value.Trim();
            if (value[0] == '\"') {
                value = value[1..];
            }
            // If any quote remains anywhere in the text, the last character is dropped. For quoted
            // abc, the leading quote goes in the step above and the trailing one here, leaving
            // abc.
            if (value.LastIndexOf('\"') != -1) {
                value = value.Substring(0, value.Length - 1);
            }

            return value;
        }

        /// <summary>
        /// Determines if the provided name is part of a property expression.
        /// </summary>
        /// <param name="expression">The expression to inspect.</param>
        public static bool TryParsePropertyExpression(Statement statement, string expression, out object instance, out TinyProperty property) {

            // Both outputs start as null, so a false return leaves them unset.
            instance = null;
            property = null;

            // The overall "name.Property" shape is checked by TinyScriptSyntax before any
            // splitting.
            if (!TinyScriptSyntax.IsPropertyExpression(expression)) {
                return false;
            }

            // The first segment names the instance and the second names the property.
            var items = expression.Split('.');
            // Enum ToString gives the member name, so a first segment of exactly "Session" selects
            // the game session itself instead of an entity.
            if (items[0] == CodingContext.Session.ToString()) {
                instance = GameSession.Current;
            }
            else {
                // Otherwise the full ParseEntity rules apply, including "this" and macros. An
                // unknown name is reported there rather than turned into a false return.
                instance = ParseEntity<Entity>(statement, items[0]);
            }
            // A first segment of "null" gives a null instance and so a false return.
            if (instance == null) {
                return false;
            }

            // The property is looked up by the instance's runtime type and the second segment.
            property = GameSession.Current.TinyScript.GetProperty(instance.GetType(), items[1]);

            return property != null;
        }

        #endregion
    }

    #endregion
}
