/*
 * Guard helpers check an argument or a new property value and either throw the matching Argument
 * exception or return the value unchanged, so a check and an assignment fit in one expression.
 * Each Param method takes the parameter name explicitly. Each Prop method relies on
 * CallerMemberName for the name of the calling property and falls back to MissingPropName when
 * null is passed. Apart from ParamFalse, both families forward to one private method per rule, so
 * each message and bound is defined once. DebuggerStepThrough on the class keeps the debugger from
 * stepping into these checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace IXVEVO.PdsmqOldManaged.Common
{
    // Some notes on assertions:
    //  1) It's common practice (need reference) to guard all public methods against invalid parameters, though protected
    //     and private methods are left unguarded
    //  2) There is a bit of ongoing debate regarding whether to use guard clauses in a property setter. Those in the
    //     affirmative note that setters can have an erroneous state like any other method and thus should be treated in
    //     the same fashion; those who respond negatively contend that it would require a programmer to catch exceptions
    //     from a large number of setters and deal with them one at a time.
    //
    // Just because something is private to this assembly doesn't mean that there isn't an MSFT attribute that we might
    // miss out on. Lift and shift.
    [DebuggerStepThrough]
    internal static class ThrowIf
    {
        #region Internal Methods

        // Invalid
        internal static Uri ParamInvalid(Uri paramValue, string paramName)
        {
            // Only absolute http, https or file URIs pass. ThrowIfInvalid shows the order of the
            // checks.
            return ThrowIfInvalid(paramValue, paramName);
        }

        // Null
        internal static T ParamNull<T>(T paramValue, string paramName)
        {
            // Returning the value allows field = ThrowIf.ParamNull(arg, "arg"). A non-nullable
            // value type can never equal null, so it always passes.
            return ThrowIfNull(paramValue, paramName);
        }

        // NullOrEmpty
        internal static string ParamNullOrEmpty(string paramValue, string paramName)
        {
            // Null throws ArgumentNullException and "" throws ArgumentException, so callers can
            // tell them apart. A string of only spaces passes here, unlike with
            // ParamNullOrWhiteSpace.
            return ThrowIfNullOrEmpty(paramValue, paramName);
        }

        // NullOrEmpty (generic)
        internal static T ParamNullOrEmpty<T>(T paramValue, string paramName) where T : ICollection
        {
            // Emptiness is decided by ICollection.Count, so a list of zero items throws while a
            // list holding only nulls passes.
            return ThrowIfNullOrEmpty(paramValue, paramName);
        }

        // NullEmptyOrContainsNull (generic)
        internal static T1 ParamNullEmptyOrContainsNull<T1, T2>(T1 paramValue, string paramName) where T1 : ICollection<T2>
                                                                                                  where T2 : class
        {
            // T2 appears only in a constraint, so it cannot be inferred and must be written out,
            // as in ParamNullEmptyOrContainsNull<List<string>, string>(names, "names").
            return ThrowIfNullEmptyOrContainsNull<T1, T2>(paramValue, paramName);
        }

        // NullOrWhiteSpace
        internal static string ParamNullOrWhiteSpace(string paramValue, string paramName)
        {
            // Rejects null, "" and strings made only of white space, such as three spaces. Null
            // still gets ArgumentNullException rather than ArgumentException.
            return ThrowIfNullOrWhiteSpace(paramValue, paramName);
        }

        // Compares
        internal static T ParamLessThan<T>(T paramValue, T min, string paramName) where T : IComparable<T>
        {
            // min is inclusive: ParamLessThan(5, 5, "n") returns 5, while ParamLessThan(4, 5, "n")
            // throws.
            return ThrowIfLessThan(paramValue, min, paramName);
        }
        /// <summary>
        /// minLimit is exclusive, so ParamLessThanOrEqualTo(count, 0, "count") accepts 1 but
        /// rejects 0.
        /// </summary>
        internal static T ParamLessThanOrEqualTo<T>(T paramValue, T minLimit, string paramName) where T : IComparable<T>
        {
            return ThrowIfLessThanOrEqualTo(paramValue, minLimit, paramName);
        }
        /// <summary>
        /// maxLimit is exclusive, which fits index checks: with a length of 3,
        /// ParamGreaterThanOrEqualTo(index, 3, "index") accepts 2 and rejects 3.
        /// </summary>
        internal static T ParamGreaterThanOrEqualTo<T>(T paramValue, T maxLimit, string paramName) where T : IComparable<T>
        {
            return ThrowIfGreaterThanOrEqualTo(paramValue, maxLimit, paramName);
        }

        /// <summary>
        /// max is inclusive: a value equal to max is returned, and only a larger one throws.
        /// </summary>
        internal static T ParamGreaterThan<T>(T paramValue, T max, string paramName) where T : IComparable<T>
        {
            return ThrowIfGreaterThan(paramValue, max, paramName);
        }

        /// <summary>
        /// Both ends are inclusive, so with min 1 and max 10 the values 1 and 10 pass while 0 and
        /// 11 throw.
        /// </summary>
        internal static T ParamOutOfRange<T>(T paramValue, T min, T max, string paramName) where T : IComparable<T>
        {
            return ThrowIfOutOfRange(paramValue, min, max, paramName);
        }

        // Enums
        internal static T ParamUndefined<T>(T paramValue, string paramName) where T : struct
        {
            // The value must match a declared member, so an unlisted integer cast to the enum
            // throws.
            return ThrowIfUndefined(paramValue, paramName);
        }

        // Boolean
        public static void ParamFalse(bool value, string name)
        {
            // Unlike the other guards, this one returns nothing and builds its message inline, so
            // it can only stand as a statement.
            if (!value)
            {
                throw new ArgumentOutOfRangeException(name, string.Format("{0} is false", name));
            }
        }

        // Invalid
        internal static Uri PropInvalid(Uri newValue, [CallerMemberName] string propName = null)
        {
            // Inside a setter, CallerMemberName supplies the property's name, so the setter passes
            // only its new value. The ?? covers a caller that passes null for the name on purpose.
            return ThrowIfInvalid(newValue, propName ?? MissingPropName);
        }

        // Null
        internal static T PropNull<T>(T newValue, [CallerMemberName] string propName = null)
        {
            // Like ParamNull, but the exception carries the calling property's name.
            return ThrowIfNull(newValue, propName ?? MissingPropName);
        }

        // NullOrEmpty
        internal static string PropNullOrEmpty(string newValue, [CallerMemberName] string propName = null)
        {
            // Same null-versus-empty distinction as ParamNullOrEmpty, reported against the
            // property name.
            return ThrowIfNullOrEmpty(newValue, propName ?? MissingPropName);
        }

        // NullOrEmpty (generic)
        internal static T PropNullOrEmpty<T>(T newValue, [CallerMemberName] string propName = null) where T : ICollection
        {
            return ThrowIfNullOrEmpty(newValue, propName ?? MissingPropName);
        }

        // NullEmptyOrContainsNull (generic)
        internal static T1 PropNullEmptyOrContainsNull<T1, T2>(T1 newValue, [CallerMemberName] string propName = null) 
            where T1 : ICollection<T2> where T2 : class
        {
            // As with the Param form, T2 must be given explicitly because nothing in the argument
            // list lets it be inferred.
            return ThrowIfNullEmptyOrContainsNull<T1, T2>(newValue, propName ?? MissingPropName);
        }

        // NullOrWhiteSpace
        internal static string PropNullOrWhiteSpace(string newValue, [CallerMemberName] string propName = null)
        {
            return ThrowIfNullOrWhiteSpace(newValue, propName ?? MissingPropName);
        }

        // Compare
        internal static T PropLessThan<T>(T newValue, T min, [CallerMemberName] string propName = null) where T : IComparable<T>
        {
            // Same inclusive minimum as ParamLessThan.
            return ThrowIfLessThan(newValue, min, propName ?? MissingPropName);
        }
        /// <summary>
        /// Same exclusive minimum as ParamLessThanOrEqualTo.
        /// </summary>
        internal static T PropLessThanOrEqualTo<T>(T newValue, T minLimit, [CallerMemberName] string propName = null) where T : IComparable<T>
        {
            return ThrowIfLessThanOrEqualTo(newValue, minLimit, propName ?? MissingPropName);
        }
        /// <summary>
        /// Same exclusive maximum as ParamGreaterThanOrEqualTo.
        /// </summary>
        internal static T PropGreaterThanOrEqualTo<T>(T newValue, T maxLimit, [CallerMemberName] string propName = null) where T : IComparable<T>
        {
            return ThrowIfGreaterThanOrEqualTo(newValue, maxLimit, propName ?? MissingPropName);

        }
        internal static T PropGreaterThan<T>(T newValue, T max, [CallerMemberName] string propName = null) where T : IComparable<T>
        {
            return ThrowIfGreaterThan(newValue, max, propName ?? MissingPropName);
        }
        /// <summary>
        /// Same inclusive range as ParamOutOfRange.
        /// </summary>
        internal static T PropOutOfRange<T>(T newValue, T min, T max, [CallerMemberName] string propName = null) where T : IComparable<T>
        {
            return ThrowIfOutOfRange(newValue, min, max, propName ?? MissingPropName);
        }

        // Enums
        internal static T PropUndefined<T>(T newValue, [CallerMemberName] string propName = null) where T : struct
        {
            // Same declared-member check as ParamUndefined.
            return ThrowIfUndefined(newValue, propName ?? MissingPropName);
        }

        #endregion Internal Methods

        #region Private Methods

        // Invalid
        private static Uri ThrowIfInvalid(Uri value, string name)
        {
            // The checks run in this order, so a null URI reports ArgumentNullException before any
            // other rule is tried.
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
            // This must come before Scheme is read, because Uri.Scheme throws
            // InvalidOperationException for a relative URI such as "images/logo.png".
            if (!value.IsAbsoluteUri)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture, "\"{0}\" is a relative URI. Only absolute URIs are allowed.", value), name);
            }
            if (value.Scheme != Uri.UriSchemeHttp
                && value.Scheme != Uri.UriSchemeHttps
                && value.Scheme != Uri.UriSchemeFile)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture, "\"{0}\" is not a supported scheme; URI must begin with either \"http\" or \"https\"", value.Scheme), name);
            }

            return value;
        }

        // Null
        private static T ThrowIfNull<T>(T value, string name)
        {
            // For a reference type or Nullable<T> this is a real null test. For a plain value type
            // it is always true, so such values return unchecked.
            if (value != null)
            {
                return value;
            }

            throw new ArgumentNullException(name);
        }

        // NullOrEmpty
        private static string ThrowIfNullOrEmpty(string value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
            // value is already known to be non-null here, so this test only catches "".
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("An empty string is not allowed", name);
            }

            return value;
        }

        // NullOrEmpty (Generic)
        private static T ThrowIfNullOrEmpty<T>(T value, string name) where T : ICollection
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
            if (value.Count == 0)
            {
                throw new ArgumentException("An empty collection is not allowed", name);
            }

            return value;
        }

        // NullEmptyOrContainsNull (Generic)
        private static T1 ThrowIfNullEmptyOrContainsNull<T1, T2>(T1 value, string name) where T1 : ICollection<T2> where T2 : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
            if (value.Count == 0)
            {
                throw new ArgumentException("An empty collection is not allowed", name);
            }
            // The T2 : class constraint is what lets null be passed to Contains. The lookup uses
            // the collection's own equality, and it runs only after the null and empty checks have
            // passed.
            if (value.Contains(null))
            {
                throw new ArgumentException("Collection contains one or more null elements", name);
            }

            return value;
        }

        // NullOrWhiteSpace
        private static string ThrowIfNullOrWhiteSpace(string value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
            // Past the null check, this rejects "" and any all-white-space string with one shared
            // message.
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Argument is null, empty, or contains only white space", name);
            }

            return value;
        }

        // Compare 
        private static T ThrowIfLessThan<T>(T value, T min, string name) where T : IComparable<T>
        {
            // CompareTo >= 0 means equal or above, so 3 passes a minimum of 3 because
            // 3.CompareTo(3) is 0.
            if (value.CompareTo(min) >= 0)
            {
                return value;
            }

            throw new ArgumentOutOfRangeException(name,
                string.Format(CultureInfo.CurrentCulture, "{0} is less than the minimum valid value of {1}", value, min));
        }

        private static T ThrowIfLessThanOrEqualTo<T>(T value, T minLimit, string name) where T : IComparable<T>
        {
            // The value must be strictly greater, so equality falls through to the throw.
            if (value.CompareTo(minLimit) > 0)
            {
                return value;
            }

            throw new ArgumentOutOfRangeException(name,
                string.Format(CultureInfo.CurrentCulture,
                    "{0} is less than or equal to the minimum (exclusive) value of {1}",
                    value, minLimit));
        }

        private static T ThrowIfGreaterThanOrEqualTo<T>(T value, T maxLimit, string name) where T : IComparable<T>
        {
            // The value must be strictly below: 10 against maxLimit 10 gives CompareTo 0 and
            // throws.
            if (value.CompareTo(maxLimit) < 0)
            {
                return value;
            }

            throw new ArgumentOutOfRangeException(name,
                string.Format(CultureInfo.CurrentCulture,
                    "{0} is greater than or equal to the maximum (exclusive) value of {1}",
                    value, maxLimit));
        }

        private static T ThrowIfGreaterThan<T>(T value, T max, string name) where T : IComparable<T>
        {
            // CompareTo <= 0 accepts equality, so 10 passes a max of 10 and 11 throws.
            if (value.CompareTo(max) <= 0)
            {
                return value;
            }

            throw new ArgumentOutOfRangeException(name,
                string.Format(CultureInfo.CurrentCulture, "{0} is greater than the maximum valid value of {1}", value, max));
        }

        private static T ThrowIfOutOfRange<T>(T value, T min, T max, string name) where T : IComparable<T>
        {
            // Both tests must hold: with min 0 and max 100, 100 passes the second test with
            // CompareTo 0, while 101 fails it.
            if (value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0)
            {
                return value;
            }

            // The #,0 format adds group separators to numeric bounds, so in an en-US culture 1 to
            // 5000 prints as [1, 5,000]. The value itself prints without a format.
            throw new ArgumentOutOfRangeException(name,
                string.Format(CultureInfo.CurrentCulture, "{0} is outside valid range [{1:#,0}, {2:#,0}]", value, min, max));
        }

        // Enums
        private static T ThrowIfUndefined<T>(T value, string name) where T : struct
        {
            // IsDefined matches declared members only, so a combination of flags that is not
            // itself declared counts as undefined. A T that is not an enum makes IsDefined throw
            // ArgumentException.
            if (Enum.IsDefined(typeof(T), value))
            {
                return value;
            }

            // GetType on the boxed value reports the enum type, which the message shows next to
            // the raw value.
            throw new ArgumentOutOfRangeException(name,
                string.Format("Internal Error! Unrecognized value '{0}' for type '{1}'", value, value.GetType()));
        }

        #endregion Private Methods

        #region Private Members

        /// <summary>
        /// The name reported when a Prop method receives null as propName.
        /// </summary>
        private const string MissingPropName = "(missing-property-name)";

        #endregion Private Members
    }
}
