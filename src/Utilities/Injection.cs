/*
 * Character-class checks and numeric parse tests on strings. Each check either scans characters or
 * attempts a Convert call, and every method reports its result as a bool.
 */
using System;

namespace Filter.Utilities
{
    class Injection
    {
        /// <summary>
        /// Returns true at the first character that is neither a letter or digit nor in the allowed
        /// punctuation set, and passes that character back. For example, "hi%" yields '%'.
        /// char.IsLetterOrDigit accepts any Unicode letter, so "é" is allowed.
        /// </summary>
        public static bool ContainsInvalidSymbol(string Message, out char InvalidSymbol)
        {
            foreach (char Item in Message)
            {
                if ((!char.IsLetterOrDigit(Item)) && (Item != '\'') && (Item != ' ') && (Item != '#') && (Item != '$') && (Item != '.') &&
                    (Item != ',') && (Item != '!') && (Item != '@') && (Item != '^') && (Item != '&') && (Item != '*') && (Item != ':') && (Item != ';') && (Item != '\\')
                    && (Item != '-') && (Item != '_') && (Item != '+') && (Item != '=') && (Item != '"') && (Item != '<') && (Item != '>') && (Item != '/') && (Item != '~')
                    && (Item != '?') && (Item != '[') && (Item != ']') && (Item != '(') && (Item != ')'))
                {
                    InvalidSymbol = Item;
                    return true;
                }
            }
            // The out parameter must be assigned on every path, so '.' is set when nothing was
            // found. Only the return value says whether a symbol was found.
            InvalidSymbol = '.';
            return false;
        }

        /// <summary>
        /// An empty string returns true, because the loop never runs.
        /// </summary>
        public static bool IsOnlyLetterOrDigit(string Message)
        {
            foreach (char Item in Message)
            {
                if (char.IsLetterOrDigit(Item) == false)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Empty input returns true. char.IsDigit also accepts non-ASCII decimal digits, so this
        /// can pass where IsInt32 fails.
        /// </summary>
        public static bool IsOnlyDigit(string Message)
        {
            foreach (char Item in Message)
            {
                if (char.IsDigit(Item) == false)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Convert.ToInt16 throws FormatException on non-numeric text and OverflowException outside
        /// -32768..32767, and the catch turns any failure into false. A null string converts to 0
        /// and counts as valid.
        /// </summary>
        public static bool IsInt16(string Message)
        {
            try
            {
                Convert.ToInt16(Message);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Same test over the Int32 range, so "40000" passes here but fails IsInt16.
        /// </summary>
        public static bool IsInt32(string Message)
        {
            try
            {
                Convert.ToInt32(Message);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
