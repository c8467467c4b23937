/*
 * Adds string helpers for turning camel case into spaced words, culture-aware substring search,
 * checking that open and close characters pair up, and replacing a set of characters. Every method
 * rejects a null receiver through ThrowIf.ParamNull.
 */
using System;
using System.Text;

namespace IXVEVO.PdsmqOldManaged.Common
{
    // ReSharper disable once InconsistentNaming
    internal static class StringExtensions
    {
        #region Internal Methods

        internal static string CamelCaseToHuman(this string instance)
        {
            ThrowIf.ParamNull(instance, "instance");

            var humanReadable = new StringBuilder();
            // A space goes in only where a lowercase letter meets an uppercase one, so
            // "camelCaseName" becomes "camel Case Name" while "HTTPServer" stays unchanged.
            for (var ii = 0; ii < instance.Length; ++ii)
            {
                var currChar = instance[ii];
                humanReadable.Append(currChar);
                if (Char.IsLower(currChar) && ii + 1 < instance.Length && Char.IsUpper(instance[ii + 1]))
                {
                    // Next char is uppercase
                    humanReadable.Append(' ');
                }
            }

            return humanReadable.ToString();
        }

        public static bool Contains(this string instance, string value, StringComparison comparisonType)
        {
            ThrowIf.ParamNull(instance, "instance");
            ThrowIf.ParamNull(value, "value");

            // An empty value is found at index 0, so it always yields true.
            return instance.IndexOf(value, comparisonType) >= 0;
        }

        internal static bool IsBalanced(this string instance, char startChar, char endChar)
        {
            ThrowIf.ParamNull(instance, "instance");

            if (startChar == endChar)
            {
                throw new ArgumentOutOfRangeException("endChar",
                    Properties.Resources.StartAndEndAreIdentical);
            }

            var balance = 0;
            foreach (var currChar in instance)
            {
                if (currChar == startChar)
                {
                    ++balance;
                }
                else if (currChar == endChar)
                {
                    --balance;
                }

                // A close character before its opener, as in ")(", drops the count below zero and
                // fails at once, even though the totals match.
                if (balance < 0)
                {
                    return false;
                }
            }

            // "(a)(b" ends with balance 1 and returns false; an empty string returns true.
            return balance == 0;
        }

        internal static string ReplaceAny(this string instance, char[] illegalChars, char replaceWith = '_')
        {
            ThrowIf.ParamNull(instance, "instance");
            ThrowIf.ParamNull(illegalChars, "illegalChars");

            // Each occurrence becomes one replaceWith, so "a/b\c" with '/' and '\' gives "a_b_c".
            // An empty illegalChars array makes Split break on white space instead.
            var fragments = instance.Split(illegalChars);
            return String.Join(replaceWith.ToString(), fragments);
        }

        #endregion Internal Methods
    }
}
