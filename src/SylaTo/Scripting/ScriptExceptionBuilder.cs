/*
 * Turns script parsing failures into an InvalidOperationException whose message has four labelled
 * lines: the source file, the script's full name, the offending source line and the error text.
 * Nearly every helper builds a specific error sentence and passes it to ThrowParseError(Statement,
 * string), which checks its arguments and does the throwing. ThrowParseError(Script, string,
 * string) and ThrowUnrecognizedTokenError take a Script and a raw source line instead, for callers
 * that have no Statement. Every public method ends by throwing, either ArgumentNullException or
 * InvalidOperationException, and none returns normally. Because they are declared void, the
 * compiler still treats a call as a path that can continue.
 */
using System;


namespace SylaTo.Scripting
{
	/// <summary>
	/// Stateless, so any parser code may call these helpers directly. Name arguments that are not
	/// null-checked are concatenated as empty text when null, following C# string concatenation.
	/// </summary>
	public static class ScriptExceptionBuilder
	{        
        public static void ThrowAssetNotFoundError(Statement statement, string assetName)
        {
            // A null statement is rejected by ThrowParseError, so this helper needs no check of
            // its own.
            string exceptionMessage = "The asset '" + assetName + "' does not exist in the content library.";
            ThrowParseError(statement, exceptionMessage);
        }
        
        public static void ThrowClauseError(Statement statement)
        {
            // The check must come before ClauseCount is read below, or a null statement would fail
            // with a NullReferenceException instead of ArgumentNullException.
            if (statement == null)
            {
                throw new ArgumentNullException("statement");
            }

            // With ClauseCount = 3 the error text becomes "You must specify 3 clause(s).".
            ThrowParseError(statement, string.Format("You must specify {0} clause(s).", statement.ClauseCount));
        }

        public static void ThrowDuplicatedDynamicName(Statement statement, string entityName)
        {
            if (statement == null)
            {
                throw new ArgumentNullException("statement");
            }

            // Unlike most helpers here, a null entity name is rejected rather than shown as empty
            // quotes.
            if (entityName == null)
            {
                throw new ArgumentNullException("entityName");
            }

            ThrowParseError(statement, "A dynamic entity named '" + entityName + "' already exists.");            
        }

        public static void ThrowEndlessLoopError(Statement statement)
        {            
            ThrowParseError(statement, "Endless loop condition.");
        }

        public static void ThrowLightAreaNotFoundError(Statement statement, string name)
        {                        
            ThrowParseError(statement, "The light area '" + name + "' does not exist.");
        }

        public static void ThrowNotInstantiableError(Statement statement, string name)
        {
            string exceptionMessage = "The thing '" + name + "' cannot create dynamic instances. Use the 'Instantiable' keyword.";
            ThrowParseError(statement, exceptionMessage);            
        }

        public static void ThrowInvalidOperationError(Statement statement, string message)
        {
            // Passes the caller's text unchanged, so a null message ends in
            // ArgumentNullException("message") from ThrowParseError, not the
            // InvalidOperationException.
            ThrowParseError(statement, message);
        }

        public static void ThrowInvalidStringError(Statement statement, string value)
        {
            ThrowParseError(statement, "'" + value + "' is not a valid string.");
        }

        /// <summary>
        /// Central formatter for errors tied to a Statement; the file and script names come from
        /// statement.Script and the line text from statement.Source.
        /// </summary>
        public static void ThrowParseError(Statement statement, string message)
        {
            if (statement == null)
            {
                throw new ArgumentNullException("statement");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // The parts are joined with "\n", so a message reads like "Source File: a.txt\nScript:
            // A\nSource Line: x\nError: Endless loop condition.".
            throw new InvalidOperationException(                
                "Source File: " + statement.Script.SourceFile
                + "\nScript: " + statement.Script.FullName
                + "\nSource Line: " + statement.Source
                + "\nError: " + message);
        }

        /// <summary>
        /// Overload for failures found before a Statement exists. It checks only the script, so a
        /// null sourceLine or message appears as empty text after its label.
        /// </summary>
        public static void ThrowParseError(Script script, string sourceLine, string message)
        {
            if (script == null)
            {
                throw new ArgumentNullException("script");
            }
            
            throw new InvalidOperationException(
                "Source File: " + script.SourceFile
                + "\nScript: " + script.FullName
                + "\nSource Line: " + sourceLine
                + "\nError: " + message);
        }

        public static void ThrowSongNotRegisteredError(Statement statement, string songName)
        {
            string exceptionMessage = "The song '" + songName + "' is not registered.";
            ThrowParseError(statement, exceptionMessage);
        }


        public static void ThrowSoundCueNotFoundError(Statement statement, string name)
        {
            string exceptionMessage = "The soundcue '" + name + "' does not exist.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowUnrecognizedAchievementError(Statement statement, string achievementName)
        {
            string exceptionMessage = "The achievement '" + achievementName + "' is not declared.";
            ThrowParseError(statement, exceptionMessage);
        }

        /// <summary>
        /// Builds the same four-line layout inline instead of calling the Script overload. The
        /// Error line is "Unrecognized token 'tok'." for a token of tok.
        /// </summary>
        public static void ThrowUnrecognizedTokenError(Script script, string source, string token)
        {
            if (script == null)
            {
                throw new ArgumentNullException("script");
            }
                        
            string exceptionMessage = "Unrecognized token '" + token + "'.";
            throw new InvalidOperationException(
                "Source File: " + script.SourceFile
                + "\nScript: " + script.FullName
                + "\nSource Line: " + source
                + "\nError: " + exceptionMessage);
        }

        public static void ThrowUnrecognizedEntityError(Statement statement, Type expectedType, string entityName)
        {
            if (statement == null)
            {
                throw new ArgumentNullException("statement");
            }

            // The check is needed because expectedType.Name is read when building the message.
            if (expectedType == null)
            {
                throw new ArgumentNullException("expectedType");
            }

            // For expectedType = typeof(string) and entityName "x", the text begins "There is no
            // 'String' named 'x'." and then lists possible causes on a new line.
            string exceptionMessage = "There is no '" + expectedType.Name + "' named '" + entityName + "'. Possible causes:\nThe entity is not defined or mispelled or the declaration script has not been added as a source file.";
            ThrowParseError(statement, exceptionMessage);            
        }

        public static void ThrowUnrecognizedConstantError(Statement statement, string constantName)
        {
            string exceptionMessage = "The constant '" + constantName + "' is not declared.";
            ThrowParseError(statement, exceptionMessage);            
        }

        public static void ThrowUnrecognizedFlagError(Statement statement, string flagName)
        {
            string exceptionMessage = "'" + flagName + "' is not a valid flag.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowInvalidConstantNameError(Statement statement, string constantName)
        {
            // The message only states the '%' prefix rule; the name is not tested here, so callers
            // decide when it applies.
            string exceptionMessage = "'" + constantName + "' is not a valid constant name. Constant names must start with the '%' prefix";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowInvalidPropertyExpressionError(Statement statement, string expression)
        {
            string exceptionMessage = "'" + expression + "' is not a valid property expression.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowInvalidPropertyType(Statement statement, string propertyName, Type expectedType)
        {
            // expectedType is checked here because its Name is read below. A null statement is
            // left for ThrowParseError to reject.
            if (expectedType == null)
            {
                throw new ArgumentNullException("expectedType");
            }

            string exceptionMessage = "The '" + propertyName + "' property must be of type " + expectedType.Name + ".";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowInvalidRollExpressionError(Statement statement, string expression)
        {
            string exceptionMessage = "'" + expression + "' is not a valid roll expression.";
            ThrowParseError(statement, exceptionMessage);
        }

        /// <summary>
        /// All three arguments are dereferenced, either here (flag.Name, expectedValueType.Name) or
        /// in ThrowParseError, so each is checked up front.
        /// </summary>
        public static void ThrowMissingFlagValueError(Statement statement, StatementFlag flag, Type expectedValueType)
        {
            if (statement == null)
            {
                throw new ArgumentNullException("statement");
            }

            if (flag == null)
            {
                throw new ArgumentNullException("flag");
            }

            if (expectedValueType == null)
            {
                throw new ArgumentNullException("expectedValueType");
            }

            string exceptionMessage = "The flag '" + flag.Name + "' must specify a value of type '" + expectedValueType.Name + "'.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowThingHasNoStateCapabilities(Statement statement, string thingName)
        {
            // The thing name is not wrapped in quotes, unlike the other messages, and a null name
            // leaves the sentence starting with " has no state capabilities".
            string exceptionMessage = thingName + " has no state capabilities. [IThingState] interface is not implemented.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowUnrecognizedKeywordError(Statement statement, string value)
        {
            string exceptionMessage = "'" + value + "' is not a valid keyword.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowUnrecognizedConditionalOperatorError(Statement statement, string op)
        {
            string exceptionMessage = "'" + op + "' is not a valid conditional operator.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowUnrecognizedPropertyError(Statement statement, string propertyName)
        {
            string exceptionMessage = "The '" + propertyName + "' property does not exist or is not supported by the scripting engine.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowUnrecognizedRoomError(Statement statement, string roomName)
        {
            string exceptionMessage = "The '" + roomName + "' room does not exist.";
            ThrowParseError(statement, exceptionMessage);            
        }

        public static void ThrowUnrecognizedScriptError(Statement statement, string scriptName)
        {
            string exceptionMessage = "The '" + scriptName + "' script does not exist.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowUnrecognizedThingError(Statement statement, string thingName)
        {
            string exceptionMessage = "The '" + thingName + "' thing does not exist.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowUndeclaredStateError(Statement statement, string stateName)
        {
            string exceptionMessage = "The state '" + stateName + "' is not declared.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowUndeclaredTagError(Statement statement, string tag)
        {
            string exceptionMessage = "The tag '" + tag + "' is not declared.";
            ThrowParseError(statement, exceptionMessage);
        }

        public static void ThrowUnrecognizedValueError(Statement statement, string value)
        {
            string exceptionMessage = "'" + value + "' is not a valid value.";
            ThrowParseError(statement, exceptionMessage);            
        }

        public static void ThrowValueParseError(Statement statement, string value, Type expectedType)
        {
            // The type is needed for its Name. A null statement is left to ThrowParseError.
            if (expectedType == null)
            {
                throw new ArgumentNullException("expectedType");
            }

            // Replacing null with the empty string makes the message read "'' cannot be parsed as
            // ..." instead of leaving the quotes unexplained.
            if (value == null)
            {
                value = string.Empty;
            }

            string exceptionMessage = "'" + value + "' cannot be parsed as '" + expectedType.Name + "' value.";
            ThrowParseError(statement, exceptionMessage);
        }

        /// <summary>
        /// The bounds are only reported. The value is compared with them elsewhere, and it is not
        /// part of the message.
        /// </summary>
        public static void ThrowValueOutOfRangeError(Statement statement, float minValue, float maxValue)
        {
            // string.Format uses the current culture, so minValue = 0 and maxValue = 1.5 give
            // "between 0 and 1.5" under an invariant or English culture but may show "1,5" under
            // others.
            string exceptionMessage = string.Format("Value is out of range. Valid range is between {0} and {1}.", minValue, maxValue);
            ThrowParseError(statement, exceptionMessage);
        }

    }  
}
